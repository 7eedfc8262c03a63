using UnityEngine;

/// <summary>
/// Tuning shared by every boid of a flock; Boid3DC reads it in Initialize and each Update.
/// </summary>
public class BoidSettings : ScriptableObject
{
	public float minSpeed = 2;
	public float maxSpeed = 5;
	public float perceptionRadius = 2.5f;
	public float avoidanceRadius = 1;
	public float maxSteerForce = 3;

	public float alignWeight = 1;
	public float cohesionWeight = 1;
	public float seperateWeight = 1;

	public LayerMask obstacleMask;
	public float boundsRadius = 0.27f;
	public float avoidCollisionWeight = 10;
	public float collisionAvoidDst = 5;
}
