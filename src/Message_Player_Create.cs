/*
 * Packs a networked player's current state into a serializable message. It carries the Steam ID,
 * character settings, death, hazmat timer, notebook visibility and whether the instrument
 * full-body animation is playing.
 */
using System;
using Steamworks;
using UnityEngine;

[Serializable]
public class Message_Player_Create : Message_NetworkBehaviour
{
	/// <summary>
	/// Holds the raw 64-bit Steam ID, because the SteamID property rebuilds a CSteamID from it on
	/// every read.
	/// </summary>
	[SerializeField] ulong steamID = 0;
	public CSteamID SteamID
	{
		get => new CSteamID(steamID);
		set => steamID = value.m_SteamID;
	}

	public RGD_Settings_Character characterSettings = default;

	public bool dead = false;
	public bool noteBookOpen = false;
	public float hazmatTimer = 0f;


	[SerializeField] bool aui = false;
	public bool Anim_UsingInstrument { get => aui; set => aui = value; }

	public Message_Player_Create(Messages type, Network_Player player) : base(type, player)
	{
		this.SteamID = player.steamID;
		this.characterSettings = player.characterSettings;

		dead = player.PlayerScript.IsDead;
		// A timer of -1 marks that no hazmat suit is equipped; otherwise the suit's current timer
		// is sent.
		hazmatTimer = player.HazmatSuit.Equipped ? player.HazmatSuit.Timer : -1;

		// When the player has no notebook UI, noteBookOpen keeps its default of false.
		if (player.NoteBookUI != null)
			noteBookOpen = player.NoteBookUI.isDisplayed;

		Anim_UsingInstrument = player.Animator.IsInFullBodyAnimation(PlayerFullBodyAnimation.UsingInstrument_3);
	}
}
