using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The host's part: loads scene 0, runs its frames and feeds the player's input, one command a line
/// on standard input, printing a status line after each.
/// </summary>
public static class Program
{
	const string Usage = "usage: wait N | key W|A|S|D|Space|LeftShift N | press Escape|Tab | mouse DX DY N | click | count TEXT | volume TEXT | spawn | close | restart | push | pop";

	public static void Main(string[] args)
	{
		Load(!args.Contains("colliders"));
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!Run(line)) Console.WriteLine(Usage);
			Console.WriteLine(Status());
		}
	}

	// Scene 0 runs its first frame as it loads, so its behaviours have started before any input.
	public static void Load(bool useCompute)
	{
		Scene.Register(useCompute);
		SceneManager.LoadScene(0);
		Engine.Frame();
	}

	// Runs one command; false when the line is not one.
	public static bool Run(string line)
	{
		var args = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			// An empty line gives a null command, which falls to the default case and returns
			// false.
			return Run(args.FirstOrDefault(), args.Skip(1).ToArray());
		}
		catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
		{
			// A missing argument, a bad number or a key name that KeyCode lacks ends up here as
			// false, so one bad line never stops the read loop.
			return false;
		}
	}

	static bool Run(string command, string[] args)
	{
		switch (command)
		{
			case "wait": Frames(int.Parse(args[0])); break;
			case "key": Hold(Enum.Parse<KeyCode>(args[0]), int.Parse(args[1])); break;
			case "press": Hold(Enum.Parse<KeyCode>(args[0]), 1); break;
			case "mouse":
				// The frame count is parsed before the mouse values are set, so a bad count leaves
				// the mouse at rest.
				int frames = int.Parse(args[2]);
				(Input.mouseX, Input.mouseY) = (float.Parse(args[0]), float.Parse(args[1]));
				Frames(frames);
				(Input.mouseX, Input.mouseY) = (0, 0);
				break;
			case "click":
				Input.mouseButton = true;
				Frames(1);
				Input.mouseButton = false;
				break;
			// Only the text changes here; unlike volume, no onEndEdit is raised.
			case "count": Scene.countField.text = string.Join(" ", args); break;
			case "volume":
				Scene.volumeField.text = string.Join(" ", args);
				// Setting text alone raises onValueChanged, and only when the text differs;
				// onEndEdit is raised by hand, as an ended edit would raise it.
				Scene.volumeField.onEndEdit.Invoke(Scene.volumeField.text);
				break;
			case "spawn": Scene.menu.SpawnStart(); break;
			case "close": Scene.menu.CloseMenu(); break;
			case "restart":
				Scene.menu.Restart();
				// One frame gives whatever behaviours Restart leaves new in the scene their
				// OnEnable and Start before the status line, as Load does.
				Engine.Frame();
				break;
			case "push": Scene.music.Push(Scene.secondTrack); break;
			case "pop": Scene.music.Pop(); break;
			default: return false;
		}
		return true;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++) Engine.Frame();
	}

	static void Hold(KeyCode key, int frames)
	{
		// The key is added before the first frame, so GetKeyDown sees it in that frame only, and
		// it is released after the last frame.
		Input.keys.Add(key);
		Frames(frames);
		Input.keys.Remove(key);
	}

	/// <summary>
	/// Only objects in Engine.objects count, so the prefab, which Build removed from that list, is
	/// never counted.
	/// </summary>
	public static List<Boid3DC> Boids() => Engine.objects.Select(o => o.GetComponent<Boid3DC>()).Where(b => b != null).ToList();

	static string Status()
	{
		var boids = Boids();
		// DefaultIfEmpty makes Min, Max and Average give 0 with no boids instead of throwing.
		var speeds = boids.Select(b => b.velocity.magnitude).DefaultIfEmpty().ToList();
		// If the mixer holds no audio value, volume stays 0 and is printed as 0.
		Scene.mixer.GetFloat("audio", out float volume);
		return $"frame {Time.frameCount} | boids {boids.Count}, flockmates {boids.Select(b => b.numPerceivedFlockmates).DefaultIfEmpty().Average():F1}, " +
			$"speed {speeds.Min():F2}..{speeds.Max():F2} | player {Scene.player.transform.position} {Cursor.lockState} | " +
			$"menu {(GUIDirecter.OpenMenu ? "open" : "closed")} | volume {volume} dB | theme {Track(Scene.theme)}, second {Track(Scene.secondTrack)} | " +
			$"butterfly {Scene.butterfly.transform.position} | title camera {Scene.titleCamera.transform.position}";
	}

	static string Track(AudioSource source) => $"{(source.isPlaying ? "playing" : "stopped")} {source.volume:F2}";
}
