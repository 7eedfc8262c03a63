/*
 * Steers one boid each frame. Trigger enter and exit events keep a list of nearby boids.
 * ComputeBuffer sums their headings, positions and push-away vectors. Update turns those sums into
 * alignment, cohesion and separation steering, adds obstacle avoidance when a sphere cast ahead
 * hits something, then moves the boid with its speed clamped between the settings' limits.
 * Initialize must run first, because Update reads the settings it stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Boid3DC : MonoBehaviour
{
	[SerializeField] bool displayDebug; // ** Debug用。
	BoidSettings settings;

	// State
	[HideInInspector]
	public Vector3 forward;
	/// <summary>
	/// Its direction is copied to forward and to the transform every frame, and its length is kept
	/// within minSpeed and maxSpeed.
	/// </summary>
	public Vector3 velocity;

	// To update:
	[HideInInspector] public Vector3 avgFlockHeading;
	[HideInInspector] public Vector3 avgAvoidanceHeading;
	[HideInInspector] public Vector3 centreOfFlockmates;
	[HideInInspector] public int numPerceivedFlockmates;
	float avoidRadius;
	/// <summary>
	/// viewRadius stores the squared perception radius, while avoidRadius is stored unsquared and
	/// squared where it is compared.
	/// </summary>
	float viewRadius;

	/// <summary>
	/// Holds only boids whose colliders currently overlap this one's trigger sphere; ComputeBuffer
	/// filters them further by distance.
	/// </summary>
	[SerializeField] private List<Boid3DC> boids = new List<Boid3DC>(); // ** 近傍のリスト。 

	// Cached
	Transform cachedTransform;

	public void Initialize(BoidSettings settings)
	{
		this.settings = settings;


		cachedTransform = transform;
		forward = cachedTransform.forward;

		float startSpeed = UnityEngine.Random.Range(settings.minSpeed, settings.maxSpeed);
		velocity = transform.forward * startSpeed;
		avoidRadius = settings.avoidanceRadius;
		// When both boids use the same settings, their spheres of 0.6 × perceptionRadius overlap
		// once the boids are within 1.2 × perceptionRadius, which covers the view range.
		viewRadius = settings.perceptionRadius * settings.perceptionRadius; // **距離の比較を高速化するために二乗しておく。
																			// percepionRadius は SphereCollider が吸収する。
		this.GetComponent<SphereCollider>().radius = settings.perceptionRadius * 0.6f;
		StartCoroutine(ScaleIn()); // とりあえず沸いて出る演出。
	}

	IEnumerator ScaleIn()
	{
		cachedTransform.localScale = Vector3.one * 0.01f;
		// Scale doubles each frame from 0.01 (0.02, 0.04 … 1.28 after seven frames), then is set
		// to exactly 1.
		while (cachedTransform.localScale.x < 1) { yield return null; cachedTransform.localScale *= 2; }
		yield return null;
		cachedTransform.localScale = Vector3.one;
	}

	void Update()
	{
		Vector3 acceleration = Vector3.zero;

		// The sums are rebuilt every frame before they are used below.
		ComputeBuffer(); // ** ここでしとこ。

		// フロッキング補正（if）
		if (numPerceivedFlockmates != 0)
		{
			if(displayDebug) print(centreOfFlockmates.ToString() +"/" + numPerceivedFlockmates + "=" + (centreOfFlockmates / numPerceivedFlockmates));
			// Only the centre becomes a true mean; the two heading sums stay sums, which is enough
			// because SteerTowards normalizes its input.
			centreOfFlockmates /= numPerceivedFlockmates; // 合流点作り, 平均位置を求める。


			var offsetToFlockmatesCentre = (centreOfFlockmates - cachedTransform.position);

			var alignmentForce = SteerTowards(avgFlockHeading) * settings.alignWeight;
			var cohesionForce = SteerTowards(offsetToFlockmatesCentre) * settings.cohesionWeight;
			var seperationForce = SteerTowards(avgAvoidanceHeading) * settings.seperateWeight;

			acceleration += alignmentForce;
			acceleration += cohesionForce;
			acceleration += seperationForce;
		}

		if (IsHeadingForCollision())
		{
			Vector3 collisionAvoidDir = ObstacleRays();
			Vector3 collisionAvoidForce = SteerTowards(collisionAvoidDir) * settings.avoidCollisionWeight;
			acceleration += collisionAvoidForce;
		}

		velocity += acceleration * Time.deltaTime;
		float speed = velocity.magnitude;
		Vector3 dir = velocity / speed;
		// The direction is kept and only the length is clamped, so with maxSpeed 8 a speed of 12
		// becomes 8 along the same direction.
		speed = Mathf.Clamp(speed, settings.minSpeed, settings.maxSpeed);
		velocity = dir * speed;

		cachedTransform.position += velocity * Time.deltaTime;
		cachedTransform.forward = dir;
		forward = dir;
	}

	public void ComputeBuffer()
	{
		numPerceivedFlockmates = 0;
		avgFlockHeading = Vector3.zero;
		centreOfFlockmates = Vector3.zero;
		avgAvoidanceHeading = Vector3.zero;
		string debugText = "";

		for (int i = 0; i < boids.Count; i++)
		{
			var boid = boids[i];
			var offset = boid.cachedTransform.position - cachedTransform.position;
			var sqrDst = offset.sqrMagnitude;

			// Flock behaviour
			if (sqrDst < viewRadius)
			{
				numPerceivedFlockmates++;
				avgFlockHeading += boid.forward;
				centreOfFlockmates += boid.cachedTransform.position;
				debugText = debugText + "+" + boid.cachedTransform.position.ToString();

				// Avoidance behaviour
				if (sqrDst < avoidRadius * avoidRadius)
				{
					// offset / sqrDst points away from the neighbour with length 1/distance, so
					// closer boids push harder: at distance 0.5 the push is 2, at distance 2 it is
					// 0.5.
					avgAvoidanceHeading -= offset / sqrDst;
				}
			}
		}

		if (displayDebug) print(debugText + " = " + centreOfFlockmates.ToString() + "/" + numPerceivedFlockmates + "=" + (centreOfFlockmates / numPerceivedFlockmates));
	}


	bool IsHeadingForCollision()
	{
		RaycastHit hit;
		// A sphere of boundsRadius is swept along forward for collisionAvoidDst, against
		// obstacleMask only.
		if (Physics.SphereCast(cachedTransform.position, settings.boundsRadius, forward, out hit, settings.collisionAvoidDst, settings.obstacleMask))
		{
			if (displayDebug) Debug.Log(hit.collider.gameObject.name + ":" + hit.point.ToString());
			return true;
		}
		return false;
	}

	Vector3 ObstacleRays()
	{
		// Entry 0 is local +z, which TransformDirection maps to straight ahead, and later entries
		// turn further back, so the first clear direction found is the one closest to forward.
		Vector3[] rayDirections = BoidHelper.directions;

		for (int i = 0; i < rayDirections.Length; i++)
		{
			Vector3 dir = cachedTransform.TransformDirection(rayDirections[i]);
			Ray ray = new Ray(cachedTransform.position, dir);
			if (displayDebug) Debug.DrawLine(cachedTransform.position, cachedTransform.position + forward * settings.collisionAvoidDst);
			if (!Physics.SphereCast(ray, settings.boundsRadius, settings.collisionAvoidDst, settings.obstacleMask))
			{
				return dir;
			}
		}

		// If every direction is blocked, the boid keeps its heading.
		return forward;
	}

	Vector3 SteerTowards(Vector3 vector)
	{
		// The desired velocity is full speed along the given direction; the result is the change
		// needed to reach it, clamped to maxSteerForce.
		Vector3 v = vector.normalized * settings.maxSpeed - velocity;
		return Vector3.ClampMagnitude(v, settings.maxSteerForce);
	}

	private void OnTriggerEnter(Collider other)
	{
		var boid = other.GetComponent<Boid3DC>();
		if (boid != null)
			boids.Add(boid);
	}


	private void OnTriggerExit(Collider other)
	{
		var boid = other.GetComponent<Boid3DC>();
		if (boid != null)
			boids.Remove(boid);
	}

}
