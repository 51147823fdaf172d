/*
 * Lists Steam friends whose rich presence says they are hosting, and starts a join to the chosen
 * one. RefreshGames rebuilds the list on Open or on refresh, OnFriendInfo patches it as presence
 * events arrive, and both go through HandleFriendInfo. A password-protected game detours through
 * JoinPasswordBox, which sets GameManager.Password and then calls JoinSelectedGame.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoinGameBox : MenuBox
{
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private JoinGame_Selection gameSelectionPrefab;
	[SerializeField]
	private Button joinGameButton;
	[SerializeField]
	private GameObject noGamesFoundsText;
	[SerializeField]
	private GameObject cheat_joinGameSteamIDBox;
	[SerializeField]
	private InputField cheat_joinGameSteamID;
	[SerializeField]
	private InputField cheat_joinGamePassword;
	public ConnectingBox connectingBox;
	public JoinPasswordBox joinPasswordBox;

	private List<JoinGame_Selection> joinGameSelections = new List<JoinGame_Selection>();

	private Raft_Network network;
	private JoinGame_Selection selectedGame;

	private void Start()
	{
		network = ComponentManager<Raft_Network>.Value;
		// The event is static, so OnDestroy removes the handler; otherwise a destroyed box would
		// still be called.
		Raft_Network.OnFriendPresenceEvent += OnFriendInfo;
	}
	private void OnDestroy()
	{
		Raft_Network.OnFriendPresenceEvent -= OnFriendInfo;
	}

	public override void Update()
	{
		base.Update();

		// A new entry has no valid steamID until SetIDToSelection runs, and a host who stops
		// hosting has the selected ID cleared, so in both cases this button stays disabled.
		joinGameButton.interactable = selectedGame != null && selectedGame.steamID.IsValid();

		if (Input.GetKeyDown(KeyCode.F8) && Cheat.AllowCheatsForUser(SteamUser.GetSteamID()))
		{
			cheat_joinGameSteamIDBox.SetActiveSafe(!cheat_joinGameSteamIDBox.activeSelf);
		}
	}

	public override void Open()
	{
		base.Open();

		RefreshGames();
	}

	public void JoinMe()
	{
		if (selectedGame.steamID.IsValid())
		{
			if (selectedGame.passwordProtected)
			{
				// The password box later calls JoinSelectedGame, which reads the password that the
				// box stored in GameManager.Password.
				joinPasswordBox.Open();
			}
			else
			{
				JoinSelectedGame();
			}
			
		}
	}

	public void JoinSelectedGame()
	{
		if (selectedGame != null)
		{
			network.TryToJoinGame(selectedGame.steamID, GameManager.Password);
			connectingBox.gameObject.SetActive(value: true);
			connectingBox.StartConnectTimeoutTimer();
		}
	}
	public void JoinGameSteamIDBOX()
	{
		// ulong.Parse throws on text that is not a number, and then neither the join nor the
		// connecting box starts.
		network.TryToJoinGame(new CSteamID(ulong.Parse(cheat_joinGameSteamID.text)), cheat_joinGamePassword.text);
		connectingBox.gameObject.SetActive(value: true);
		connectingBox.StartConnectTimeoutTimer();
	}

	private void RefreshGames()
	{
		int friendCount = SteamFriends.GetFriendCount(EFriendFlags.k_EFriendFlagAll);

		// Every old entry is destroyed first, so a refresh never duplicates friends.
		for (int i = 0; i < joinGameSelections.Count; i++)
		{
			Destroy(joinGameSelections[i].gameObject);
		}
		joinGameSelections.Clear();

		for (int i = 0; i < friendCount; i++)
		{
			CSteamID friendByIndex = SteamFriends.GetFriendByIndex(i, EFriendFlags.k_EFriendFlagAll);
			string status = SteamFriends.GetFriendRichPresence(friendByIndex, Raft_Network.PresenceKeyStatus);
			HandleFriendInfo(friendByIndex, status);
		}
	}

	private void OnFriendInfo(CSteamID steamID)
	{
		// Events are ignored while the box is hidden; the next Open calls RefreshGames and catches
		// up.
		if (!gameObject.activeSelf)
		{
			return;
		}

		string status = SteamFriends.GetFriendRichPresence(steamID, Raft_Network.PresenceKeyStatus);
		HandleFriendInfo(steamID, status);
	}

	private void HandleFriendInfo(CSteamID steamID, string status)
	{
		// Hosting is found by a case-insensitive substring match, while the password flag below
		// needs the status to equal STATUS_Hosting_Password exactly.
		if (status.Contains(Raft_Network.STATUS_Hosting, System.StringComparison.OrdinalIgnoreCase))
		{
			JoinGame_Selection foundSelection = joinGameSelections.Find((s) => s.steamID == steamID);

			if (foundSelection == null)
			{
				// The ID is applied by a coroutine once the new entry is active in the hierarchy,
				// because Set starts the entry's own avatar coroutine.
				JoinGame_Selection newSelection = Instantiate(gameSelectionPrefab, scrollRect.content);

				CoroutineManager.Singleton.AddCoroutine(SetIDToSelection(steamID, status == Raft_Network.STATUS_Hosting_Password, newSelection));
				joinGameSelections.Add(newSelection);
			}
		}
		else
		{
			for (int i = 0; i < joinGameSelections.Count; i++)
			{
				JoinGame_Selection foundSelection = joinGameSelections[i];

				if (foundSelection.steamID == steamID)
				{
					if (selectedGame != null && selectedGame.steamID == steamID)
					{
						// Clearing the ID disables the join button even though selectedGame still
						// points at the entry destroyed just below.
						selectedGame.steamID.Clear();
					}
					Destroy(foundSelection.gameObject);
					joinGameSelections.RemoveAt(i);
					break;
				}
			}
		}

		// The empty-list label is shown exactly when no entries remain.
		if (noGamesFoundsText.activeSelf && joinGameSelections.Count > 0)
		{
			noGamesFoundsText.SetActive(false);
		}
		else if (!noGamesFoundsText.activeSelf && joinGameSelections.Count == 0)
		{
			noGamesFoundsText.SetActive(true);
		}
	}

	private IEnumerator SetIDToSelection(CSteamID steamID, bool passwordProtected, JoinGame_Selection selection)
	{
		while (selection != null && !selection.gameObject.activeInHierarchy)
		{
			yield return null;
		}

		if (selection != null)
		{
			selection.Set(steamID, passwordProtected);
		}
	}

	public void Button_SelectGame(JoinGame_Selection gameSelection)
	{
		selectedGame = gameSelection;
	}

	public void Button_Close()
	{
		Close();
	}

	public void Button_Join()
	{
		if (selectedGame.steamID.IsValid())
		{
			if (selectedGame.passwordProtected)
			{
				joinPasswordBox.Open();
			}
			else
			{
				JoinSelectedGame();
			}
		}
	}

	public void Button_Refresh()
	{
		RefreshGames();
	}
}
