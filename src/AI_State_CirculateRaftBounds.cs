/*
 * Makes the AI swim around a raft, picking target points on the host from a rectangular ring sized
 * from the raft's footprint. The raft bounds are looked up once and shared by every instance
 * through a static field. UpdateState ramps the speed, moves toward the current point, and on
 * arrival either switches to reachPointState or picks another point. A target of Vector3.zero
 * means no point yet and is retried each frame. When targetPointFollowRaft is set, points are
 * stored in the raft parent's local space and converted every frame, so they move with the raft.
 */
using UnityEngine;

public class AI_State_CirculateRaftBounds : AI_State
{
	[SerializeField]
	private float targetMovementSpeed = 1f;

	[SerializeField]
	private MovementType movementType;

	[SerializeField]
	private bool targetPointFollowRaft;

	[SerializeField]
	private float posYRoughWeatherOffset = -3f;

	[SerializeField]
	private Interval_Float posYInterval;

	/// <summary>
	/// A minimum raft footprint, applied per axis before the margin.
	/// </summary>
	[SerializeField]
	private Vector3 minBoundsSize = new Vector3(20f, 0f, 20f);

	[Range(1f, 10f)]
	[SerializeField]
	private float boundsMargin = 1f;

	[SerializeField]
	[Range(0f, 1f)]
	private float innerBoundsModifier;

	[Range(1f, 10f)]
	[SerializeField]
	private float outerBoundsModifier;

	[SerializeField]
	private float reachPointDistance = 1f;

	[SerializeField]
	private float newPointMaxAngle = 30f;

	/// <summary>
	/// With 0, no point in front is tested and the fallback in-bounds point is used directly.
	/// </summary>
	[SerializeField]
	private uint attempstToFindPoint = 1u;

	[SerializeField]
	private AI_State reachPointState;

	private Vector3 targetPoint;

	private static RaftBounds bounds;

