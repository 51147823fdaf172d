/*
 * Picks a random point around the spawn for a flying entity to head to, by drawing points inside a
 * sphere of the circulation radius and keeping the first one that passes height, distance,
 * altitude and line-of-sight checks.
 */
using UnityEngine;
public class AI_State_CirculateSpawn_Air : AI_State_CirculateSpawn
{
	[SerializeField] private float minAltitude = 10f;

	protected override Vector3 GetValidTargetPoint()
	{
		Vector3 vector = SpawnPointPosition + Random.insideUnitSphere * GetCirculationRadius();

		// Up to 200 samples are tested; if every check fails, the point drawn after the last check
		// is returned without being tested.
		for (int i = 0; i < 200; i++)
		{
			float num = Mathf.Abs(stateMachine.transform.position.y - vector.y);
			float num2 = Vector3.Distance(stateMachine.transform.position, vector);
			Vector3 vector2 = vector - stateMachine.transform.position;
			// A point is accepted only if it is within heightDifference vertically, at least half
			// of circulationRadius away, at or above minAltitude, and visible from half a unit
			// above the entity, with the ray stopping at 90% of the distance.
			if (num <= heightDifference && num2 >= circulationRadius / 2f && vector.y >= minAltitude && Helper.HasClearVision(stateMachine.transform.position + Vector3.up * 0.5f, vector, stateMachine.movement.obstructionLayer, vector2.magnitude * 0.9f, QueryTriggerInteraction.Ignore))
			{
				break;
			}
			vector = SpawnPointPosition + Random.insideUnitSphere * GetCirculationRadius();
		}

		return vector;
	}
}
