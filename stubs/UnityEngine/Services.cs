// A stand-in for the Unity engine: time, input set by the host, the cursor, stored prefs, logging,
// audio without a sound device, UI fields, events and scene loading.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime => 0.02f;
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode { W, A, S, D, Space, LeftShift, Escape, Tab }

	// The host sets the held keys, the left mouse button and the mouse movement.
	public static class Input
	{
		public static readonly HashSet<KeyCode> keys = new();
		public static bool mouseButton;
		public static float mouseX, mouseY;
		static HashSet<KeyCode> lastFrame = new();

		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastFrame.Contains(key);
		public static bool GetMouseButton(int button) => button == 0 && mouseButton;
		public static float GetAxis(string axisName) => axisName == "Mouse X" ? mouseX : axisName == "Mouse Y" ? mouseY : 0;

		internal static void EndFrame() => lastFrame = new HashSet<KeyCode>(keys);
	}

	public enum CursorLockMode { None, Locked }

	public static class Cursor
	{
		public static CursorLockMode lockState;
		public static bool visible = true;
	}

	// Kept in memory; Save writes them to a file in the working directory, read at first use.
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		static Dictionary<string, float> stored;

		static Dictionary<string, float> Stored => stored ??= !File.Exists(FileName) ? new Dictionary<string, float>() :
			File.ReadAllLines(FileName).Select(l => l.Split('=')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture));

		public static float GetFloat(string key, float defaultValue) => Stored.TryGetValue(key, out float value) ? value : defaultValue;
		public static void SetFloat(string key, float value) => Stored[key] = value;
		public static void DeleteAll() => stored = new();
		public static void Save() => File.WriteAllLines(FileName, Stored.Select(p => p.Key + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	// Debug.DrawLine and Gizmos are drawn only by Unity's editor: nothing here.
	public static class Gizmos
	{
		public static Color color;
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	// No sound device: nothing is heard.
	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> parameters = new();

		public bool SetFloat(string name, float value)
		{
			parameters[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
	}
}

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		event Action calls;
		public void AddListener(Action call) => calls += call;
		public void Invoke() => calls?.Invoke();
	}

	public class UnityEvent<T>
	{
		event Action<T> calls;
		public void AddListener(Action<T> call) => calls += call;
		public void Invoke(T arg) => calls?.Invoke(arg);
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	// A UI control's value; onValueChanged is called only when it changes.
	public class UIValue<T> : UIBehaviour
	{
		T current;
		public UnityEvent<T> onValueChanged = new();

		protected T Value
		{
			get => current;
			set
			{
				if (Equals(value, current)) return;
				current = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : UIValue<float>
	{
		public float value { get => Value; set => Value = value; }
	}

	// The host calls onEndEdit when an edit ends.
	public class InputField : UIValue<string>
	{
		public UnityEvent<string> onEndEdit = new();
		public string text { get => Value; set => Value = value; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// Each scene's builder, registered by the host under its build index.
		public static readonly Dictionary<int, Action> scenes = new();

		// Removes every object and builds the scene again; static fields stay.
		public static void LoadScene(int sceneBuildIndex)
		{
			Engine.Clear();
			scenes[sceneBuildIndex]();
		}
	}
}
