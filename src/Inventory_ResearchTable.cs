/*
 * Drives a research panel for whichever table SetTable made active. Start builds one row per
 * researchable recipe and one tile per distinct ingredient, and each frame shows either the
 * research button or the researched text for the item in that table's slot. Researching an item
 * records it, marks its tile and advances every row, while blueprints reveal rows that start
 * hidden. Networked actions always route through the host: the host applies the change and
 * broadcasts it, while a client only sends a request to the host. Every change re-sorts the rows
 * by progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class Inventory_ResearchTable : Inventory, SceneEventInterface
{
	/// <summary>
	/// Static, so all instances share it; it is only reset to false here, when a real-world session
	/// starts.
	/// </summary>
	public static bool hasBeenSaved;

	protected override void Awake()
	{
		base.Awake();
		// The handler loops over menuItems, which only exist after Start has run CreateMenuItems.
		Raft_Network.OnWorldReceivedLate += this.OnWorldRecievedLate;
	}

	protected override void Start()
	{
		base.Start();
		this.notificationManager = ComponentManager<NotificationManager>.Value;
		this.network = ComponentManager<Raft_Network>.Value;
		// The first CraftingMenu found in the scene supplies every recipe list used to build rows
		// and tiles.
		this.CreateMenuItems(UnityEngine.Object.FindObjectOfType<CraftingMenu>());
	}

	private void OnWorldRecievedLate()
	{
		if (GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.learnAllRecipiesAtStart)
		{
			this.LearnAllRecipesInstantly();
		}
	}

	protected override void Update()
	{
		base.Update();
		// Nothing is shown until SetTable has assigned a table.
		if (this.activeTable == null)
		{
			return;
		}
		if (this.activeTable.slot == null)
		{
			return;
		}
		if (this.activeTable.slot.IsEmpty)
		{
			this.researchButton.gameObject.SetActive(false);
			this.researchedText.gameObject.SetActive(false);
			return;
		}
		Item_Base baseItem = this.activeTable.slot.itemInstance.baseItem;
		// An empty slot hides both widgets, and an already researched item shows only the text.
		// Any other item shows the button, enabled only when CanResearchItem passes.
		if (this.HasBeenResearched(baseItem))
		{
			this.researchedText.gameObject.SetActive(true);
			this.researchButton.gameObject.SetActive(false);
			return;
		}
		this.researchButton.gameObject.SetActive(true);
		this.researchButton.interactable = this.CanResearchItem(baseItem);
		this.researchedText.gameObject.SetActive(false);
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.SessionStarted_RealWorld)
		{
			Inventory_ResearchTable.hasBeenSaved = false;
		}
	}

	public void LearnAllRecipesInstantly()
	{
		for (int i = 0; i < this.menuItems.Count; i++)
		{
			this.menuItems[i].LearnInstantly();
		}
	}

	public bool LearnItem(Item_Base item, CSteamID researcherID)
	{
		// Only the first unlearned row whose item shares the UniqueIndex is learned. A repeat call
		// finds no such row, so it returns false with no sound or notification, although the rows
		// are still re-sorted.
		bool flag = false;
		for (int i = 0; i < this.menuItems.Count; i++)
		{
			if (!this.menuItems[i].Learned && this.menuItems[i].GetItem().UniqueIndex == item.UniqueIndex)
			{
				RuntimeManager.PlayOneShot(this.eventRef_Learn, default(Vector3));
				(this.notificationManager.ShowNotification("Research") as Notification_Research).researchInfoQue.Enqueue(new Notification_Research_Info(item.settings_Inventory.DisplayName, researcherID, item.settings_Inventory.Sprite));
				this.menuItems[i].Learn();
				// The mystery package achievement is checked only when the loot asset is assigned.
				if (this.mysteryPackageLoot != null)
				{
					AchievementHandler.CheckMysterPackageAchievement(this.mysteryPackageLoot.possibleYield);
				}
				flag = true;
				break;
			}
		}
		this.SortMenuItems();
		return flag;
	}

	public void LearnItemNetworked(Item_Base item, CSteamID researcherID)
	{
		Message_ResearchTable_ResearchOrLearn message_ResearchTable_ResearchOrLearn = new Message_ResearchTable_ResearchOrLearn(Messages.ResearchTable_Learn, this.network.GetPlayerFromID(researcherID), researcherID, item.UniqueIndex);
		// The host broadcasts only when LearnItem actually learned something, so repeat requests
		// are not passed on. A client makes no local change here.
		if (Raft_Network.IsHost)
		{
			if (this.LearnItem(item, researcherID))
			{
				this.network.RPC(message_ResearchTable_ResearchOrLearn, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
		}
		else
		{
			this.network.SendP2P(this.network.HostID, message_ResearchTable_ResearchOrLearn, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void ResearchButton()
	{
		// Start may not have run yet, so the network is fetched on demand.
		if (this.network == null)
		{
			this.network = ComponentManager<Raft_Network>.Value;
		}
		Item_Base baseItem = this.activeTable.slot.itemInstance.baseItem;
		Message_ResearchTable_ResearchOrLearn message_ResearchTable_ResearchOrLearn = new Message_ResearchTable_ResearchOrLearn(Messages.ResearchTable_Research, this.activeTable, this.network.GetLocalPlayer().steamID, baseItem.UniqueIndex);
		// The host broadcasts, researches and then takes one item from the active slot. A client
		// only sends the request and leaves the slot alone.
		if (Raft_Network.IsHost)
		{
			this.network.RPC(message_ResearchTable_ResearchOrLearn, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			this.Research(baseItem, false);
			this.activeTable.slot.RemoveItem(1);
			return;
		}
		this.network.SendP2P(this.network.HostID, message_ResearchTable_ResearchOrLearn, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	public bool Research(Item_Base item, bool autoLearnRecipe = false)
	{
		// Returns false with no side effects when the item was already researched or no row uses
		// it.
		if (this.CanResearchItem(item))
		{
			RuntimeManager.PlayOneShot(this.eventRef_Research, default(Vector3));
			this.researchedItems.Add(item);
			// A blueprint reveals the first row matching each listed index. It neither advances
			// rows nor checks the achievement.
			if (item.settings_recipe.IsBlueprint)
			{
				List<int> blueprintItemIndexes = item.settings_recipe.GetBlueprintItemIndexes();
				if (blueprintItemIndexes != null)
				{
					foreach (int num in blueprintItemIndexes)
					{
						for (int i = 0; i < this.menuItems.Count; i++)
						{
							ResearchMenuItem researchMenuItem = this.menuItems[i];
							if (researchMenuItem.GetItem().UniqueIndex == num)
							{
								researchMenuItem.gameObject.SetActive(true);
								break;
							}
						}
					}
				}
			}
			else
			{
				// A tile exists only for items that appear in some recipe cost. Every row then
				// gets Research(item), so each recipe using the item can advance.
				if (this.availableResearchItems.ContainsKey(item))
				{
					this.availableResearchItems[item].SetResearchedState(true);
				}
				for (int j = 0; j < this.menuItems.Count; j++)
				{
					this.menuItems[j].Research(item);
				}
				this.TestResearcherAchievement(autoLearnRecipe);
			}
			this.SortMenuItems();
			return true;
		}
		return false;
	}

	public void TestResearcherAchievement(bool autoLearnRecipe)
	{
		// num counts eligible rows: those not hidden in the table and not blueprint-learned with
		// an empty cost. num2 counts the eligible rows that are done. An inactive eligible row
		// counts toward num but never toward num2, so three eligible rows with one still hidden
		// give num=3 and num2 at most 2, and nothing unlocks.
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < this.menuItems.Count; i++)
		{
			bool learnedViaBlueprint = this.menuItems[i].GetItem().settings_recipe.LearnedViaBlueprint;
			bool flag = learnedViaBlueprint && this.menuItems[i].GetItem().settings_recipe.NewCost.Length == 0;
			if (!this.menuItems[i].GetItem().settings_recipe.HiddenInResearchTable && !flag)
			{
				num++;
				if (this.menuItems[i].gameObject.activeSelf)
				{
					float sortBingoPercent = this.menuItems[i].SortBingoPercent;
					// A row counts as fully progressed only when SortBingoPercent is exactly 1.
					if (sortBingoPercent == 1f)
					{
						if (autoLearnRecipe)
						{
							this.menuItems[i].LearnInstantly();
						}
					}
					// A blueprint-learned row counts as done only once it is Learned. Any other
					// row counts once it is full or Learned.
					if (learnedViaBlueprint)
					{
						if (this.menuItems[i].Learned)
						{
							num2++;
						}
					}
					else if (sortBingoPercent == 1f || this.menuItems[i].Learned)
					{
						num2++;
					}
				}
			}
		}
		// num > 0 stops an empty menu from unlocking through 0 == 0.
		if (num > 0 && num2 == num && GameModeValueManager.GetCurrentGameModeValue().achievementVariables.trackAchievments)
		{
			AchievementHandler.UnlockAchievement(AchievementType.ach_researcher);
		}
	}

	public bool ResearchBlueprint(Item_Base blueprintItem)
	{
		if (blueprintItem == null)
		{
			return false;
		}
		// flag becomes true only if at least one matched row was still hidden. If every target row
		// is already visible, nothing is recorded, played or sent, and the result is false.
		bool flag = false;
		List<int> blueprintItemIndexes = blueprintItem.settings_recipe.GetBlueprintItemIndexes();
		if (blueprintItemIndexes != null)
		{
			foreach (int num in blueprintItemIndexes)
			{
				for (int i = 0; i < this.menuItems.Count; i++)
				{
					ResearchMenuItem researchMenuItem = this.menuItems[i];
					if (researchMenuItem.GetItem().UniqueIndex == num)
					{
						if (researchMenuItem.gameObject.activeSelf)
						{
							break;
						}
						flag = true;
						researchMenuItem.gameObject.SetActiveSafe(true);
						break;
					}
				}
			}
		}
		if (flag)
		{
			this.researchedItems.Add(blueprintItem);
			RuntimeManager.PlayOneShot(this.eventRef_Research, default(Vector3));
			List<int> blueprintItemIndexes2 = blueprintItem.settings_recipe.GetBlueprintItemIndexes();
			if (blueprintItemIndexes2 != null)
			{
				for (int i = 0; i < blueprintItemIndexes2.Count; i++)
				{
					Item_Base itemByIndex = ItemManager.GetItemByIndex(blueprintItemIndexes2[i]);
					// Indexes with no matching item get no notification.
					if (!(itemByIndex == null))
					{
						(ComponentManager<NotificationManager>.Value.ShowNotification("ResearchBlueprint") as Notification_ResearchBlueprint).infoQue.Enqueue(new Notification_ResearchBlueprint_Info(itemByIndex));
					}
				}
			}
			this.SortMenuItems();
			Network_Player localPlayer = this.network.GetLocalPlayer();
			Message_ResearchTable_ResearchOrLearn message_ResearchTable_ResearchOrLearn = new Message_ResearchTable_ResearchOrLearn(Messages.ResearchBlueprint, localPlayer, localPlayer.steamID, blueprintItem.UniqueIndex);
			// Whichever side calls sends the message: the host broadcasts it, and a client
			// forwards it to the host.
			if (Raft_Network.IsHost)
			{
				this.network.RPC(message_ResearchTable_ResearchOrLearn, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				this.network.SendP2P(this.network.HostID, message_ResearchTable_ResearchOrLearn, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		return flag;
	}

	public void CreateMenuItems(CraftingMenu craftingMenu)
	{
		List<Item_Base> allRecipes = craftingMenu.AllRecipes;
		List<Item_Base> recipesLearnedBeginning = craftingMenu.RecipesLearnedBeginning;
		List<Item_Base> list = new List<Item_Base>();
		int num = 0;
		for (int i = 0; i < allRecipes.Count; i++)
		{
			Item_Base item = allRecipes[i];
			// Recipes known from the start, blueprints, and the Hidden and CreativeMode categories
			// get no row.
			if (!recipesLearnedBeginning.Contains(item) && !item.settings_recipe.IsBlueprint && item.settings_recipe.CraftingCategory != CraftingCategory.Hidden && item.settings_recipe.CraftingCategory != CraftingCategory.CreativeMode)
			{
				num++;
				ResearchMenuItem researchMenuItem = UnityEngine.Object.Instantiate<ResearchMenuItem>(this.menuItemPrefab, this.content);
				RectTransform component = researchMenuItem.transform.GetComponent<RectTransform>();
				component.sizeDelta = new Vector2(component.sizeDelta.x, this.menuItemHeight);
				researchMenuItem.transform.position = Vector3.zero;
				researchMenuItem.Initialize(craftingMenu, this);
				researchMenuItem.SetItem(item);
				// num counts only the rows that were created, so the first row gets alpha 50, the
				// second 125, and so on.
				researchMenuItem.SetBackgroundAlpha((float)((num % 2 == 0) ? 125 : 50));
				researchMenuItem.OnLearnedRecipeEvent += this.SortMenuItems;
				this.menuItems.Add(researchMenuItem);
				// Rows for blueprint-learned or hidden recipes are still created, but start
				// inactive so that blueprints can reveal them later.
				if (item.settings_recipe.LearnedViaBlueprint || item.settings_recipe.HiddenInResearchTable)
				{
					researchMenuItem.gameObject.SetActiveSafe(false);
				}
				CostMultiple[] newCost = item.settings_recipe.NewCost;
				for (int j = 0; j < newCost.Length; j++)
				{
					foreach (Item_Base item2 in newCost[j].items)
					{
						// The list dedupes ingredients, so each item gets exactly one tile and the
						// dictionary never sees a duplicate key.
						if (!list.Contains(item2))
						{
							list.Add(item2);
							AvaialableResearchItem avaialableResearchItem = UnityEngine.Object.Instantiate<AvaialableResearchItem>(this.availableItemPrefab, this.researchItemContent);
							avaialableResearchItem.SetItem(item2);
							avaialableResearchItem.transform.position = Vector3.zero;
							this.availableResearchItems.Add(item2, avaialableResearchItem);
						}
					}
				}
			}
		}
	}

	public void SetTable(ResearchTable table)
	{
		this.activeTable = table;
	}

	public List<Item_Base> GetResearchedItems()
	{
		return this.researchedItems;
	}

	public List<ResearchMenuItem> GetMenuItems()
	{
		return this.menuItems;
	}

	/// <summary>
	/// Uses the same matching as ResearchBlueprint but has no side effects. It returns true at the
	/// first listed index whose row is hidden, skips indexes whose row is visible, and returns
	/// false if none match.
	/// </summary>
	public bool CanResearchBlueprint(Item_Base blueprintItem)
	{
		if (blueprintItem == null)
		{
			return false;
		}
		List<int> blueprintItemIndexes = blueprintItem.settings_recipe.GetBlueprintItemIndexes();
		if (blueprintItemIndexes != null)
		{
			using (List<int>.Enumerator enumerator = blueprintItemIndexes.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					int num = enumerator.Current;
					int i = 0;
					while (i < this.menuItems.Count)
					{
						ResearchMenuItem researchMenuItem = this.menuItems[i];
						if (researchMenuItem.GetItem().UniqueIndex == num)
						{
							if (researchMenuItem.gameObject.activeSelf)
							{
								break;
							}
							return true;
						}
						else
						{
							i++;
						}
					}
				}
			}
		}
		return false;
	}

	public bool CanResearchItem(Item_Base item)
	{
		if (this.HasBeenResearched(item))
		{
			return false;
		}
		// A blueprint passes whenever it is not yet researched. Any other item passes only if some
		// row's ContainsItem accepts it.
		if (item.settings_recipe.IsBlueprint)
		{
			return true;
		}
		for (int i = 0; i < this.menuItems.Count; i++)
		{
			if (this.menuItems[i].ContainsItem(item))
			{
				return true;
			}
		}
		return false;
	}

	public bool HasBeenResearched(Item_Base item)
	{
		return this.researchedItems.Contains(item);
	}

	public void SortMenuItems()
	{
		// OrderBy is a stable ascending sort, and Reverse then gives descending progress. Progress
		// values [0.2, 1, 0.5] sort to [0.2, 0.5, 1] and reverse to [1, 0.5, 0.2]. Rows with equal
		// progress end up in the reverse of their previous order.
		this.menuItems = (from i in this.menuItems
		orderby i.SortBingoPercent
		select i).ToList<ResearchMenuItem>();
		this.menuItems.Reverse();
		for (int i = 0; i < this.menuItems.Count; i++)
		{
			// The sibling index follows the list so the layout matches, and alpha is reassigned by
			// the new position, with the first row at 125.
			this.menuItems[i].transform.SetSiblingIndex(i);
			this.menuItems[i].SetBackgroundAlpha((float)((i % 2 == 0) ? 125 : 50));
		}
	}

	[SerializeField]
	private ResearchMenuItem menuItemPrefab;

	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private RectTransform researchItemContent;

	[SerializeField]
	private Button researchButton;

	[SerializeField]
	private Text researchedText;

	[SerializeField]
	private AvaialableResearchItem availableItemPrefab;

	[SerializeField]
	private SO_MysteryPackageLoot mysteryPackageLoot;

	[SerializeField]
	[EventRef]
	private string eventRef_Research;

	[EventRef]
	[SerializeField]
	private string eventRef_Learn;

	/// <summary>
	/// Update and ResearchButton read this table's slot.
	/// </summary>
	public ResearchTable activeTable;

	[HideInInspector]
	public Raft_Network network;

	private NotificationManager notificationManager;

	/// <summary>
	/// Applied to each row's RectTransform height when the row is created.
	/// </summary>
	[SerializeField]
	private float menuItemHeight = 60f;

	/// <summary>
	/// Replaced with a new list on every sort, so a reference from GetMenuItems can go stale.
	/// </summary>
	private List<ResearchMenuItem> menuItems = new List<ResearchMenuItem>();

	/// <summary>
	/// GetResearchedItems returns this same list, not a copy.
	/// </summary>
	private List<Item_Base> researchedItems = new List<Item_Base>();

	/// <summary>
	/// Keyed by ingredient item and filled once in CreateMenuItems.
	/// </summary>
	private Dictionary<Item_Base, AvaialableResearchItem> availableResearchItems = new Dictionary<Item_Base, AvaialableResearchItem>();
}
