using UnityEngine;

/*
 * Makes the creature invulnerable while its connected state is active (Network_Entity then takes
 * no damage); subclasses add the look of it (AI_StateHyenaBossInvulnerable).
 */
public class AI_Component_ApplyInvurnerability : AI_Component
{
	private Network_Entity networkEntity;

	protected override void Awake()
	{
		base.Awake();
		networkEntity = GetComponentInParent<AI_NetworkBehaviour>().networkEntity;
	}

	public override void OnEnterState()
	{
		base.OnEnterState();
		networkEntity.IsInvurnerable = true;
	}

	public override void OnExitState()
	{
		base.OnExitState();
		networkEntity.IsInvurnerable = false;
	}
}
