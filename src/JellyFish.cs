/*
 * Moves a jellyfish each frame toward a target that swings on a sine wave. The target runs along
 * the line from pointA to pointB, or, while scared is set, bobs up to one unit above pointScared.
 * Each step is capped by movementSpeed, so switching targets makes it swim rather than jump. When
 * its DamageBox reports damage, it plays the attack particles.
 */
using UnityEngine;

public class JellyFish : MonoBehaviour
{
	public bool scared;

	[SerializeField]
	private float movementSpeed = 5f;

	[SerializeField]
	private float pingpongSpeed = 5f;

	[SerializeField]
	private float pointPositionNormalized;

	[SerializeField]
	private Transform pointA;

	[SerializeField]
	private Transform pointB;

	[SerializeField]
	private Transform pointScared;

	[SerializeField]
	private ParticleSystem particles_Attack;

	[SerializeField]
	private DamageBox damageBox;

	private float randomOffset;

	private void Awake()
	{
		// Offsets the sine phase so fish sharing one setup do not swing in step; the speed jitter
		// of up to 10% each way does the same for travel.
		randomOffset = Random.Range(0f, 50f);
		movementSpeed *= Random.Range(0.9f, 1.1f);
		damageBox.OnDamage += OnDamageBoxDamage;
	}

	private void Update()
	{
		Vector3 vector = pointA.position;
		// With pingpongSpeed 5 the sine repeats about every 1.26 s; the arguments pair its -1..1
		// range with 0..1, giving the fraction along the path or the height above pointScared.
		pointPositionNormalized = Helper.MapValue(-1f, 1f, Mathf.Sin((Time.time + randomOffset) * pingpongSpeed), 0f, 1f);
		if (scared)
		{
			vector = pointScared.position + Vector3.up * pointPositionNormalized;
		}
		else
		{
			vector = Vector3.Lerp(pointA.position, pointB.position, pointPositionNormalized);
		}
		base.transform.position = Vector3.MoveTowards(base.transform.position, vector, Time.deltaTime * movementSpeed);
	}

	private void OnDrawGizmos()
	{
		if (pointA != null)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(pointA.position, 0.1f);
		}
		if (pointB != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(pointB.position, 0.1f);
		}
		if (pointScared != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawSphere(pointScared.position, 0.1f);
			if (pointA != null)
			{
				Gizmos.DrawLine(pointA.position, pointScared.position);
			}
			if (pointB != null)
			{
				Gizmos.DrawLine(pointB.position, pointScared.position);
			}
		}
		if (pointA != null && pointB != null)
		{
			Gizmos.color = Color.white;
			Gizmos.DrawLine(pointA.position, pointB.position);
			Gizmos.DrawSphere(Vector3.Lerp(pointA.position, pointB.position, pointPositionNormalized), 0.1f);
		}
	}

	private void OnDamageBoxDamage(Network_Player player)
	{
		if (particles_Attack != null)
		{
			particles_Attack.Play();
		}
	}
}
