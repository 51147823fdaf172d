/*
 * After the base Start, scales damage again with the difficulty multiplier of aiType.
 */
using UnityEngine;

public class DamageBox_Networked_AI : DamageBox_Networked
{
	[SerializeField]
	private AI_NetworkBehaviourType aiType = AI_NetworkBehaviourType.None;

	protected override void Start()
	{
		base.Start();
		if (aiType != AI_NetworkBehaviourType.None)
		{
			EntityVariables entityVariables = GameModeValueManager.GetDifficultyEntityVariableFromAINetworkBehaviourType(aiType);
			if (entityVariables != null)
			{
				// The scaling starts from the unscaled damage, so the aiType result replaces any
				// aiTypeBase scaling instead of multiplying it.
				SetDamageAmount(Mathf.CeilToInt((float)damage * entityVariables.damageMultiplier));
			}
		}
	}
}
