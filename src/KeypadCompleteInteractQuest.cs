/*
 * Passes a correct keypad code on to a quest event as a networked interaction. Only the host
 * subscribes and unsubscribes, so the interaction is sent from there once.
 */
using Steamworks;
using UnityEngine;

public class KeypadCompleteInteractQuest : MonoBehaviour
{
	[SerializeField]
	private Keypad connectedKeypad;

	[SerializeField]
	private QuestEventBase questEventBase;

	private void Start()
	{
		if (Raft_Network.IsHost)
		{
			connectedKeypad.OnCodeComplete += OnKeypadComplete;
		}
	}

	private void OnDestroy()
	{
		if (Raft_Network.IsHost)
		{
			connectedKeypad.OnCodeComplete -= OnKeypadComplete;
		}
	}

	private void OnKeypadComplete()
	{
		questEventBase.SendOnInteractNetwork(null, true);
	}
}
