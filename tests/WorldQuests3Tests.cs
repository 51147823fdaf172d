/*
 * Drives trading, vending, quest items, quest interactables, challenges and treasure digging on a
 * hosted local player, calling the components' network handlers directly. Player resets the
 * engine, sets up a difficulty and a network in which the local player is also a known remote user
 * and the local id. Helpers build each device inactive, fill its private fields through Set and
 * then activate it. Dispose clears the difficulty setup afterwards.
 */
using System.Reflection;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Engine;

// Trading post, vending machine, challenges, quest items and treasure digging.
public class WorldQuests3Tests : System.IDisposable
{
	/// <summary>
	/// Undoes the static difficulty state Player sets, so it does not carry into other test
	/// classes.
	/// </summary>
	public void Dispose()
	{
		Set(typeof(GameModeValueManager), "isSetup", false);
		Set(typeof(GameModeValueManager), "currentDifficulty", null);
	}

	// The host's local player (ItemsPlayer2Tests.LocalPlayer), known to the session by its id.
	internal static Network_Player Player()
	{
		Engine.Fresh();
		SetHost(true);
		SO_GameModeValue mode = ScriptableObject.CreateInstance<SO_GameModeValue>();
		Set(typeof(GameModeValueManager), "isSetup", true);
		Set(typeof(GameModeValueManager), "gameModeValues", new[] { mode, mode });
		Set(typeof(GameModeValueManager), "currentDifficulty", mode);
		new GameObject("NetworkIDManager").AddComponent<NetworkIDManager>();
		Network_Player player = ItemsPlayer2Tests.LocalPlayer();
		// The id is given to the player, added to remoteUsers and set as the local id, so a
		// message from this id resolves to this player.
		player.steamID = new CSteamID(76561198000000001UL);
		player.Network.remoteUsers.Add(player.steamID, player);
		Set(player.Network, "localSteamID", player.steamID);
		ComponentManager<Raft_Network>.Value = player.Network;
		return player;
	}

	static Item_Base Item(string name, int index)
	{
		// Every item made here stacks to 20 and is registered under IItems/; allAvailableItems is
		// cleared so the item list is built again with it.
		Item_Base item = BuildingRaftTests.Item(name, index);
		item.MaxUses = 1;
		item.settings_Inventory.Stackable = true;
		item.settings_Inventory.StackSize = 20;
		Host.RegisterAsset("IItems/" + name, item);
		Set(typeof(ItemManager), "allAvailableItems", null);
		return item;
	}

	// The quests loaded from Resources/QuestData, as the game's tracker does at start.
	internal static void Quests(params QuestType[] types)
	{
		foreach (QuestType type in types)
		{
			QuestData data = ScriptableObject.CreateInstance<QuestData>();
			data.quest = type;
			data.progressCountRequired = 3;
			Host.RegisterAsset("QuestData/" + type, data);
		}
		// Clearing the cached questData and running Reset, AwakeCall and StartCall in that order
		// makes the tracker pick up the quests registered above, each needing 3 progress.
		Set(typeof(QuestProgressTracker), "questData", null);
		QuestProgressTracker.Reset();
		QuestProgressTracker.AwakeCall();
		QuestProgressTracker.StartCall();
	}

	// The scene's quest item manager with one kind of item (Resources/SO_QuestItems).
	static SO_QuestItem QuestItems(QuestItemType type)
	{
		SO_QuestItem token = ScriptableObject.CreateInstance<SO_QuestItem>();
		token.questItemType = type;
		Host.RegisterAsset("SO_QuestItems/" + type, token);
		ComponentManager<NotificationManager>.Value = null;
		ComponentManager<SoundManager>.Value = null;
		new GameObject("QuestItemManager").AddComponent<QuestItemManager>();
		return token;
	}

