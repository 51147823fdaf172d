/*
 * Moves a lift transform each frame toward point A while the interactable is in state 0, and
 * toward point B in any other state, at a fixed speed. Start caches the A–B distance, and Update
 * uses it to turn the lift's distance from A into a 0..1 blend for the weight animators. Update
 * also tracks whether the lift is moving, and it plays or cues the two mechanism emitters only on
 * the frames where that changes. The SetTo helpers snap the lift straight to A, B or the midpoint.
 */
using FMODUnity;
using UnityEngine;

public class QuestInteractable_Lift : QuestInteractable
{
	[SerializeField]
	private Transform lift;

	[SerializeField]
	private Transform pointA;

	[SerializeField]
	private Transform pointB;

	[SerializeField]
	private Animator[] weightAnimators;

	[SerializeField]
	private float speed;

	[SerializeField]
	private StudioEventEmitter emitter_Mechanism1;

	[SerializeField]
	private StudioEventEmitter emitter_Mechanism2;

	private float maxDistance;

	private bool isTravelling;

	private bool wasTravelling;

	protected override void Start()
	{
		base.Start();
		// The cached length is the divisor for the animator blend in Update.
		maxDistance = Vector3.Distance(pointA.position, pointB.position);
	}
	private void Update()
	{
		wasTravelling = isTravelling;
		Vector3 vector = ((base.CurrentObjectStateIndex != 0) ? pointB.position : pointA.position);
		float num = Vector3.Distance(vector, lift.position);
		// Within 0.4 units of the target counts as arrived, even though MoveTowards keeps closing
		// the remaining gap.
		isTravelling = num > 0.4f;
		// Sounds react only on the frame travel starts or stops: a start restarts both emitters,
		// and a stop calls TriggerQue on each.
		if (isTravelling != wasTravelling)
		{
			if (isTravelling)
			{
				if (emitter_Mechanism1 != null)
				{
					emitter_Mechanism1.StopSafe();
					emitter_Mechanism1.PlaySafe();
				}
				if (emitter_Mechanism2 != null)
				{
					emitter_Mechanism2.StopSafe();
					emitter_Mechanism2.PlaySafe();
				}
			}
			else
			{
				if (emitter_Mechanism1 != null)
				{
					emitter_Mechanism1.TriggerQue();
				}
				if (emitter_Mechanism2 != null)
				{
					emitter_Mechanism2.TriggerQue();
				}
			}
		}
		lift.position = Vector3.MoveTowards(lift.position, vector, speed * Time.deltaTime);
		// Example: with A and B 4 units apart and the lift 1 unit from A, Blend is 0.25. Clamp01
		// keeps the value in 0..1 even if the lift sits off the segment.
		float num2 = Vector3.Distance(pointA.position, lift.position);
		Animator[] array = weightAnimators;
		foreach (Animator animator in array)
		{
			if (animator != null)
			{
				animator.SetFloat("Blend", Mathf.Clamp01(num2 / maxDistance));
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (pointA != null && pointB != null)
		{
			float num = 0.1f;
			Gizmos.DrawSphere(pointA.position, num);
			Gizmos.DrawSphere(pointB.position, num);
			Gizmos.DrawLine(pointA.position, pointB.position);
		}
	}

	private void SetToA()
	{
		if (lift != null && pointA != null)
		{
			lift.position = pointA.position;
		}
	}

	private void SetToB()
	{
		if (lift != null && pointB != null)
		{
			lift.position = pointB.position;
		}
	}

	private void SetToCenter()
	{
		if (lift != null && pointA != null && pointB != null)
		{
			// This is the midpoint of A and B.
			lift.position = pointA.position + (pointB.position - pointA.position) * 0.5f;
		}
	}
}
