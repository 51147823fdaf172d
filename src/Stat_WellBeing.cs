/*
 * The local player's well-being: Bad while hunger or thirst is below WellBeingLimit (as a fraction
 * of full), which slows walking and swimming, makes oxygen run out faster and stops health from
 * regenerating. Runs as a component beside the local player's PlayerStats; PlayerStats itself
 * forces Good while the player cannot be hurt.
 */
using UnityEngine;

public class Stat_WellBeing : MonoBehaviour
{
	public static WellBeing Factor = WellBeing.Good;
	public static float WellBeingLimit = 0.2f;
	public static float groundSpeedMultiplier = 0.7f;
	public static float swimSpeedMultiplier = 0.7f;
	public static float oxygenLostMultiplier = 1.5f;

	private PlayerStats stats;

	private void Awake()
	{
		stats = GetComponent<PlayerStats>();
	}

	private void Update()
	{
		if (stats == null || GameModeValueManager.IsPlayerInvurnerable)
		{
			return;
		}
		bool fed = stats.stat_hunger.Normal.MeetsWellBeing && stats.stat_thirst.Normal.MeetsWellBeing;
		Factor = fed ? WellBeing.Good : WellBeing.Bad;
	}
}
