/*
 * Moves a navmesh entity in a circle around the closest player at a randomly chosen radius. It
 * hands over to nextState once the entity is behind that player.
 */
using UnityEngine;
public class AI_State_CirculateTarget : AI_State
{
	public float circulationRad;
	public Interval_Float circulationRadius;
	public float angleMultiplier = 24f;
	public float speed = 6f;
	public AI_State nextState;

	private Network_Player target;
	private float angle;
	private int bootlegDirection;

	public override void EnterState()
	{
		base.EnterState();
		stateMachine.movement.SetMovementType(MovementType.NavmeshAgent);
		stateMachine.movement.SetMovementSpeed(speed, true);
		// The sign of this value sets the turning direction, because it multiplies every angle
		// step.
		bootlegDirection = Helper.RandomOneMinus();
		circulationRad = circulationRadius.GetRandomValue();
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (target == null)
		{
			// The target is found once and kept for later updates. The angle is also never reset,
			// so circling resumes where it left off on re-entry.
			target = Helper.ClosestPlayerToPoint(base.transform.position, false);
		}
		if (target == null)
		{
			return;
		}
		// The angle is in degrees, advancing angleMultiplier degrees per second. At 24, a full
		// circle takes 15 seconds, and 0.017453292 converts degrees to radians.
		angle += Time.deltaTime * angleMultiplier * (float)bootlegDirection;
		Vector3 a = new Vector3(Mathf.Cos(angle * 0.017453292f), 0f, Mathf.Sin(angle * 0.017453292f));
		Vector3 targetPos = target.FeetPosition + a.normalized * circulationRad;
		stateMachine.movement.MoveLook_Navmesh(targetPos, stateMachine.movement.MovementSpeed);
		if (IsInBackOfTarget())
		{
			stateMachine.ChangeState(nextState);
		}
	}

	private bool IsInBackOfTarget()
	{
		// A negative local z in the target's space means the entity is behind where the player
		// faces.
		return target.transform.InverseTransformPoint(stateMachine.transform.position).z < 0f;
	}
}
