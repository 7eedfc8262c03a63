// A stand-in for the Unity engine: vectors, rotations, colours and the math helpers that the scripts call.
using System;
using N = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
	public float x, y, z;

	public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

	public static Vector3 zero => new Vector3(0, 0, 0);
	public static Vector3 one => new Vector3(1, 1, 1);
	public static Vector3 up => new Vector3(0, 1, 0);
	public static Vector3 down => new Vector3(0, -1, 0);
	public static Vector3 right => new Vector3(1, 0, 0);
	public static Vector3 forward => new Vector3(0, 0, 1);

	public float sqrMagnitude => x * x + y * y + z * z;
	public float magnitude => Mathf.Sqrt(sqrMagnitude);
	// A near-zero vector normalizes to zero.
	public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

	public static Vector3 ClampMagnitude(Vector3 vector, float maxLength) => vector.magnitude > maxLength ? vector.normalized * maxLength : vector;
	public static float Dot(Vector3 a, Vector3 b) => N.Vector3.Dot(a, b);
	public static Vector3 Cross(Vector3 a, Vector3 b) => N.Vector3.Cross(a, b);

	public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
	public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	public static Vector3 operator *(float d, Vector3 a) => a * d;
	public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
	public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
	public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

	public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
	N.Quaternion q;

	Quaternion(N.Quaternion q) => this.q = q;

	public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

	public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
	public static Vector3 operator *(Quaternion rotation, Vector3 point) => N.Vector3.Transform(point, rotation.q);

	public static Quaternion AngleAxis(float angle, Vector3 axis) =>
		new Quaternion(N.Quaternion.CreateFromAxisAngle(axis.normalized, angle * Mathf.Deg2Rad));

	public static Quaternion Euler(float x, float y, float z) =>
		AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

	public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp(t, 0, 1)));

	public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
	{
		// Looking straight along upwards leaves no right from the cross product: world right stands in.
		Vector3 z = forward.normalized, x = Vector3.Cross(upwards, z).normalized;
		if (x.sqrMagnitude == 0) x = Vector3.right;
		Vector3 y = Vector3.Cross(z, x);
		return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(x.x, x.y, x.z, 0, y.x, y.y, y.z, 0, z.x, z.y, z.z, 0, 0, 0, 0, 1)));
	}
}

public struct Color
{
	public float r, g, b, a;

	public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
}

public struct LayerMask
{
	public int value;
	public static implicit operator int(LayerMask mask) => mask.value;
}

public static class Mathf
{
	public const float PI = (float)Math.PI;
	public const float Deg2Rad = PI / 180;

	public static float Sqrt(float f) => (float)Math.Sqrt(f);
	public static float Sin(float f) => (float)Math.Sin(f);
	public static float Cos(float f) => (float)Math.Cos(f);
	public static float Acos(float f) => (float)Math.Acos(f);
	/// <summary>
	/// Math.Clamp throws ArgumentException when min exceeds max, unlike Unity's Mathf.Clamp, which
	/// returns a value instead.
	/// </summary>
	public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

	// One Time.deltaTime step of a critically damped spring toward target that settles in about
	// smoothTime; neither the step nor the velocity passes maxSpeed.
	public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
	{
		float omega = 2 / Math.Max(0.0001f, smoothTime), dt = Time.deltaTime, offset = current - target;
		float decay = (float)Math.Exp(-omega * dt), drift = currentVelocity + omega * offset;
		// Unity's SmoothDamp limits the offset to maxSpeed times smoothTime and stops at the
		// target rather than overshooting it; this stub instead clamps each step to maxSpeed times
		// deltaTime and the velocity to maxSpeed.
		float step = Clamp(target + (offset + drift * dt) * decay - current, -maxSpeed * dt, maxSpeed * dt);
		currentVelocity = Clamp((currentVelocity - omega * drift * dt) * decay, -maxSpeed, maxSpeed);
		return current + step;
	}
}

public static class Random
{
	static readonly System.Random random = new System.Random();

	public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);

	public static Vector3 insideUnitSphere
	{
		get
		{
			Vector3 point;
			do point = new Vector3(Range(-1, 1), Range(-1, 1), Range(-1, 1));
			while (point.sqrMagnitude > 1);
			return point;
		}
	}
}
