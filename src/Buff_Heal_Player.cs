/// <summary>
/// Player heal buff that records the player manager and its network player when applied; its ticks
/// behave as in Buff_DOT.
/// </summary>
public class Buff_Heal_Player : Buff_Heal
{
	private PlayerBuffManager playerBuffManager;

	private Network_Player networkPlayer;

	public override void OnBuffApplied(BuffManager buffmanager, SO_Buff buffAsset)
	{
		base.OnBuffApplied(buffmanager, buffAsset);
		playerBuffManager = buffmanager as PlayerBuffManager;
		networkPlayer = playerBuffManager.networkPlayer;
	}

	protected override void OnTick()
	{
		base.OnTick();
	}
}
