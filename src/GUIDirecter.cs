/*
 * Runs the menu. SpawnStart reads the slider as a boid count and starts either the Spawner or the
 * Boid3DCManager, depending on useCompute, then enables the player. Escape or Tab sets the static
 * OpenMenu flag and fires tabMenu. CloseMenu saves PlayerPrefs and clears the flag, and Restart
 * reloads scene 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class GUIDirecter : MonoBehaviour
{
	[SerializeField] private Spawner spawner;
	[SerializeField] bool useCompute = true;
	[SerializeField] Boid3DCManager bcm;
	[SerializeField] Player player;
	[SerializeField] InputField inputField;
	[SerializeField] Slider slider;
	[SerializeField] UnityEvent tabMenu;

	public static bool OpenMenu { get; private set; } = false;

	// Start is called before the first frame update
	void Start()
	{
		// Text is applied on every change, and text that is not an integer leaves the slider
		// unchanged.
		inputField.onValueChanged.AddListener((string t) => { if (int.TryParse(t, out int n)) slider.value = n; });
		slider.onValueChanged.AddListener((float v) => { inputField.text = v.ToString(); });
	}

	public void SpawnStart()
	{
		if (useCompute)
		{
			// The cast truncates, so a slider value of 12.7 spawns 12.
			spawner.spawnCount = (int)slider.value;
			spawner.SpawnStart();
		}
		else
		{
			bcm.spawnCount = (int)slider.value;
			bcm.StartSpawn();
		}
		player.enabled = true;
	}

	public void Restart()
	{
		CloseMenu();
		SceneManager.LoadScene(0);
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Tab))
		{
			OpenMenu = true;
			tabMenu.Invoke();
		}
	}

	public void CloseMenu()
	{
		PlayerPrefs.Save();
		OpenMenu = false;
	}


}
