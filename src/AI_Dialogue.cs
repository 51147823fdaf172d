/*
 * On the host, when a player enters enterZone and no voice is playing, may start the next
 * networked voice line.
 */
using UnityEngine;

public class AI_Dialogue : Dialogue
{
	[SerializeField]
	private TriggerBoxEnterAction enterZone;

	[SerializeField]
	private SO_AI_DialogueSettings ai_dialogueSettings;

	public override void Awake()
	{
		base.Awake();
		if (Raft_Network.IsHost)
		{
			enterZone.OnTriggerAction += PlayerEnteredArea;
		}
	}

	private void PlayerEnteredArea(Collider other)
	{
		if (IsVoiceActive)
		{
			return;
		}
		Network_Player componentInParent = other.GetComponentInParent<Network_Player>();
		// Integer Random.Range gives 0..99, so a setting of 25 means a 25% chance.
		if (!(componentInParent == null) && Random.Range(0, 100) < ai_dialogueSettings.enterAreaSpeechPrevelancyPercentage)
		{
			PlayNextVoice_Networked(componentInParent);
		}
	}
}
