/*
 * Spawns spawnCount boids, one per frame, on a sphere of spawnRadius around this object, each
 * facing outward and initialized with the shared settings. It also draws the spawn sphere as a
 * gizmo, depending on showSpawnRegion.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boid3DCManager : MonoBehaviour
{
	public BoidSettings settings;
	public Boid3DC prefab;
	public float spawnRadius = 10;
	public int spawnCount = 10;
	public Color color;
	public GizmoType showSpawnRegion;

	public void StartSpawn()
	{
		StartCoroutine(Spawn());
	}

	IEnumerator Spawn()
	{
		// Fibonacci sphere algorithm
		int numViewDirections = BoidHelper.directions.Length;
		float ratio = numViewDirections / (float)spawnCount;
		for (int i = 0; i < spawnCount; i++)
		{
			// The boids are spread over the 300 directions: with 10 boids the ratio is 30, so
			// indexes 0, 30 … 270 are used; with 600 boids the ratio is 0.5, so each index is used
			// twice.
			int j = (int)(i * ratio) % numViewDirections;
			Vector3 pos = transform.position + BoidHelper.directions[j] * spawnRadius;

			var boid = Instantiate(prefab, transform);
			boid.transform.position = pos;
			boid.transform.forward = BoidHelper.directions[j];
			boid.Initialize(settings);
			yield return null;
		}
	}

	void Update()
	{

	}

	private void OnDrawGizmos()
	{
		if (showSpawnRegion == GizmoType.Always)
		{
			DrawGizmos();
		}
	}

	void OnDrawGizmosSelected()
	{
		if (showSpawnRegion == GizmoType.SelectedOnly)
		{
			DrawGizmos();
		}
	}

	void DrawGizmos()
	{
		Gizmos.color = new Color(color.r, color.g, color.b, 0.3f);
		Gizmos.DrawSphere(transform.position, spawnRadius);
	}

	public enum GizmoType { Never, SelectedOnly, Always }
}
