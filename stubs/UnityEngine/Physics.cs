// A stand-in for the Unity engine: sphere colliders, rigidbodies, trigger messages and casts.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Collider : Component
{
	public bool isTrigger;
}

public class SphereCollider : Collider
{
	public float radius = 0.5f;
}

public class Rigidbody : Component
{
	public Vector3 velocity;
}

public struct Ray
{
	public Vector3 origin, direction;

	public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
}

public struct RaycastHit
{
	public Collider collider;
	public Vector3 point;
}

public static class Physics
{
	internal static readonly HashSet<(SphereCollider, SphereCollider)> touching = new();

	public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) =>
		SphereCast(origin, 0, direction, out _, maxDistance, -1);

	public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask) =>
		SphereCast(ray.origin, radius, ray.direction, out _, maxDistance, layerMask);

	// The nearest collider on a layer in the mask that the sphere meets moving maxDistance along
	// direction; one that it already overlaps where it starts is not hit.
	public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
	{
		hitInfo = default;
		Vector3 along = direction.normalized;
		float nearest = maxDistance;
		foreach (var c in Engine.Components<SphereCollider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
		{
			Vector3 offset = origin - c.transform.position;
			float reach = c.radius + radius, b = Vector3.Dot(offset, along), outside = offset.sqrMagnitude - reach * reach;
			float distance = -b - Mathf.Sqrt(b * b - outside);
			if (outside < 0 || !(distance >= 0 && distance <= nearest)) continue;
			nearest = distance;
			hitInfo = new RaycastHit { collider = c, point = c.transform.position + (offset + along * distance).normalized * c.radius };
		}
		return hitInfo.collider != null;
	}

	// Moves the rigidbodies, then tells both objects of a pair, one a trigger, that starts or stops overlapping.
	internal static void Step()
	{
		foreach (var body in Engine.Components<Rigidbody>()) body.transform.position += body.velocity * Time.deltaTime;
		var colliders = Engine.Components<SphereCollider>();
		for (int i = 0; i < colliders.Count; i++)
			for (int j = i + 1; j < colliders.Count; j++)
			{
				SphereCollider a = colliders[i], b = colliders[j];
				float reach = a.radius + b.radius;
				bool overlap = (a.isTrigger || b.isTrigger) && (a.transform.position - b.transform.position).sqrMagnitude < reach * reach;
				if (overlap ? !touching.Add((a, b)) : !touching.Remove((a, b))) continue;
				string message = overlap ? "OnTriggerEnter" : "OnTriggerExit";
				Tell(a, b, message);
				Tell(b, a, message);
			}
	}

	static void Tell(Collider to, Collider other, string message)
	{
		foreach (var behaviour in to.gameObject.components.OfType<MonoBehaviour>().ToList()) behaviour.Send(message, other);
	}
}