	static TradingPost Trader(out TradingPostUI ui, params int[] tierLimits)
	{
		// Static UI, canvas and starting stock are cleared and the sellable list emptied so each
		// trader begins without entries from an earlier test.
		Set(typeof(TradingPost), "tradingPostUI", null);
		Set(typeof(TradingPost), "canvasHelper", null);
		Set(typeof(TradingPost), "startingStock", new System.Collections.Generic.List<SO_TradingPost_Buyable>());
		TradingPost.SellableItems.Clear();
		GameObject uiGo = new GameObject("TradingPostUI");
		uiGo.SetActive(false);
		ui = uiGo.AddComponent<TradingPostUI>();
		TierUnlock[] tiers = new TierUnlock[tierLimits.Length];
		for (int i = 0; i < tiers.Length; i++)
		{
			// Each tier gets a reputation limit from tierLimits; with (0, 5) Tier2 stays locked
			// until reputation reaches 5.
			tiers[i] = new TierUnlock { limit = tierLimits[i], text = new GameObject("Tier").AddComponent<Text>(), lockImage = new GameObject("Lock").AddComponent<Image>() };
		}
		Set(ui, "tierUnlocks", tiers);
		uiGo.SetActive(true);
		GameObject go = new GameObject("Trader");
		go.SetActive(false);
		TradingPost trader = go.AddComponent<TradingPost>();
		Set(trader, "animator", go.AddComponent<Animator>());
		foreach (string sound in new[] { "soundBuyItem", "soundSellItem", "soundUnlockTier", "soundStartTrading", "soundStopTrading" })
		{
			Set(trader, sound, "event:/Trader/" + sound);
		}
		go.SetActive(true);
		Host.RunFrames(1);
		// The UI is opened on the trader after one frame of startup; tests then buy and sell
		// through index 0 of its lists.
		ui.Open(trader);
		return trader;
	}

	[Fact]
	public void TraderSellsAnItemOfAnUnlockedTierForItsCostUntilOutOfStock()
	{
		Network_Player player = Player();
		Item_Base coin = Item("Coin", 1);
		Item_Base hook = Item("Hook", 2);
		SO_TradingPost_Buyable offer = ScriptableObject.CreateInstance<SO_TradingPost_Buyable>();
		offer.tier = TradingPost.Tier.Tier2;
		offer.reward = new Cost(hook, 1);
		offer.cost = new[] { new Cost(coin, 3) };
		Host.RegisterAsset("SO_TradingPost/Hook", offer);
		TradingPost trader = Trader(out TradingPostUI ui, 0, 5);
		trader.ResetItemsForSale();
		player.Inventory.AddItem("Coin", 9);

		// The first buy gets nothing at reputation 0 because the offer is Tier2; at 5 one buy
		// costs 3 coins (9 to 6) and takes the only stock, so the third call buys nothing.
		ui.Buy(0);
		Assert.Equal(0, player.Inventory.GetItemCount(hook));
		ui.CurrentReputation = 5;
		ui.Buy(0);
		ui.Buy(0);
		Assert.Equal(1, player.Inventory.GetItemCount(hook));
		Assert.Equal(6, player.Inventory.GetItemCount(coin));
		Assert.Equal(0, trader.buyableItems[0].stock);
		// Resetting restocks the offer to 1.
		trader.ResetItemsForSale();
		Assert.Equal(1, trader.buyableItems[0].stock);
	}

	[Fact]
	public void SellingToTheTraderGivesReputationThatUnlocksTheNextTier()
	{
		Network_Player player = Player();
		Item_Base fish = Item("Fish", 3);
		Item_Base coin = Item("Coin", 1);
		SO_TradingPost_Sellable sellable = ScriptableObject.CreateInstance<SO_TradingPost_Sellable>();
		sellable.sellableItem = fish;
		sellable.reputationReward = 4;
		sellable.reward = new Cost(coin, 2);
		Host.RegisterAsset("SO_TradingPost/Fish", sellable);
		TradingPost trader = Trader(out TradingPostUI ui, 0, 5);
		trader.ResetItemsForSale();
		player.Inventory.AddItem("Fish", 2);
		Image tier2Lock = ((TierUnlock[])typeof(TradingPostUI).GetField("tierUnlocks", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ui))[1].lockImage;

		// Each sale gives 4 reputation and 2 coins: reputation 4 keeps Tier2's lock on, 8 after
		// the second sale takes it off, and the third sale finds no fish, leaving 4 coins.
		ui.Sell(0);
		Assert.Equal(4, ui.CurrentReputation);
		Assert.True(tier2Lock.enabled);
		ui.Sell(0);
		ui.Sell(0);
		Assert.Equal(8, ui.CurrentReputation);
		Assert.False(tier2Lock.enabled);
		Assert.Equal(0, player.Inventory.GetItemCount(fish));
		Assert.Equal(4, player.Inventory.GetItemCount(coin));
	}

