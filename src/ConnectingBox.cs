/*
 * Shows the state of a connection attempt with Cancel and OK buttons. It listens to the static
 * Raft_Network.OnJoinResult from Awake until OnDestroy. A join result stops the timeout countdown,
 * swaps Cancel for OK, shows a localized failure message and refreshes the join list.
 * StartConnectTimeoutTimer counts down the network's connectTimeoutTime each frame and, once it
 * runs out, cancels the attempt and shows the timeout message. OnEnable resets the text and
 * buttons whenever the box is shown again.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ConnectingBox : MonoBehaviour
{
	private void OnEnable()
	{
		this.connectingText.text = Helper.GetTerm("Menu/Connecting", false) + "...";
		this.button_cancel.SetActive(true);
		this.button_ok.SetActive(false);
	}

	private void Awake()
	{
		Raft_Network.OnJoinResult += new Raft_Network.JoinResult(this.OnJoinResult);
	}

	private void Start()
	{
		this.network = ComponentManager<Raft_Network>.Value;
	}

	private void OnDestroy()
	{
		Raft_Network.OnJoinResult -= new Raft_Network.JoinResult(this.OnJoinResult);
	}

	public void OnJoinResult(CSteamID remoteID, InitiateResult result)
	{
		// Unity reports a destroyed component as equal to null, so a result reaching a destroyed
		// box returns before touching its objects.
		if (this == null)
		{
			Debug.Log("CONNECTIN BOX IS NULL, ABORTING JOIN RESULT");
			return;
		}
		base.StopAllCoroutines();
		this.button_cancel.SetActive(false);
		this.button_ok.SetActive(true);
		// Results without a case here keep the current text, but the buttons are still swapped.
		switch (result)
		{
		case InitiateResult.Fail:
			this.connectingText.text = Helper.GetTerm("Menu/ConnectFail", false);
			break;
		case InitiateResult.Fail_AllowNoFriends:
			this.connectingText.text = Helper.GetTerm("Menu/NoFriends", false);
			break;
		case InitiateResult.Fail_WrongPassword:
			this.connectingText.text = Helper.GetTerm("Menu/ConnectFail_Password", false);
			break;
		case InitiateResult.Fail_NotFriendWithHost:
			this.connectingText.text = Helper.GetTerm("Menu/ConnectFail_NotFriendWithHost", false);
			break;
		case InitiateResult.Fail_MissmatchAppBuildID:
			this.connectingText.text = Helper.GetTerm("Menu/ConnectFail_MissmatchID", false);
			break;
		}
		if (this.joinGameBox != null)
		{
			this.joinGameBox.Button_Refresh();
		}
	}

	public void StartConnectTimeoutTimer()
	{
		base.StartCoroutine(this.StartConnectTimer());
	}

	private IEnumerator StartConnectTimer()
	{
		if (this.network == null)
		{
			this.network = ComponentManager<Raft_Network>.Value;
		}
		float timer = this.network.connectTimeoutTime;
		// A timeout of zero or less skips the countdown and goes straight to cancelling.
		while (timer > 0f)
		{
			timer -= Time.deltaTime;
			// Example: with a 10-second timeout and 2.6 seconds gone, timer is 7.4 and the text
			// ends in "... 7".
			this.connectingText.text = Helper.GetTerm("Menu/Connecting", false) + "... " + Mathf.RoundToInt(timer).ToString();
			yield return null;
		}
		this.network.CancelTryingToConnect();
		this.connectingText.text = Helper.GetTerm("Menu/ConnectTimeout", false);
		this.button_cancel.SetActive(false);
		this.button_ok.SetActive(true);
		yield break;
	}

	public GameObject button_ok;

	public GameObject button_cancel;

	public Text connectingText;

	[SerializeField]
	private JoinGameBox joinGameBox;

	private Raft_Network network;
}
