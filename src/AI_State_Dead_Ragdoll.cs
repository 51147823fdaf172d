/*
 * Turns a dying entity into a physics ragdoll. It switches off animation, movement, gravity and
 * the navmesh agent or character controller. Water floating is handed over to the ragdoll body.
 * Each update afterwards switches floating on or off depending on whether the body is resting on
 * the raft.
 */
using UnityEngine;
public class AI_State_Dead_Ragdoll : AI_State_Dead
{
	[SerializeField] private float force;
	[SerializeField] private bool createRigidBodyAtTop = true;

	protected RagdollManager ragdollManager;
	private AnimatorController animController;

	protected override void Awake()
	{
		base.Awake();
		// Both components are looked up on this object or its parents, once, and reused by
		// EnterState and the floating update.
		animController = base.GetComponentInParent<AnimatorController>();
		ragdollManager = base.GetComponentInParent<RagdollManager>();
		if (ragdollManager == null)
		{
			Debug.Log("Can't find any RagdollManager.cs on " + base.transform.name);
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		if (animController != null)
		{
			animController.SetAnimatorState(false);
		}
		stateMachine.movement.SetMovementType(MovementType.None);
		stateMachine.movement.useGravity = false;
		WaterFloatDravelin_Rigidbody waterFloat = stateMachine.movement.waterFloat;
		if (waterFloat != null)
		{
			// The float is lowered and paused before being handed to the ragdoll, and it is
			// pointed at the final main body further down.
			waterFloat.surfaceOffset = -0.25f;
			waterFloat.DeActivate();
			ragdollManager.AttachWaterFloat(waterFloat);
		}
		// A force of zero or less enables the ragdoll without an impulse. Otherwise the current
		// world velocity scaled by force is passed in, so a moving entity keeps its momentum.
		if (force <= 0f)
		{
			ragdollManager.SetRagdollState(true);
		}
		else
		{
			Vector3 worldVelocity = stateMachine.movement.GetWorldVelocity();
			this.OnApplyRagdollForce(worldVelocity * this.force);
		}
		if (ragdollManager != null)
		{
			// A new 10 kg Rigidbody is added on the ragdoll manager's object, and the old main
			// body's CharacterJoint is connected to it. The new body then becomes mainRigidbody,
			// while the old one is made non-kinematic.
			if (createRigidBodyAtTop)
			{
				Rigidbody mainRigidbody = ragdollManager.mainRigidbody;
				Rigidbody rigidbody = null;
				Rigidbody rigidbody2 = ragdollManager.gameObject.AddComponent<Rigidbody>();
				if (rigidbody2 != null)
				{
					rigidbody = rigidbody2;
				}
				else if (rigidbody2 == null)
				{
					rigidbody = ragdollManager.gameObject.GetComponent<Rigidbody>();
				}
				rigidbody.mass = 10f;
				mainRigidbody.GetComponent<CharacterJoint>().connectedBody = rigidbody;
				ragdollManager.mainRigidbody.isKinematic = false;
				ragdollManager.mainRigidbody = rigidbody;
			}
			if (waterFloat != null)
			{
				waterFloat.SetBody(ragdollManager.GetMainBody());
			}
			// The agent and character controller are destroyed so that only the ragdoll's physics
			// moves the body from now on.
			if (stateMachine.movement.agent != null)
			{
				UnityEngine.Object.Destroy(stateMachine.movement.agent);
			}
			if (stateMachine.movement.characterController != null)
			{
				UnityEngine.Object.Destroy(stateMachine.movement.characterController);
			}
			// On clients the main body is kept kinematic, so physics does not move it locally.
			if (!Raft_Network.IsHost)
			{
				ragdollManager.mainRigidbody.isKinematic = true;
			}
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		HandleRagdollFloating();
	}

	protected virtual void OnApplyRagdollForce(Vector3 force)
	{
		ragdollManager.SetRagdollState(true, force);
	}

	private void HandleRagdollFloating()
	{
		WaterFloatDravelin_Rigidbody waterFloat = stateMachine.movement.waterFloat;
		// Once the float reports setToSurface, this handling stops.
		if (waterFloat != null && !waterFloat.setToSurface)
		{
			if (!Raft_Network.IsHost && ragdollManager != null && !ragdollManager.mainRigidbody.isKinematic)
			{
				ragdollManager.mainRigidbody.isKinematic = true;
			}
			// A body that has landed on something while parented to the raft stops floating.
			// Otherwise floating is switched back on whenever it is inactive.
			if (stateMachine.movement.groundHit.transform != null && stateMachine.transform.ParentedToRaft())
			{
				waterFloat.DeActivate();
				return;
			}
			if (!waterFloat.IsActive())
			{
				waterFloat.Activate();
			}
		}
	}
}