	[Fact]
	public void VendingMachineTakesTokensShowsTheHatchAndTheHatchGivesTheItem()
	{
		Network_Player player = Player();
		Item_Base battery = Item("Battery", 4);
		SO_QuestItem token = QuestItems(QuestItemType.Tangaroa_Token);
		GameObject go = new GameObject("VendingMachine");
		go.SetActive(false);
		VendingMachine machine = go.AddComponent<VendingMachine>();
		GameObject elementGo = new GameObject("Element");
		elementGo.transform.SetParent(go.transform);
		VendingMachine_Element element = elementGo.AddComponent<VendingMachine_Element>();
		element.networked_button = elementGo.AddComponent<InteractableButton_Networked>();
		// The element asks for 2 tokens and gives 1 battery; 3 tokens are added below, so one
		// purchase leaves 1.
		element.interactRequirement = new QuestEventBase.InteractRequirementItem { questItem = token, amount = 2 };
		element.itemExtract = new QuestEventBase.InteractRequirementItem { inventoryItem = battery, amount = 1 };
		foreach (string label in new[] { "requirementLabel", "outputCountLabel" })
		{
			Set(element, label, new GameObject(label).AddComponent<TextMeshProUGUI>());
		}
		Set(element, "requirementImage", new GameObject("In").AddComponent<Image>());
		Set(element, "outputImage", new GameObject("Out").AddComponent<Image>());
		GameObject hatch = new GameObject("Hatch");
		hatch.transform.SetParent(go.transform);
		machine.hatchButton = hatch.AddComponent<InteractableButton_Networked>();
		// Button index 1 is the hatch; the vending element is pressed with index 0.
		machine.hatchButton.buttonIndex = 1;
		hatch.SetActive(false);
		Set(machine, "vendingElements", new[] { element });
		Set(machine, "checkPlayerDistanceTimer", new TimerEventer(1f));
		Set(machine, "canvasParent", new GameObject("Canvas"));
		go.SetActive(true);
		Host.RunFrames(1);
		QuestItemManager.AddQuestItem(QuestItemType.Tangaroa_Token, 3, false);

		// The first purchase shows the hatch; a second element press leaves the token count at 1,
		// and pressing the hatch hides it, hands over the battery and resets
		// LatestPurchaseButtonIndex to -1.
		Assert.True(machine.Deserialize(Press(machine, 0, player), player.steamID));
		Assert.True(hatch.activeSelf);
		Assert.Equal(1, QuestItemManager.GetQuestItemFromType(QuestItemType.Tangaroa_Token).itemCount);
		machine.Deserialize(Press(machine, 0, player), player.steamID);
		Assert.Equal(1, QuestItemManager.GetQuestItemFromType(QuestItemType.Tangaroa_Token).itemCount);
		machine.Deserialize(Press(machine, 1, player), player.steamID);
		Assert.False(hatch.activeSelf);
		Assert.Equal(1, player.Inventory.GetItemCount(battery));
		Assert.Equal(-1, machine.LatestPurchaseButtonIndex);
	}

	internal static Message_InteractableButtonPress Press(MonoBehaviour_ID_Network device, int button, Network_Player player)
	{
		// Builds a button press from this player for the device's object index, already marked
		// successful, to hand straight to Deserialize.
		return new Message_InteractableButtonPress(player.Network.NetworkIDManager, device.ObjectIndex, button, player) { success = true };
	}

