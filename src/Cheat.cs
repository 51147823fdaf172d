using Steamworks;
using UnityEngine;

/*
 * Developer cheats: the switches the game reads (god mode, reflections, receiver signal, ...), the
 * game speed, and the cheat codes sent through chat ("/...") or as terminal commands ("#...").
 * Only a developer may cheat, and who is a developer comes from the game's remote configuration
 * (RemoteConfigManager); nobody else can turn a switch on or run a code.
 */
public static class Cheat
{
	public static bool UseCheats;
	public static bool UseGodMode;
	public static bool ForceReflectionsOff;
	public static bool ForceRecieverToggle;
	public static bool UseOldWater;
	// A firework's life time while above zero, instead of its own random one.
	public static float FireworkLifeTime = -1f;
	public static Raft raft;

	public static float TargetTimeScale { get; private set; } = 1f;

	/// <summary>
	/// Called when the world has been received: finds the raft and lets the local player cheat only if allowed.
	/// </summary>
	public static void Initialize()
	{
		raft = ComponentManager<Raft>.Value;
		UseCheats = AllowCheatsForLocalPlayer();
		if (!UseCheats)
		{
			UseGodMode = false;
			ForceReflectionsOff = false;
			ForceRecieverToggle = false;
			UseOldWater = false;
			FireworkLifeTime = -1f;
			SetTargetTimeScale(1f);
		}
	}

	public static bool IsUserDev(CSteamID steamID)
	{
		return steamID.IsValid() && RemoteConfigManager.CheckIfUserIsDev(steamID);
	}

	public static bool AllowCheatsForUser(CSteamID steamID)
	{
		return IsUserDev(steamID);
	}

	public static bool AllowCheatsForLocalPlayer()
	{
		return AllowCheatsForUser(SteamUser.GetSteamID());
	}

	public static void SetTargetTimeScale(float timeScale)
	{
		TargetTimeScale = Mathf.Max(0f, timeScale);
	}

	public static void HandleTerminalCommand(string message, string delimiter, CSteamID steamID)
	{
		HandleCheatCode(message, delimiter, steamID);
	}

	/// <summary>
	/// Runs a cheat code such as "/set anchor true" from a user allowed to cheat. It runs on every peer
	/// that gets the chat message: changes to the world are made by the host, items go to the sender.
	/// </summary>
	public static void HandleCheatCode(string message, string delimiter, CSteamID steamID)
	{
		if (!AllowCheatsForUser(steamID) || string.IsNullOrEmpty(message))
		{
			return;
		}
		if (!string.IsNullOrEmpty(delimiter) && message.StartsWith(delimiter))
		{
			message = message.Substring(delimiter.Length);
		}
		string[] words = message.Trim().ToLowerInvariant().Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return;
		}
		Raft_Network network = ComponentManager<Raft_Network>.Value;
		Network_Player sender = network != null ? network.GetPlayerFromID(steamID) : null;
		switch (words[0])
		{
			case "nuke":
				// Clears every floating object the spawners have out.
				ObjectSpawnerManager spawnerManager = ComponentManager<ObjectSpawnerManager>.Value;
				if (Raft_Network.IsHost && spawnerManager != null)
				{
					spawnerManager.ClearAllSpawners(true);
				}
				break;
			case "kit":
				if (words.Length > 1 && words[1] == "paintbrush" && sender != null && sender.IsLocalPlayer)
				{
					sender.Inventory.AddItem("PaintBrush", 1);
					foreach (string color in new[] { "Color_White", "Color_Black", "Color_Red", "Color_Yellow", "Color_Blue" })
					{
						sender.Inventory.AddItem(color, 100);
					}
				}
				break;
			case "set":
				if (words.Length > 2 && words[1] == "anchor" && bool.TryParse(words[2], out bool anchored))
				{
					SetAnchored(anchored);
				}
				break;
			case "build":
				if (words.Length > 2 && words[1] == "foundation" && int.TryParse(words[2], out int size) && sender != null)
				{
					BuildFoundations(sender, size);
				}
				break;
			default:
				if (sender != null && sender.IsLocalPlayer)
				{
					ChatManager.LocalDebugChatMessage("Unknown cheat code: " + message);
				}
				break;
		}
	}

	private static void SetAnchored(bool anchored)
	{
		if (raft == null)
		{
			raft = ComponentManager<Raft>.Value;
		}
		if (!Raft_Network.IsHost || raft == null || raft.IsAnchored == anchored)
		{
			return;
		}
		if (anchored)
		{
			raft.AddAnchor(false);
		}
		else
		{
			raft.RemoveAnchor(raft.AnchorCount);
		}
	}

	/// <summary>
	/// Fills a size x size square of foundations around the raft's middle, leaving taken spots alone.
	/// </summary>
	private static void BuildFoundations(Network_Player sender, int size)
	{
		Item_Base foundation = ItemManager.GetItemByName("Block_Foundation");
		if (!Raft_Network.IsHost || foundation == null || size <= 0)
		{
			return;
		}
		float start = -(size - 1) * BlockCreator.BlockSize * 0.5f - BlockCreator.HalfBlockSize * (size % 2);
		for (int x = 0; x < size; x++)
		{
			for (int z = 0; z < size; z++)
			{
				Vector3 localPosition = new Vector3(start + x * BlockCreator.BlockSize, 0f, start + z * BlockCreator.BlockSize);
				if (!BlockCreator.GetPlacedBlocks().Exists(block => block != null && block.transform.localPosition == localPosition))
				{
					sender.BlockCreator.CreateBlockCheat(foundation, localPosition, Vector3.zero, DPS.Default, -1);
				}
			}
		}
	}
}
