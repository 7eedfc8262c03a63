/*
 * Flies forward at a constant speed while turning toward a random target inside a box of
 * ±moveRange around its start position. It picks a new target when within 0.5 units of the current
 * one or when a short forward raycast hits something.
 */
using UnityEngine;

public class Butterfly : MonoBehaviour
{
	[SerializeField] private Vector3 moveRange;
	[SerializeField] private float speed = 1;
	[SerializeField] private float minTargetDistance = 1;
	[SerializeField] private float ratio = 2;

	/// <summary>
	/// Hides the inherited transform property and is filled in Start.
	/// </summary>
	private Transform transform;
	public Vector3 targetPos;
	Vector3 initialPos;

	// Start is called before the first frame update
	void Start()
	{
		transform = GetComponent<Transform>();
		initialPos = transform.position;
		// The distance is squared so it can be compared with sqrMagnitude, then capped at half the
		// squared extent: with moveRange (1,1,1) and 2, the square 4 exceeds 3, so it becomes 1.5.
		minTargetDistance *= minTargetDistance;
		float d = moveRange.sqrMagnitude;
		if (d < minTargetDistance) minTargetDistance = d * 0.5f;
		SetTargetPos();
	}

	void Update()
	{
		transform.position += speed * transform.forward * Time.deltaTime;

		Vector3 dir = targetPos - transform.position;
		transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * ratio);

		if (dir.sqrMagnitude < 0.25f || Physics.Raycast(transform.position, transform.forward, Time.deltaTime * 2))
		{
			SetTargetPos();
		}
	}

	private void SetTargetPos()
	{
		Vector3 dir;
		do
		{
			// Retries until the target lies at least the minimum distance from the current
			// position.
			targetPos = initialPos + new Vector3(Random.Range(-moveRange.x, moveRange.x), Random.Range(-moveRange.y, moveRange.y), Random.Range(-moveRange.z, moveRange.z));
			dir = targetPos - transform.position;
		} while (dir.sqrMagnitude < minTargetDistance);
	}
}
