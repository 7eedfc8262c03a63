using UnityEngine;

/// <summary>
/// Spawns the whole flock at once, at random points within spawnRadius, each boid facing a random way.
/// </summary>
public class Spawner : MonoBehaviour
{
	public BoidSettings settings;
	public Boid3DC prefab;
	public float spawnRadius = 10;
	public int spawnCount = 10;

	public void SpawnStart()
	{
		for (int i = 0; i < spawnCount; i++)
		{
			var boid = Instantiate(prefab, transform);
			boid.transform.position = transform.position + Random.insideUnitSphere * spawnRadius;
			boid.transform.forward = Random.insideUnitSphere;
			boid.Initialize(settings);
		}
	}
}
