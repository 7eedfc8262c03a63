/*
 * Builds scene 0 in code. Register stores the compute choice and puts Build under index 0;
 * SceneManager.LoadScene clears every object and then runs Build, so each load or restart makes
 * fresh objects and reassigns the public static fields that the host and tests read. Build makes a
 * boid prefab, the flock object with both spawners, three obstacles, the player, the menu, the
 * audio, music, butterfly and title camera. It writes the behaviours' private fields by
 * reflection.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Scene 0, built in code as Unity's scene loading would: objects, then their serialized fields.
/// </summary>
public static class Scene
{
	const int ObstacleLayer = 8, BoidLayer = 9;
	/// <summary>
	/// Kept in a static field because Build takes no arguments and runs again on each reload.
	/// </summary>
	static bool useCompute;
	public static GameObject flock;
	public static Spawner spawner;
	public static Boid3DCManager manager;
	public static GUIDirecter menu;
	public static Player player;
	public static InputField countField, volumeField;
	public static Slider countSlider, volumeSlider;
	public static AudioMixer mixer;
	public static BGMTrackDirecter music;
	public static AudioSource theme, secondTrack;
	public static Butterfly butterfly;
	public static CamRotat titleCamera;

	/// <summary>Registers the builder as scene 0; useCompute false spawns through Boid3DCManager.</summary>
	public static void Register(bool compute)
	{
		useCompute = compute;
		SceneManager.scenes[0] = Build;
	}

	static void Build()
	{
		// Only bit 8 is set (value 256), so casts with this mask see the obstacles but not boids
		// on layer 9.
		var settings = new BoidSettings { obstacleMask = new LayerMask { value = 1 << ObstacleLayer } };
		var boid = new GameObject("Boid") { layer = BoidLayer };
		// A trigger sphere, so Physics.Step reports the boid's overlaps with any other sphere.
		boid.AddComponent<SphereCollider>().isTrigger = true;
		var prefab = boid.AddComponent<Boid3DC>();
		// A prefab is an asset, not itself alive in the scene.
		Engine.objects.Remove(boid);

		flock = new GameObject("Flock");
		spawner = flock.AddComponent<Spawner>();
		spawner.settings = settings;
		spawner.prefab = prefab;
		// Both spawners share one settings object and one prefab, so a change to either one is
		// seen by both paths.
		manager = flock.AddComponent<Boid3DCManager>();
		manager.settings = settings;
		manager.prefab = prefab;
		foreach (var position in new[] { new Vector3(0, 0, 18), new Vector3(15, 5, -8), new Vector3(-12, -6, 6) })
		{
			var obstacle = new GameObject("Obstacle") { layer = ObstacleLayer };
			obstacle.transform.position = position;
			obstacle.AddComponent<SphereCollider>().radius = 3;
		}

		player = Add<Player>("Player");
		player.gameObject.AddComponent<Rigidbody>();
		player.transform.position = new Vector3(0, 0, -25);
		// Starts disabled, so it gets no OnEnable or Start until something enables it; the enabled
		// setter then sends OnEnable, and the next frame sends Start.
		player.enabled = false;
		Set(player, "camera_T", new GameObject("Camera").transform);

		countField = Add<InputField>("Count field");
		countField.text = "10";
		countSlider = Add<Slider>("Count slider");
		countSlider.value = 10;
		var tabMenu = new UnityEvent();
		tabMenu.AddListener(() => player.CursorLocknroll(false));
		menu = Add<GUIDirecter>("Menu");
		Set(menu, "spawner", spawner);
		Set(menu, "useCompute", useCompute);
		Set(menu, "bcm", manager);
		Set(menu, "player", player);
		Set(menu, "inputField", countField);
		Set(menu, "slider", countSlider);
		Set(menu, "tabMenu", tabMenu);

		mixer = new AudioMixer();
		volumeField = Add<InputField>("Volume field");
		volumeField.text = "40";
		volumeSlider = Add<Slider>("Volume slider");
		volumeSlider.value = 40;
		var audio = Add<AudioDirecter>("Audio");
		Set(audio, "mixer", mixer);
		Set(audio, "slider", volumeSlider);
		Set(audio, "inputField", volumeField);

		theme = Add<AudioSource>("Theme");
		// The theme starts silent.
		theme.volume = 0;
		secondTrack = Add<AudioSource>("Second track");
		music = Add<BGMTrackDirecter>("Music");
		music.defaultSource = theme;

		butterfly = Add<Butterfly>("Butterfly");
		butterfly.transform.position = new Vector3(0, 3, -20);
		Set(butterfly, "moveRange", new Vector3(4, 2, 4));

		titleCamera = Add<CamRotat>("Title camera");
		titleCamera.transform.position = new Vector3(0, 5, -30);
		// The flock object is never moved, so the camera circles the origin.
		titleCamera.TargetPos = flock.transform;
	}

	/// <summary>
	/// Each component gets its own new GameObject, named by name.
	/// </summary>
	static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

	/// <summary>
	/// GetField finds only non-public instance fields declared on the target's own type; a wrong
	/// name gives null, and SetValue then throws NullReferenceException.
	/// </summary>
	static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
