/*
 * Returns the AI to its connected spawner. Each MoveToPoint call ignores its argument and targets
 * the spawner's position, first turning in place on the XZ plane until facing it. On arrival it
 * can also turn to match the spawner's forward and reports done only when aligned.
 */
using UnityEngine;

public class AI_State_MoveToPoint_Spawn : AI_State_MoveToPoint
{
	[SerializeField] private AI_NetworkBehaviour networkBehaviour;
	[SerializeField] private bool matchRotation = true;
	[SerializeField] private float rotationSpeed = 3f;
    [SerializeField] private float minValidAngle = 10f;

	private Transform spawnTransform;

	public override void EnterState()
	{
		base.EnterState();

		this.spawnTransform = this.networkBehaviour.connectedSpawner.transform;
		this.stateMachine.movement.SetRotationSpeed(this.rotationSpeed);
	}

	protected override bool MoveToPoint(Vector3 targetPoint)
	{
		targetPoint = spawnTransform.position;
		this.targetPoint = targetPoint;

		Vector3 toTarget = (targetPoint - this.stateMachine.transform.position).XZOnly();
		// For example, with minValidAngle 10, facing 30 degrees off with the target 3 units away
		// only turns the model and returns false. Within 0.5 units the turn is skipped so the AI
		// does not spin at the point.
		if (Mathf.Abs(Vector3.Angle(this.stateMachine.movement.model.forward.XZOnly(), toTarget)) > minValidAngle && toTarget.magnitude > 0.5f)
		{
			this.stateMachine.movement.LookDirection(toTarget, this.stateMachine.movement.RotationSpeed, true);
			return false;
		}
	
		if (base.MoveToPoint(targetPoint))
		{
			if (!this.matchRotation)
			{
				return true;
			}

			// After the base move reports arrival, rotation continues toward the spawner's forward
			// until within minValidAngle.
			this.stateMachine.movement.LookDirection(this.spawnTransform.forward, this.stateMachine.movement.RotationSpeed, true);

			if (Mathf.Abs(Vector3.Angle(this.stateMachine.movement.model.forward.XZOnly(), this.spawnTransform.forward.XZOnly())) <= minValidAngle)
			{
				return true;
			}
		}

		return false;
	}
}
