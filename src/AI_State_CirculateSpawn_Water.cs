/*
 * Water version of spawn circling. Players count as in range only if they pass the water-target
 * check, and target points are held inside a vertical band.
 */
using UnityEngine;
public class AI_State_CirculateSpawn_Water : AI_State_CirculateSpawn
{
	[SerializeField] protected float minYPoint = -1f;
	[SerializeField] protected float maxYPoint = -1f;

	/// <summary>
	/// Returns true on the first player who is a valid water target within playerDistance. With no
	/// users dictionary, or none in range, it returns false.
	/// </summary>
	protected override bool PlayerIsWithinRange()
	{
		if (users != null)
		{
			foreach (Network_Player network_Player in users.Values)
			{
				if (Helper.IsValidWaterTarget(network_Player) && Vector3.Distance(stateMachine.transform.position, network_Player.transform.position) <= playerDistance)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected override Vector3 GetValidTargetPoint()
	{
		Vector3 vector = SpawnPointPosition + Random.insideUnitSphere * GetCirculationRadius();
		// The height is clamped into minYPoint..maxYPoint. With both left at -1, every point gets
		// y = -1.
		vector.y = Mathf.Clamp(vector.y, minYPoint, maxYPoint);

		// Up to 100 samples are tested, each needing only a clear line from the entity's own
		// position. A failed final retry is returned unchecked.
		for (int i = 0; i < 100; i++)
		{
			Vector3 vector2 = vector - stateMachine.transform.position;
			if (Helper.HasClearVision(stateMachine.transform.position, vector, stateMachine.movement.obstructionLayer, vector2.magnitude * 0.9f, QueryTriggerInteraction.Ignore))
			{
				break;
			}
			vector = SpawnPointPosition + Random.insideUnitSphere * GetCirculationRadius();
			vector.y = Mathf.Clamp(vector.y, minYPoint, maxYPoint);
		}

		return vector;
	}
}
