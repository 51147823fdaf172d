/*
 * Asks for a password before joining, either for the game chosen in JoinGameBox or for the Steam
 * ID held in openedViaFriendJoinArgument.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class JoinPasswordBox : MenuBox
{
	[HideInInspector]
	public CSteamID openedViaFriendJoinArgument;

	[SerializeField]
	private ConnectingBox connectingBox;
	[SerializeField]
	private JoinGameBox joinGameBox;
	[SerializeField]
	private InputField inputfield_Password;

	public override void Open()
	{
		base.Open();
		// Focuses the field so the player can type at once.
		inputfield_Password.Select();
	}

	public void JoinButton()
	{
		GameManager.Password = inputfield_Password.text;
		if (!openedViaFriendJoinArgument.IsValid())
		{
			joinGameBox.JoinSelectedGame();
		}
		else
		{
			Raft_Network network = FindObjectOfType<Raft_Network>();
			if (network != null)
			{
				network.TryToJoinGame(openedViaFriendJoinArgument, GameManager.Password);
				connectingBox.gameObject.SetActive(value: true);
				connectingBox.StartConnectTimeoutTimer();
			}
		}
		Close();
		// Clearing the ID makes the next opening fall back to JoinGameBox's selection.
		openedViaFriendJoinArgument.Clear();
	}
}
