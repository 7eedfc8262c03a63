/*
 * Tests each behaviour of the example through Program.Load and Program.Run, then checks what the
 * scene's static fields expose after some number of frames. Load resets what a reload keeps: held
 * keys, the cursor lock, an open menu behind GUIDirecter's static flag, and the prefs both in
 * memory and on disk. Run fails on the first command that Program.Run rejects and names it.
 * Timings rest on the stub's fixed 0.02 s frame, so 50 frames make one second.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job through the example's scene 0, driven by the stand-in's input and frame loop.
/// </summary>
public class JobTests
{
	static void Load(bool useCompute = true)
	{
		Input.keys.Clear();
		Cursor.lockState = CursorLockMode.None;
		// OpenMenu is static and survives the reload, so an open menu is closed first.
		if (GUIDirecter.OpenMenu) Scene.menu.CloseMenu();
		PlayerPrefs.DeleteAll();
		// Deleting a missing file does nothing; removing the file keeps a volume saved by an
		// earlier test from winning.
		File.Delete("PlayerPrefs.txt");
		Program.Load(useCompute);
	}

	static void Run(params string[] commands)
	{
		foreach (var command in commands) Assert.True(Program.Run(command), command);
	}

	[Fact]
	public void VolumeFollowsFieldAndSliderAndIsRemembered()
	{
		Load();
		Run("volume 25");
		Assert.Equal(25, Scene.volumeSlider.value);
		Assert.True(Scene.mixer.GetFloat("audio", out float decibels));
		Assert.Equal(-15, decibels);

		// The word loud is no number, so the slider keeps 25.
		Run("volume loud");
		Assert.Equal(25, Scene.volumeSlider.value);

		// This is the other direction: the slider updates the field.
		Scene.volumeSlider.value = 30;
		Assert.Equal("30", Scene.volumeField.text);

		// The scene's slider says 40; the saved 30 wins after the reload.
		Run("restart");
		Assert.Equal(30, Scene.volumeSlider.value);
		Assert.Equal("30", Scene.volumeField.text);
	}

	[Fact]
	public void MusicFadesBetweenTracks()
	{
		Load();
		Assert.True(Scene.theme.isPlaying);
		// 100 frames make 2 seconds, enough to fade the theme partly in.
		Run("wait 100");
		Assert.InRange(Scene.theme.volume, 0.5f, 0.99f);

		Run("push");
		Assert.False(Scene.secondTrack.isPlaying);
		Run("wait 400");
		Assert.False(Scene.theme.isPlaying);
		Assert.True(Scene.secondTrack.isPlaying);
		Assert.InRange(Scene.secondTrack.volume, 0.5f, 1);

		Run("pop", "wait 400");
		Assert.True(Scene.theme.isPlaying);
		Assert.False(Scene.secondTrack.isPlaying);

		float volume = Scene.theme.volume;
		// Enqueuing the track that is already active keeps it playing and does not lower its
		// volume.
		Scene.music.Enqueue(Scene.theme);
		Run("wait 1");
		Assert.Same(Scene.theme, Scene.music.ActiveAudio);
		Assert.True(Scene.theme.isPlaying);
		Assert.True(Scene.theme.volume >= volume);

		// A third track while the second still fades out: the second stops too.
		Run("push", "wait 400", "pop");
		Scene.music.Enqueue(new GameObject("Third").AddComponent<AudioSource>());
		Run("wait 400");
		Assert.False(Scene.secondTrack.isPlaying);
	}

	[Fact]
	public void StartSpawnsTheTypedCountWithinSpawnRadius()
	{
		Load();
		// The word many is no number, so the slider keeps 12.
		Run("count 12", "count many");
		Assert.Equal(12, Scene.countSlider.value);

		Run("spawn");
		var boids = Program.Boids();
		Assert.Equal(12, boids.Count);
		Assert.All(boids, b => Assert.True((b.transform.position - Scene.flock.transform.position).magnitude <= Scene.spawner.spawnRadius));
		Assert.True(Scene.player.enabled);
	}

	[Fact]
	public void CollidersPathSpawnsOneBoidAFrameOnDistinctDirections()
	{
		Load(useCompute: false);
		Run("spawn");
		var directions = new HashSet<string>();
		for (int i = 0; i < 10; i++)
		{
			// One boid appears per frame, and the first one is already present right after spawn,
			// before any wait.
			Assert.Equal(i + 1, Program.Boids().Count);
			Vector3 offset = Program.Boids().Last().transform.position - Scene.flock.transform.position;
			// The distance equals spawnRadius to 3 places, so this path places boids on the
			// sphere's surface.
			Assert.Equal(Scene.manager.spawnRadius, offset.magnitude, 3);
			directions.Add(offset.normalized.ToString());
			Run("wait 1");
		}
		Assert.Equal(10, Program.Boids().Count);
		// Directions are compared as two-decimal strings, so ten distinct strings mean ten
		// distinct directions.
		Assert.Equal(10, directions.Count);
	}

	[Fact]
	public void CloseBoidsPerceiveEachOtherKeepTheirSpeedAndScaleInToOne()
	{
		Load();
		Run("count 5");
		// Any two points within 0.5 of the flock lie at most 1 apart, under the 2.5
		// perceptionRadius, so each boid perceives the other 4.
		Scene.spawner.spawnRadius = 0.5f;
		Run("spawn", "wait 1");
		Assert.All(Program.Boids(), b => Assert.Equal(4, b.numPerceivedFlockmates));
		Assert.True(Program.Boids()[0].transform.localScale.x < 1);

		var settings = Scene.spawner.settings;
		for (int i = 0; i < 100; i++)
		{
			Run("wait 1");
			// The 1e-4 margin allows for float rounding at the speed limits.
			Assert.All(Program.Boids(), b => Assert.InRange(b.velocity.magnitude, settings.minSpeed - 1e-4f, settings.maxSpeed + 1e-4f));
		}
		Assert.All(Program.Boids(), b => Assert.Equal(Vector3.one, b.transform.localScale));
	}

	[Fact]
	public void BoidHeadingAtAnObstacleTurnsAside()
	{
		// The first sphere direction is +z, straight at the obstacle that the scene puts at (0, 0, 18).
		Load(useCompute: false);
		Run("count 1", "spawn");
		var boid = Program.Boids().Single();
		var obstacle = Engine.objects.First(o => o.name == "Obstacle").GetComponent<SphereCollider>();
		for (int i = 0; i < 200; i++)
		{
			Run("wait 1");
			// The boid never enters the radius-3 sphere of the first obstacle, the one at (0, 0,
			// 18).
			Assert.True((boid.transform.position - obstacle.transform.position).magnitude > obstacle.radius);
		}
		// Forward z below 0.95 shows the boid has turned off +z.
		Assert.True(boid.forward.z < 0.95f);
	}

	[Fact]
	public void EscapeOpensTheMenuAndRestartBuildsTheSceneAgain()
	{
		Load();
		// The click comes after spawn, because a click before spawn leaves the cursor unlocked.
		Run("spawn", "click");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

		Run("press Escape");
		Assert.True(GUIDirecter.OpenMenu);
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		// While the menu is open, a click does not lock the cursor.
		Run("click");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);

		Scene.menu.CloseMenu();
		Assert.False(GUIDirecter.OpenMenu);
		// Closing the menu saved the prefs, which still hold the scene's volume of 40.
		Assert.Contains("audio=40", File.ReadAllText("PlayerPrefs.txt"));

		Run("restart");
		Assert.Empty(Program.Boids());
		Assert.False(Scene.player.enabled);
	}

	[Fact]
	public void PlayerLocksTheCursorOnceEnabledAndMoves()
	{
		Load();
		Run("click");
		Assert.Equal(CursorLockMode.None, Cursor.lockState);
		Run("spawn", "click");
		Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

		var transform = Scene.player.transform;
		Run("key W 50", "key Space 50");
		// One second of W, then one of Space, moves the player from (0, 0, -25) by 2 along +z and
		// then 2 up.
		Assert.Equal(new Vector3(0, 2, -23).ToString(), transform.position.ToString());

		Run("mouse 90 0 1");
		// A mouse X of 90 for one frame turns forward from +z to +x.
		Assert.Equal(Vector3.right.ToString(), transform.forward.ToString());
	}

	[Fact]
	public void ButterflyReachesTargetsAndStaysNearItsRange()
	{
		Load();
		var transform = Scene.butterfly.transform;
		Vector3 start = transform.position;
		int reached = 0;
		// 3000 frames make 60 seconds.
		for (int i = 0; i < 3000; i++)
		{
			Vector3 target = Scene.butterfly.targetPos;
			Run("wait 1");
			// A new target counts as reaching the old one, which must then lie within 0.5.
			if (!Scene.butterfly.targetPos.Equals(target))
			{
				Assert.True((target - transform.position).magnitude < 0.5f);
				reached++;
			}
			// The scene's moveRange is (4, 2, 4).
			Assert.True((transform.position - start).magnitude < 6);
		}
		Assert.True(reached >= 3);
	}

	[Fact]
	public void TitleCameraTurnsSpeedDegreesASecondAroundTheFlock()
	{
		Load();
		var camera = Scene.titleCamera;
		Vector3 before = camera.transform.position - camera.TargetPos.position;
		// 50 frames make one second, so the angle turned should equal Speed.
		Run("wait 50");
		Vector3 after = camera.transform.position - camera.TargetPos.position;
		Assert.Equal(before.magnitude, after.magnitude, 3);
		// The turn is around the world up axis, so it is measured in the horizontal plane.
		before.y = after.y = 0;
		// Acos of the dot of two unit vectors gives the angle in radians, and dividing by Deg2Rad
		// turns it into degrees.
		float degrees = Mathf.Acos(Vector3.Dot(before.normalized, after.normalized)) / Mathf.Deg2Rad;
		Assert.Equal(camera.Speed, degrees, 1);
	}
}
