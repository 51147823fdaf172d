/*
 * How a creature's AI_Movement moves it (AI_Movement.SetMovementType switches the NavMeshAgent and
 * the CharacterController to match): not at all, by moving the transform (with or without looking
 * for obstructions), along the navmesh, with the CharacterController, with the rigidbody (straight,
 * or looking for obstructions, or steering by the boid rule of GoldenRuleMovement). Agent is the
 * obstruction-avoiding translate of the charge states (AI_ChargeTowards).
 */
public enum MovementType
{
	None,
	Translate,
	Translate_Simple,
	NavmeshAgent,
	CharacterController,
	Rigidbody,
	Rigidbody_LookObstruction,
	GoldenRule,
	Agent
}
