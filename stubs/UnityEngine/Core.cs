// A stand-in for the Unity engine: objects, components, the behaviours' messages and the frame loop
// that the host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class SerializeField : Attribute { }

public class HideInInspector : Attribute { }

public class DefaultExecutionOrder : Attribute
{
	public readonly int order;
	public DefaultExecutionOrder(int order) => this.order = order;
}

public class Object
{
	public string name { get; set; }

	// Copies the object and its components' public or [SerializeField] fields; a list is copied, not shared.
	public static T Instantiate<T>(T original, Transform parent) where T : Component
	{
		var source = original.gameObject;
		// The parent argument is ignored here: the clone is not made a child of parent, unlike
		// Unity's Instantiate.
		var clone = new GameObject(source.name + "(Clone)") { layer = source.layer };
		foreach (var component in source.components)
		{
			var copy = component is Transform ? clone.transform : clone.AddComponent(component.GetType());
			foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) continue;
				var value = field.GetValue(component);
				field.SetValue(copy, value is IList list ? Activator.CreateInstance(field.FieldType, list) : value);
			}
		}
		return (T)clone.components[source.components.IndexOf(original)];
	}
}

public class ScriptableObject : Object { }

public class GameObject : Object
{
	internal readonly List<Component> components = new();
	public int layer;
	public Transform transform { get; }

	public GameObject(string name)
	{
		this.name = name;
		transform = AddComponent<Transform>();
		Engine.objects.Add(this);
	}

	public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

	internal Component AddComponent(Type type)
	{
		var component = (Component)Activator.CreateInstance(type);
		component.gameObject = this;
		components.Add(component);
		return component;
	}

	public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
}

public class Component : Object
{
	public GameObject gameObject { get; internal set; }
	public Transform transform => gameObject.transform;
	public T GetComponent<T>() => gameObject.GetComponent<T>();
}

public class Behaviour : Component
{
	bool isEnabled = true;
	internal bool awake, started;

	// Enabling a behaviour that the engine has already seen calls its OnEnable.
	public bool enabled
	{
		get => isEnabled;
		// Turning a behaviour off sends no OnDisable here, unlike Unity, which calls it.
		set
		{
			bool turnedOn = value && !isEnabled;
			isEnabled = value;
			if (turnedOn && awake) Send("OnEnable");
		}
	}

	internal void Send(string message, params object[] args) =>
		GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
}

public class MonoBehaviour : Behaviour
{
	// Runs the routine to its first yield at once; the frame loop resumes it once a frame.
	public void StartCoroutine(IEnumerator routine)
	{
		// Whatever the routine yields, the stub resumes it one frame later, unlike Unity, where a
		// yielded WaitForSeconds waits that many seconds.
		if (routine.MoveNext()) Engine.routines.Add((this, routine));
	}

	public static void print(object message) => Console.WriteLine(message);
}

public class Transform : Component
{
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 localScale = Vector3.one;

	public Vector3 forward
	{
		get => rotation * Vector3.forward;
		set => rotation = Quaternion.LookRotation(value, Vector3.up);
	}

	public Vector3 right => rotation * Vector3.right;

	public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

	public void Rotate(float xAngle, float yAngle, float zAngle) => rotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

	public void RotateAround(Vector3 point, Vector3 axis, float angle)
	{
		var turn = Quaternion.AngleAxis(angle, axis);
		position = point + turn * (position - point);
		rotation = turn * rotation;
	}
}

// The host's side of the stand-in: the loaded scene's objects and the frame loop.
public static class Engine
{
	public static readonly List<GameObject> objects = new();
	internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> routines = new();

	internal static List<T> Components<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

	internal static void Clear()
	{
		objects.Clear();
		routines.Clear();
		Physics.touching.Clear();
	}

	// OnEnable then Start for new behaviours, FixedUpdate, a physics step, Update, then the coroutines.
	public static void Frame()
	{
		// Unity sends Awake and OnEnable while an object is created; here no Awake is ever sent
		// and OnEnable waits for the next Frame.
		foreach (var b in Behaviours().Where(b => !b.awake))
		{
			b.awake = true;
			if (b.enabled) b.Send("OnEnable");
		}
		foreach (var b in Behaviours().Where(b => b.enabled && !b.started))
		{
			b.started = true;
			b.Send("Start");
		}
		Each("FixedUpdate");
		Physics.Step();
		Each("Update");
		foreach (var r in routines.ToList())
			if (!objects.Contains(r.owner.gameObject) || !r.routine.MoveNext()) routines.Remove(r);
		Input.EndFrame();
		Time.frameCount++;
	}

	static List<MonoBehaviour> Behaviours() =>
		Components<MonoBehaviour>().OrderBy(b => b.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToList();

	static void Each(string message)
	{
		foreach (var b in Behaviours())
			if (b.enabled && b.started && objects.Contains(b.gameObject)) b.Send(message);
	}
}
