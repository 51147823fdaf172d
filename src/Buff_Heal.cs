/// <summary>
/// Damage-over-time buff that adds nothing to Buff_DOT's per-update behaviour.
/// </summary>
public class Buff_Heal : Buff_DOT
{
	public override void UpdateBuff(BuffUpdateResult result)
	{
		base.UpdateBuff(result);
	}
}
