/*
 * One recipe entry in the research table menu. SetItem creates one BingoMenuItem tile for each
 * NewCost entry, keyed by that entry's first item. Research marks the matching tiles, and once all
 * are marked, Bingo reveals the learn button. LearnButton sends a learn message: the host
 * broadcasts and applies it, while a client only sends it to the host. Learn sets both the entry's
 * and the recipe's learned flags and fades the entry out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResearchMenuItem : MonoBehaviour
{
	public delegate void OnLearnedRecipe();

	[SerializeField]
	private Image itemImage;

	[SerializeField]
	private Image backgroundImage;

	[SerializeField]
	private BingoMenuItem bingoItemPrefab;

	[SerializeField]
	private RectTransform bingoParent;

	[SerializeField]
	private Button learnButton;

	[SerializeField]
	private Text learnedText;

	[SerializeField]
	private CanvasGroup canvasgroup;

	[HideInInspector]
	public Network_Player localPlayer;

	private CraftingMenu craftingMenu;

	private Item_Base item;

	private bool learned;

	private Inventory_ResearchTable inventoryRef;

	private List<BingoMenuItem> bingoMenuItems = new List<BingoMenuItem>();

	public bool Learned => learned;

	/// <summary>
	/// Null tiles count as marked. Example: with 4 tiles, 2 marked and 1 destroyed, the result is
	/// 3/4 = 0.75. With no tiles this is 0f/0f, which gives NaN.
	/// </summary>
	public float SortBingoPercent
	{
		get
		{
			if (learned)
			{
				return -1f;
			}
			float num = 0f;
			for (int i = 0; i < bingoMenuItems.Count; i++)
			{
				if (bingoMenuItems[i] == null)
				{
					num += 1f;
				}
				else if (bingoMenuItems[i].BingoState)
				{
					num += 1f;
				}
			}
			return num / (float)bingoMenuItems.Count;
		}
	}

	public event OnLearnedRecipe OnLearnedRecipeEvent;

	private void Start()
	{
		localPlayer = ComponentManager<Network_Player>.Value;
	}

	public void Initialize(CraftingMenu craftingMenu, Inventory_ResearchTable inventoryRef)
	{
		this.inventoryRef = inventoryRef;
		this.craftingMenu = craftingMenu;
		learnedText.gameObject.SetActive(value: false);
		learnButton.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Marks every tile before calling Learn. The last Research call can trigger Bingo and show the
	/// learn button, but Learn then hides it again.
	/// </summary>
	public void LearnInstantly()
	{
		for (int i = 0; i < bingoMenuItems.Count; i++)
		{
			Research(bingoMenuItems[i].BingoItem);
		}
		Learn();
		itemImage.sprite = item.settings_Inventory.Sprite;
	}

	public void LearnButton()
	{
		if (item.settings_recipe.Learned)
		{
			return;
		}
		if (localPlayer == null)
		{
			localPlayer = ComponentManager<Network_Player>.Value;
		}
		Message_ResearchTable_ResearchOrLearn message = new Message_ResearchTable_ResearchOrLearn(Messages.ResearchTable_Learn, localPlayer, localPlayer.steamID, item.UniqueIndex);
		// The host relays the message to the other peers, applies the learn through the table
		// inventory and raises OnLearnedRecipeEvent. A client only sends the request to the host,
		// so it changes no local state and raises no event here.
		if (Raft_Network.IsHost)
		{
			inventoryRef.network.RPC(message, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			inventoryRef.LearnItem(item, localPlayer.steamID);
			if (this.OnLearnedRecipeEvent != null)
			{
				this.OnLearnedRecipeEvent();
			}
		}
		else
		{
			inventoryRef.network.SendP2P(inventoryRef.network.HostID, message, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		inventoryRef.TestResearcherAchievement(false);
	}

	public void Learn()
	{
		learned = true;
		canvasgroup.alpha = 0.5f;
		item.settings_recipe.Learned = true;
		learnButton.gameObject.SetActive(value: false);
		learnedText.gameObject.SetActive(value: true);
		if (CanvasHelper.ActiveMenu == MenuType.Inventory)
		{
			craftingMenu.ReselectCategory();
		}
	}

	public void Research(Item_Base item)
	{
		// Once every tile is marked, further calls return early, so Bingo does not run again.
		if (SortBingoPercent == 1f)
		{
			return;
		}
		int num = 0;
		// Every tile whose ingredient equals the item is marked, so duplicates tick together. The
		// count also includes tiles marked earlier.
		foreach (BingoMenuItem bingoMenuItem in bingoMenuItems)
		{
			if (bingoMenuItem.BingoItem == item)
			{
				bingoMenuItem.SetBingoState(state: true);
			}
			if (bingoMenuItem.BingoState)
			{
				num++;
			}
		}
		if (num == bingoMenuItems.Count)
		{
			Bingo();
		}
	}

	public void SetBackgroundAlpha(float alpha)
	{
		Color color = backgroundImage.color;
		// The argument uses a 0–255 scale, so 128 becomes about 0.5.
		color.a = alpha / 255f;
		backgroundImage.color = color;
	}

	public void SetItem(Item_Base item)
	{
		this.item = item;
		itemImage.sprite = item.settings_Inventory.Sprite;
		itemImage.color = new Color(1f, 1f, 1f, 0.5f);
		CostMultiple[] newCost = item.settings_recipe.NewCost;
		for (int i = 0; i < newCost.Length; i++)
		{
			// Only items[0] of each cost entry becomes a tile's sprite and match key. Tiles are
			// appended, so a second SetItem call adds to the existing ones.
			BingoMenuItem item2 = Object.Instantiate(bingoItemPrefab, bingoParent);
			item2.transform.position = Vector3.zero;
			item2.SetSprite(newCost[i].items[0].settings_Inventory.Sprite);
			item2.BingoItem = newCost[i].items[0];
			item2.researchMenuItem = this;
			bingoMenuItems.Add(item2);
		}
	}

	public Item_Base GetItem()
	{
		return item;
	}

	public void Bingo()
	{
		if (!learned)
		{
			learnButton.interactable = true;
			itemImage.sprite = item.settings_Inventory.Sprite;
			learnButton.gameObject.SetActive(value: true);
			itemImage.color = Color.white;
		}
	}

	public bool ContainsItem(Item_Base item)
	{
		for (int i = 0; i < bingoMenuItems.Count; i++)
		{
			if (bingoMenuItems[i].BingoItem == item)
			{
				return true;
			}
		}
		return false;
	}

	public void PointerEnter()
	{
		if (localPlayer == null)
		{
			localPlayer = ComponentManager<Network_Player>.Value;
		}
		localPlayer.Inventory.SetItemDescription(item);
	}

	public void PointerExit()
	{
		if (localPlayer == null)
		{
			localPlayer = ComponentManager<Network_Player>.Value;
		}
		localPlayer.Inventory.SetItemDescription(null);
	}
}