	public override void EnterState()
	{
		base.EnterState();
		stateMachine.movement.SetMovementType(movementType);
		if (Raft_Network.IsHost)
		{
			targetPoint = GetValidTargetPoint();
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (bounds == null)
		{
			bounds = ComponentManager<RaftBounds>.Value;
		}
		if (targetPoint == Vector3.zero)
		{
			targetPoint = GetValidTargetPoint();
			if (targetPoint == Vector3.zero)
			{
				return;
			}
		}
		stateMachine.movement.ChangeMovementSpeedTowards(targetMovementSpeed, 5f);
		// Converts a raft-local point back to world space each frame; otherwise the stored point
		// is already in world space.
		Vector3 vector = (targetPointFollowRaft ? ((Component)bounds).transform.parent.TransformPoint(targetPoint) : targetPoint);
		switch (movementType)
		{
		case MovementType.Translate:
			stateMachine.movement.MoveLookObstruction_Translate(((Component)stateMachine).transform, vector, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
			break;
		case MovementType.Rigidbody_LookObstruction:
			stateMachine.movement.MoveLookObstruction_RigidBodyMove(((Component)stateMachine).transform, vector, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed, stateMachine.rigid);
			break;
		case MovementType.Translate_Simple:
			stateMachine.movement.MoveLook_Translate(((Component)stateMachine).transform, vector, stateMachine.movement.MovementSpeed, stateMachine.movement.RotationSpeed);
			break;
		case MovementType.GoldenRule:
			stateMachine.movement.GoldenRuleMovement(vector, stateMachine.rigid, stateMachine.movement.MovementSpeed);
			break;
		}
		// Arrival is measured in full 3D, so the random height from posYInterval has to be reached
		// as well.
		if (Vector3.Distance(((Component)stateMachine).transform.position, vector) < reachPointDistance)
		{
			if (reachPointState != null)
			{
				stateMachine.ChangeState(reachPointState);
			}
			else
			{
				targetPoint = GetValidTargetPoint();
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if (!active)
		{
			return;
		}
		Vector3 vector = (targetPointFollowRaft ? ((Component)bounds).transform.parent.TransformPoint(targetPoint) : targetPoint);
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(vector, 0.5f);
		Gizmos.color = Color.white;
		Gizmos.DrawLine(((Component)stateMachine).transform.position, vector);
		if (bounds == null)
		{
			return;
		}
		Vector3 vector2 = new Vector3(bounds.Width, 0f, bounds.Length);
		if (vector2.x < minBoundsSize.x)
		{
			vector2.x = minBoundsSize.x;
		}
		if (vector2.z < minBoundsSize.z)
		{
			vector2.z = minBoundsSize.z;
		}
		// Uses the same sizing as GetValidTargetPoint and draws the margin rectangle in white,
		// with the inner and outer rings in red.
		vector2 *= boundsMargin;
		Vector3 vector3 = vector2 * innerBoundsModifier;
		Vector3 vector4 = vector2 * outerBoundsModifier;
		Gizmos.color = Color.white;
		DrawBounds(((Component)bounds).transform.position, bounds.RightDir, bounds.ForwardDir, vector2);
		if (innerBoundsModifier < 1f)
		{
			Gizmos.color = Color.red;
			DrawBounds(((Component)bounds).transform.position, bounds.RightDir, bounds.ForwardDir, vector3);
		}
		if (outerBoundsModifier > 1f)
		{
			Gizmos.color = Color.red;
			DrawBounds(((Component)bounds).transform.position, bounds.RightDir, bounds.ForwardDir, vector4);
		}
		// Draws the four edges of a rectangle centred on center, spanning bounds.x along rightDir
		// and bounds.z along forwardDir.
		void DrawBounds(Vector3 center, Vector3 rightDir, Vector3 forwardDir, Vector3 bounds)
		{
			Gizmos.DrawLine(center + rightDir * (bounds.x / 2f) + forwardDir * (bounds.z / 2f), center + rightDir * (bounds.x / 2f) - forwardDir * (bounds.z / 2f));
			Gizmos.DrawLine(center + rightDir * (bounds.x / 2f) - forwardDir * (bounds.z / 2f), center - rightDir * (bounds.x / 2f) - forwardDir * (bounds.z / 2f));
			Gizmos.DrawLine(center - rightDir * (bounds.x / 2f) - forwardDir * (bounds.z / 2f), center - rightDir * (bounds.x / 2f) + forwardDir * (bounds.z / 2f));
			Gizmos.DrawLine(center - rightDir * (bounds.x / 2f) + forwardDir * (bounds.z / 2f), center + rightDir * (bounds.x / 2f) + forwardDir * (bounds.z / 2f));
		}
	}

	public override void OnWorldShift(Vector3 shift)
	{
		base.OnWorldShift(shift);
		// Raft-local points already move with the raft; only world-space points are shifted along
		// with the world.
		if (!targetPointFollowRaft)
		{
			targetPoint -= shift;
		}
	}

	private Vector3 GetValidTargetPoint()
	{
		if (bounds == null)
		{
			bounds = ComponentManager<RaftBounds>.Value;
		}
		if (bounds == null)
		{
			// Without bounds, it returns the AI's own position as a world point, even when
			// targetPointFollowRaft is set.
			return ((Component)stateMachine).transform.position;
		}
		Vector3 pos = Vector3.zero;
		float allowedAngle = newPointMaxAngle;
		Vector3 currentBounds = new Vector3(bounds.Width, 0f, bounds.Length);
		if (currentBounds.x < minBoundsSize.x)
		{
			currentBounds.x = minBoundsSize.x;
		}
		if (currentBounds.z < minBoundsSize.z)
		{
			currentBounds.z = minBoundsSize.z;
		}
		// For example, a 12 by 30 raft with a 20 by 20 minimum becomes 20 by 30; a margin of 1.5
		// gives 30 by 45, an inner modifier of 0.5 gives 15 by 22.5, and an outer modifier of 2
		// gives 60 by 90.
		currentBounds = currentBounds * boundsMargin;
		Vector3 innerBounds = currentBounds * innerBoundsModifier;
		Vector3 outerBounds = currentBounds * outerBoundsModifier;
		SetNewPosInFrontOfStateMachine();
		int i = 0;
		for (; i < attempstToFindPoint; i++)
		{
			bool flag = false;
			// A candidate is accepted only when its XZ position lies inside the outer rectangle
			// and, if innerBoundsModifier is above 0, outside the inner one.
			if (Helper.IsPointInOABB_XZOnly(pos, ((Component)bounds).transform, outerBounds, Vector3.zero))
			{
				if (innerBoundsModifier > 0f)
				{
					if (!Helper.IsPointInOABB_XZOnly(pos, ((Component)bounds).transform, innerBounds, Vector3.zero))
					{
						flag = true;
					}
				}
				else
				{
					flag = true;
				}
			}
			if (flag)
			{
				break;
			}
			// Each miss widens the cone by 20 percent, for example 30, then 36, then 43.2 degrees.
			allowedAngle *= 1.2f;
			SetNewPosInFrontOfStateMachine();
		}
		// Reached only when no candidate in front was accepted.
		if (i >= attempstToFindPoint)
		{
			SetNewPosWithinBounds();
		}
		if (WaterRoughnessManager.RoughForAnimals)
		{
			// Rough water lowers the chosen point after selection, so the bounds test never sees
			// this offset.
			pos.y += posYRoughWeatherOffset;
		}
		if (targetPointFollowRaft)
		{
			pos = ((Component)bounds).transform.parent.InverseTransformPoint(pos);
		}
		return pos;
		void SetNewPosInFrontOfStateMachine()
		{
			Vector3 vector = Quaternion.AngleAxis(Random.Range(0f - allowedAngle, allowedAngle), Vector3.up) * Vector3.forward;
			Vector3 vector2 = ((Component)stateMachine).transform.TransformDirection(vector);
			// Candidates sit twice the reach distance ahead, within the current cone around the
			// AI's forward direction.
			pos = ((Component)stateMachine).transform.position + vector2 * (reachPointDistance * 2f);
			pos.y = posYInterval.GetRandomValue();
		}
		void SetNewPosWithinBounds()
		{
			if (innerBoundsModifier > 0f)
			{
				// Each axis takes a magnitude between the inner and outer half-extents, multiplied
				// by Helper.RandomOneMinus().
				pos = ((Component)bounds).transform.position + bounds.RightDir * Random.Range(innerBounds.x / 2f, outerBounds.x / 2f) * (float)Helper.RandomOneMinus() + bounds.ForwardDir * Random.Range(innerBounds.z / 2f, outerBounds.z / 2f) * (float)Helper.RandomOneMinus();
				pos.y = posYInterval.GetRandomValue();
			}
			else
			{
				// Without a hole, the point can fall anywhere in the outer rectangle.
				pos = ((Component)bounds).transform.position + bounds.RightDir * Random.Range((0f - outerBounds.x) / 2f, outerBounds.x / 2f) + bounds.ForwardDir * Random.Range((0f - outerBounds.z) / 2f, outerBounds.z / 2f);
				pos.y = posYInterval.GetRandomValue();
			}
		}
	}
}
