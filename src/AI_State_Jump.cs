/*
 * Moves an entity along a jump arc. The arc goes from its position at entry to a point length
 * units ahead on the horizontal plane. Progress over jumpTime is reshaped by timeCurve, and
 * heightCurve adds vertical offset. The host drives the motion, and nextState follows when the
 * curve reaches 1.
 */
using UnityEngine;

public class AI_State_Jump : AI_State
{
	[SerializeField] private MovementType movementType;
	[SerializeField] private float length = 2f;
	[SerializeField] private AnimationCurve heightCurve;
	[SerializeField] private AnimationCurve timeCurve;
	[SerializeField] private float jumpTime = 2f;
	[SerializeField] private AI_State nextState;

	private Vector3 startPosition;
	private Vector3 endPosition;
	private float timer;

	public override void EnterState()
	{
		base.EnterState();
		stateMachine.movement.SetMovementType(movementType);
		Vector3 normalized = stateMachine.transform.forward;
		// The forward vector is flattened before normalizing, so a tilted entity still jumps the
		// full length horizontally.
		normalized.y = 0;
		startPosition = stateMachine.transform.position;
		endPosition = startPosition + (normalized.normalized * length);
		timer = 0;
	}

	public override void UpdateState()
	{
		base.UpdateState();

		if (!Raft_Network.IsHost)
		{
			return;
		}

		timer += Time.deltaTime;
		// Raw progress is timer divided by jumpTime, clamped to 0..1. With jumpTime 2 and timer 1,
		// the time curve is sampled at 0.5.
		float keyFrame = timeCurve.Evaluate(Mathf.Clamp01((float)timer / (float)jumpTime));

		Vector3 vector = Vector3.Lerp(startPosition, endPosition, keyFrame);
		// The same curve value serves as the horizontal blend and as the input to the height
		// curve.
		vector.y += heightCurve.Evaluate(keyFrame);

		switch (movementType)
		{
			// Only Translate_Simple moves the transform here; for any other type the computed
			// point is not applied.
			case MovementType.Translate_Simple:
				// The zero check avoids building a look rotation from a zero vector when the
				// position has not changed.
				if (vector - stateMachine.transform.position != Vector3.zero)
				{
					stateMachine.transform.rotation = Quaternion.LookRotation(vector - stateMachine.transform.position);
				}
				stateMachine.transform.position = vector;
				break; 
			default:
				break;
		}

		// Finishing depends on timeCurve returning at least 1. If it never does, the state does
		// not advance, even after the timer passes jumpTime.
		if (keyFrame >= 1)
		{
			if (nextState != null)
			{
				stateMachine.ChangeState(nextState);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (!this.active)
			return;

		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(startPosition, 0.1f);
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(endPosition, 0.1f);

		// Unlike UpdateState, the gizmo uses raw progress without timeCurve.
		float keyFrame = Mathf.Clamp01((float)timer / (float)jumpTime);
		Vector3 startPoint = Vector3.Lerp(startPosition, endPosition, keyFrame);
		Vector3 endPoint = startPoint;
		endPoint.y += heightCurve.Evaluate(keyFrame);

		Gizmos.color = Color.Lerp(Color.green, Color.red, keyFrame);
		Gizmos.DrawLine(startPosition, endPosition);
		Gizmos.DrawLine(startPoint, endPoint);
		Gizmos.DrawSphere(endPoint, 0.1f);
		Gizmos.DrawSphere(startPoint, 0.1f);
	}
}
