/// <summary>
/// Per-update totals that buffs add into; BuffManager clears them before each pass.
/// </summary>
[System.Serializable]
public class BuffUpdateResult
{
	public int damageTaken;

	public float estimatedDamage;

	public void Clear()
	{
		damageTaken = 0;
		estimatedDamage = 0f;
	}
}
