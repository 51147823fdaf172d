/*
 * Buff manager for a player that keeps radiation off while a hazmat suit is worn. Equipping the
 * suit removes active radiation buffs at once, and new radiation buffs are refused while it is on.
 */
using UnityEngine;

public class PlayerBuffManager : BuffManager
{
	[HideInInspector]
	public ScreenEffectManager screenEffectManager;

	[SerializeField]
	public Network_Player player;

	protected override void Start()
	{
		base.Start();
		screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
		if (player == null)
		{
			// Falls back to a child Network_Player when none is assigned, since the hazmat
			// subscription below needs one.
			player = GetComponentInChildren<Network_Player>();
		}
		player.HazmatSuit.OnHazmatEquipped += OnHazmatEquipped;
	}

	private void OnHazmatEquipped()
	{
		if (buffs == null || buffs.Count == 0)
		{
			return;
		}
		for (int i = 0; i < buffs.Count; i++)
		{
			Buff buff = buffs[i];
			if (buff != null && buff.Asset.BuffType == BuffType.Radiation)
			{
				// Removed at once rather than marked complete, so the effect ends before the next
				// update.
				buff.OnBuffRemoved(this);
				buffs.RemoveAt(i);
				i--;
			}
		}
	}

	public override Buff AddBuff(SO_Buff buffAsset)
	{
		if (buffAsset != null && buffAsset.BuffType == BuffType.Radiation && player != null && player.HazmatSuit.Equipped)
		{
			return null;
		}
		return base.AddBuff(buffAsset);
	}
}