	internal static QuestInteractable Slot(string name, int maxState)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		QuestInteractable slot = go.AddComponent<QuestInteractable>();
		// maxObjectStateIndex caps the state the interactable can reach; it is set while the
		// object is inactive.
		Set(slot, "maxObjectStateIndex", maxState);
		go.SetActive(true);
		return slot;
	}

	[Fact]
	public void QuestItemRequirementBlocksTheInteractionUntilHeldAndIsConsumed()
	{
		Network_Player player = Player();
		SO_QuestItem key = QuestItems(QuestItemType.Tangaroa_Token);
		QuestInteractable door = Slot("Door", 1);
		door.interactRequirement.Add(new QuestEventBase.InteractRequirementItem { questItem = key, amount = 2 });
		Host.RunFrames(1);

		// One token against a requirement of 2 leaves the door at state 0; with 3 held the door
		// reaches state 1 and 2 are taken, leaving 1.
		QuestItemManager.AddQuestItem(QuestItemType.Tangaroa_Token, 1, false);
		door.SendOnInteractNetwork(player);
		Assert.Equal(0, door.CurrentObjectStateIndex);
		QuestItemManager.AddQuestItem(QuestItemType.Tangaroa_Token, 2, false);
		door.SendOnInteractNetwork(player);
		Assert.Equal(1, door.CurrentObjectStateIndex);
		Assert.Equal(1, QuestItemManager.GetQuestItemFromType(QuestItemType.Tangaroa_Token).itemCount);
	}

	[Fact]
	public void GeneratorRunsAndCompletesItsQuestWhenEverySlotIsFilled()
	{
		Network_Player player = Player();
		Quests(QuestType.TangaroaGeneratorRepaired);
		QuestInteractable[] slots = { Slot("Fuse1", 1), Slot("Fuse2", 1) };
		GameObject go = new GameObject("Generator");
		go.SetActive(false);
		GeneratorChallenge generator = go.AddComponent<GeneratorChallenge>();
		Animator fan = go.AddComponent<Animator>();
		GameObject particles = new GameObject("Particles");
		Set(generator, "childSlots", slots);
		Set(generator, "fanAnimator", fan);
		Set(generator, "lightsRenderer", go.AddComponent<MeshRenderer>());
		Set(generator, "changeLightTimer", new TimerEventer(1f));
		Set(generator, "particleParent", particles);
		go.SetActive(true);
		Host.RunFrames(1);
		Assert.False(particles.activeSelf);

		// One of the two slots filled must leave the fan off and the quest open; filling the
		// second turns on fan and particles and finishes the quest.
		slots[0].SendOnInteractNetwork(player);
		Assert.False(fan.GetBool("Active") || QuestProgressTracker.HasFinishedQuest(QuestType.TangaroaGeneratorRepaired));
		slots[1].SendOnInteractNetwork(player);
		Assert.True(fan.GetBool("Active") && particles.activeSelf);
		Assert.True(QuestProgressTracker.HasFinishedQuest(QuestType.TangaroaGeneratorRepaired));
	}

	[Fact]
	public void LaserTargetFiresItsQuestObjectOnceWhenWornDown()
	{
		Player();
		QuestInteractable gate = Slot("Gate", 5);
		Host.RunFrames(1);
		LaserChallenge_Target target = new GameObject("Target").AddComponent<LaserChallenge_Target>();
		target.interactable = gate;
		// hp 3 with hits of 2: the first hit leaves the gate at 0, the second wears the target
		// down and fires it, and the third must not move it past 1.
		target.hp = 3;

		target.HitWithLaser(2);
		Assert.Equal(0, gate.CurrentObjectStateIndex);
		target.HitWithLaser(2);
		target.HitWithLaser(2);
		Assert.Equal(1, gate.CurrentObjectStateIndex);
	}

	[Fact]
	public void TreasureMovesToTheFirstDigAndFreesTheChestAtTheLastDig()
	{
		Player();
		GameObject go = new GameObject("Treasure");
		go.SetActive(false);
		TreasurePoint treasure = go.AddComponent<TreasurePoint>();
		GameObject chest = new GameObject("Chest");
		chest.transform.SetParent(go.transform);
		treasure.pickupNetworked = chest.AddComponent<PickupItem_Networked>();
		go.SetActive(true);
		treasure.Initialize(10, 11, null);
		Assert.False(chest.activeSelf);

		// The first move sets where the chest ends up; after two excavation steps it is still
		// buried and hidden, and the third frees it at that position.
		treasure.SendNetworkMoveChest(new Vector3(1f, 2f, 3f), Vector3.up);
		treasure.SendNetworkProgressExcevation();
		treasure.SendNetworkProgressExcevation();
		Assert.True(treasure.IsBuried);
		Assert.False(chest.activeSelf);
		treasure.SendNetworkProgressExcevation();
		Assert.False(treasure.IsBuried);
		Assert.True(chest.activeSelf);
		Assert.Equal(new Vector3(1f, 2f, 3f), go.transform.position);
	}

	static Keypad_ComputerChallenge Keypad(GameObject parent)
	{
		GameObject go = new GameObject("Keypad");
		go.transform.SetParent(parent.transform);
		Keypad_ComputerChallenge keypad = go.AddComponent<Keypad_ComputerChallenge>();
		Set(keypad, "codeTextMesh", go.AddComponent<TextMeshPro>());
		Set(keypad, "timerTextMesh", new GameObject("Timer").AddComponent<TextMeshPro>());
		// Each keypad's correct code is "1", so one press of button 1 solves it.
		Set(keypad, "correctString", "1");
		foreach (string part in new[] { "lamp_red", "lamp_green", "codeUnderline" })
		{
			Set(keypad, part, new GameObject(part));
		}
		return keypad;
	}

	[Fact]
	public void ComputerKeypadsMustAllBeSolvedBeforeTheTimerRunsOutToOpenTheDoor()
	{
		Network_Player player = Player();
		Set(typeof(Keypad_ComputerChallenge), "challenge", null);
		QuestInteractable door = Slot("Door", 1);
		GameObject go = new GameObject("Computers");
		go.SetActive(false);
		ComputerChallenge challenge = go.AddComponent<ComputerChallenge>();
		Keypad_ComputerChallenge[] keypads = { Keypad(go), Keypad(go) };
		Set(challenge, "computerKeypads", keypads);
		Set(challenge, "lockedDoor", door);
		go.SetActive(true);
		Host.RunFrames(1);

		keypads[0].Deserialize(Press(keypads[0], 1, player), player.steamID);
		Assert.True(keypads[0].CodeCompleted);
		// Solving a keypad starts a 15 s challenge timer; 760 frames let it run out and unsolve
		// the keypad, after which both must be solved again within the time for the door to reach
		// state 1.
		Assert.Equal(15f, challenge.ChallengeTimer);
		Host.RunFrames(760);
		Assert.False(keypads[0].CodeCompleted);
		keypads[0].Deserialize(Press(keypads[0], 1, player), player.steamID);
		Host.RunFrames(100);
		keypads[1].Deserialize(Press(keypads[1], 1, player), player.steamID);
		Assert.True(challenge.IsComplete);
		Assert.Equal(1, door.CurrentObjectStateIndex);
	}

	// A client's progress message carries its amount; the host must count all of it.
	[Fact]
	public void HostCountsTheWholeAmountOfAClientsQuestProgress()
	{
		Network_Player player = Player();
		Quests(QuestType.RadioTowerReached);
		// The message carries an amount of 2 for RadioTowerReached, so after the handler the
		// tracker must hold 2, not 1.
		Message_ProgressQuest message = new Message_ProgressQuest(Messages.QuestProgress, player.Network.NetworkIDManager, (int)QuestType.RadioTowerReached, 2);

		QuestProgressTracker.Deserialize_NetworkMessage(message);
		Assert.Equal(2, QuestProgressTracker.GetQuestProgress(QuestType.RadioTowerReached));
	}
}
