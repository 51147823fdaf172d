/*
 * A networked code keypad. Each button press appends a mapped string to the displayed code. Once
 * the code reaches the length of the correct string, it is compared and a success or failure sound
 * plays. Feedback text and colour then show for a set time before the display clears. A correct
 * code raises OnCodeComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using I2.Loc;
using Steamworks;
using TMPro;
using UnityEngine;

public class Keypad : MonoBehaviour_ID_Network
{
	public Action OnCodeComplete;

	[SerializeField]
	protected TextMeshPro codeTextMesh;

	[SerializeField]
	protected GameObject sucessLamp;

	[SerializeField]
	protected GameObject failureLamp;

	[SerializeField]
	[EventRef]
	private string eventRef_success;

	[SerializeField]
	[EventRef]
	private string eventRef_failure;

	[SerializeField]
	private string[] buttonIndexToString;

	[SerializeField]
	private string correctString = string.Empty;

	[SerializeField]
	private float displayFeedbackTime = 1f;

	[SerializeField]
	protected Color normalColor = Color.white;

	[SerializeField]
	protected Color successColor = Color.white;

	[SerializeField]
	protected Color errorColor = Color.white;

	[SerializeField]
	protected string successTerm = string.Empty;

	[SerializeField]
	protected string errorTerm = string.Empty;

	private Raft_Network network;

	private InteractableButton_Network_Forwarder buttonForwarder;

	protected Coroutine displayFeedbackRoutine;

	protected bool displayingFeedback;

	protected bool canInteractWithKeyPad = true;

	public string CurrentCode => codeTextMesh.text;

	protected virtual void Awake()
	{
		// normalColor is taken from the text mesh, so any serialized value is replaced.
		normalColor = codeTextMesh.color;
		codeTextMesh.text = string.Empty;
		buttonForwarder = new InteractableButton_Network_Forwarder(GetComponentsInChildren<InteractableButton_Networked>(includeInactive: true));
	}

	protected virtual void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
	}

	public void SetCode(string code)
	{
		codeTextMesh.text = code;
		// Nothing is checked until the entry reaches the correct length. With "1234" as the
		// answer, "123" just waits, while "1235" fails and is cleared after the feedback time.
		if (codeTextMesh.text.Length >= correctString.Length)
		{
			bool flag = IsKeypadCodeComplete(codeTextMesh.text);
			if (flag)
			{
				RuntimeManager.PlayOneShotSafe(eventRef_success, base.transform.position);
			}
			else
			{
				RuntimeManager.PlayOneShotSafe(eventRef_failure, base.transform.position);
			}
			StartDisplayingFeedback(flag);
			if (flag)
			{
				OnCodeComplete?.Invoke();
			}
		}
	}

	private bool ButtonPress(int buttonIndex)
	{
		// The host rejects negative indexes, presses during feedback and presses while interaction
		// is off; other peers apply the press without these checks.
		if (Raft_Network.IsHost)
		{
			if (buttonIndex < 0)
			{
				return false;
			}
			if (displayingFeedback)
			{
				return false;
			}
			if (!canInteractWithKeyPad)
			{
				return false;
			}
		}
		string stringFromButtonIndex = GetStringFromButtonIndex(buttonIndex);
		SetCode(CurrentCode + stringFromButtonIndex);
		return true;
	}

	private bool IsKeypadCodeComplete(string currentCode)
	{
		return currentCode == correctString;
	}

	private void StartDisplayingFeedback(bool codeComplete)
	{
		// Stops any running feedback so that only one routine controls the text at a time.
		if (displayFeedbackRoutine != null)
		{
			StopCoroutine(displayFeedbackRoutine);
		}
		displayFeedbackRoutine = StartCoroutine(DisplayFeedback(codeComplete));
	}

	private IEnumerator DisplayFeedback(bool codeComplete)
	{
		// Uses the localized term when the lookup returns text, otherwise the raw term itself.
		string text = (codeComplete ? Helper.GetTerm(successTerm, false) : Helper.GetTerm(errorTerm, false));
		if (string.IsNullOrEmpty(text))
		{
			text = (codeComplete ? successTerm : errorTerm);
		}
		displayingFeedback = true;
		codeTextMesh.text = text;
		codeTextMesh.color = (codeComplete ? successColor : errorColor);
		// The lamps are switched only on success.
		if (codeComplete)
		{
			if (sucessLamp != null)
			{
				sucessLamp.SetActiveSafe(value: true);
			}
			if (failureLamp != null)
			{
				failureLamp.SetActiveSafe(value: false);
			}
		}
		yield return new WaitForSeconds(displayFeedbackTime);
		codeTextMesh.text = string.Empty;
		codeTextMesh.color = normalColor;
		displayingFeedback = false;
	}

	private string GetStringFromButtonIndex(int buttonIndex)
	{
		// Falls back to the index's own digits when no mapping exists; for example, index 10 with
		// a 10-entry array gives "10".
		if (buttonIndexToString != null && buttonIndex >= 0 && buttonIndex < buttonIndexToString.Length)
		{
			return buttonIndexToString[buttonIndex];
		}
		return buttonIndex.ToString();
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.InteractableButtonPress:
		{
			Message_InteractableButtonPress message_InteractableButtonPress = msg as Message_InteractableButtonPress;
			buttonForwarder.HandleMessage(message_InteractableButtonPress);
			// On the host, success is replaced by the press result; every peer applies the press
			// at once.
			if (message_InteractableButtonPress.success)
			{
				message_InteractableButtonPress.success = ButtonPress(message_InteractableButtonPress.buttonIndex);
			}
			return true;
		}
		default:
			return base.Deserialize(msg, remoteID);
		}
	}
}
