/*
 * Runs a trading post that opens its menu when it is rayed and Interact is pressed. Each post
 * keeps its own list of buyable stock, built from assets shared by all posts. Purchases and
 * reputation arrive as network messages. PurchaseItem lowers stock on each peer but changes
 * inventory only on the buyer's machine, and reputation updates feed the shared trading UI's tier
 * check. Opening and closing switch the active menu and a radio music parameter.
 */
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class TradingPost : MonoBehaviour_ID_Network, IRaycastable
{
    /// <summary>
    /// Shared by all posts, filled once by ResetItemsForSale and sorted by sortingOrder.
    /// </summary>
    public static List<SO_TradingPost_Sellable> SellableItems = new List<SO_TradingPost_Sellable>();

    private static List<SO_TradingPost_Buyable> startingStock = new List<SO_TradingPost_Buyable>();

    /// <summary>
    /// Rebuilt from startingStock by ResetItemsForSale. Each entry's stock is lowered by purchases.
    /// </summary>
    public List<SO_TradingPost_Buyable.Instance> buyableItems = new List<SO_TradingPost_Buyable.Instance>();

    [EventRef]
    [SerializeField]
    private string soundUnlockTier = string.Empty;

    [SerializeField]
    private Animator animator;

    [SerializeField]
    public StudioEventEmitter radioMusic;

    [EventRef]
    [SerializeField]
    private string soundStartTrading;

    [EventRef]
    [SerializeField]
    private string soundStopTrading;

    [EventRef]
    [SerializeField]
    private string soundBuyItem;

    [EventRef]
    [SerializeField]
    private string soundSellItem;

    /// <summary>
    /// These fields are static, so the first post's Start finds the UI and canvas and later posts
    /// reuse them.
    /// </summary>
    private static TradingPostUI tradingPostUI;

    private static CanvasHelper canvasHelper;

    private void Start()
    {
        if (tradingPostUI == null)
        {
            tradingPostUI = ComponentManager<TradingPostUI>.Value;
        }

        if (canvasHelper == null)
        {
            canvasHelper = ComponentManager<CanvasHelper>.Value;
        }
    }

    private void Update()
    {
        // Releasing Cancel or Inventory closes the menu only while the trading menu is the active
        // one.
        if (CanvasHelper.ActiveMenu == MenuType.TradingPost && (MyInput.GetButtonUp("Cancel") || MyInput.GetButtonUp("Inventory")))
        {
            CloseUI();
        }
    }

    void IRaycastable.OnIsRayed()
    {
        // The prompt and interaction are offered only when no menu is open and the player item
        // manager is not busy.
        if (CanvasHelper.ActiveMenu == MenuType.None && !PlayerItemManager.IsBusy)
        {
            canvasHelper.displayTextManager.ShowText(Helper.GetTerm("Game/Open"), MyInput.Keybinds["Interact"].MainKey, 0);
            if (MyInput.GetButtonDown("Interact"))
            {
                OpenUI();
            }
        }
    }

    void IRaycastable.OnRayEnter()
    {
    }

    void IRaycastable.OnRayExit()
    {
        if (canvasHelper != null)
        {
            canvasHelper.displayTextManager.HideDisplayTexts();
        }
    }

    public bool PurchaseItem(int uniqueItemIndex, Network_Player purchasingPlayer)
    {
        SO_TradingPost_Buyable.Instance sOTMP_Buy = null;
        // The first entry whose reward item has the given unique index is chosen. Entries with no
        // reward item are skipped.
        foreach (SO_TradingPost_Buyable.Instance item in buyableItems)
        {
            if (item != null && !((UnityEngine.Object) item.reward.item == (UnityEngine.Object) null) && item.reward.item.UniqueIndex == uniqueItemIndex)
            {
                sOTMP_Buy = item;
                break;
            }
        }
        // An unknown item or a sold-out entry fails without side effects.
        if (sOTMP_Buy == null || sOTMP_Buy.stock <= 0)
        {
            return false;
        }
        // Stock drops on every peer, but items move only in the buyer's own inventory. With a null
        // player only the stock changes, and the effects below still run.
        sOTMP_Buy.stock--;
        if ((UnityEngine.Object) purchasingPlayer != (UnityEngine.Object) null && purchasingPlayer.IsLocalPlayer)
        {
            for (int i = 0; i < sOTMP_Buy.cost.Length; i++)
            {
                Cost cost = sOTMP_Buy.cost[i];
                if (cost != null)
                {
                    purchasingPlayer.Inventory.RemoveItem(cost.item.UniqueName, cost.amount);
                }
            }
            purchasingPlayer.Inventory.AddItem(sOTMP_Buy.reward.item.UniqueName, sOTMP_Buy.reward.amount);
        }
        // Sound, animation, UI refresh and the achievement run on whichever machine processes the
        // purchase.
        this.PlayBuySound();
        if ((UnityEngine.Object) this.animator != (UnityEngine.Object) null)
        {
            this.animator.SetTrigger("Buy");
        }
        tradingPostUI.RefreshUI();
        AchievementHandler.UnlockAchievement(AchievementType.ach_firstPurchaseAtTrader);
        return true;
    }

    public void ResetItemsForSale()
    {
        // Assets load only while the cached list is empty. Both lists come from the same resource
        // folder, split by type.
        if (startingStock.Count == 0)
        {
            startingStock = Resources.LoadAll<SO_TradingPost_Buyable>("SO_TradingPost").ToList();
            startingStock = startingStock.OrderBy((SO_TradingPost_Buyable b) => b.sortingOrder).ToList();
        }
        if (SellableItems.Count == 0)
        {
            SellableItems = Resources.LoadAll<SO_TradingPost_Sellable>("SO_TradingPost").ToList();
            SellableItems = SellableItems.OrderBy((SO_TradingPost_Sellable b) => b.sortingOrder).ToList();
        }
        if (buyableItems == null)
        {
            buyableItems = new List<SO_TradingPost_Buyable.Instance>();
        }

        // Clearing discards the current stock counts, and each entry is recreated from its asset.
        buyableItems.Clear();
        for (int num = 0; num < startingStock.Count; num++)
        {
            buyableItems.Add(startingStock[num].CreateInstance());
        }
    }

    public void PlayBuySound()
    {
        // Each of these sounds is skipped when its event reference is empty and otherwise plays at
        // the animator's position.
        if (soundBuyItem != string.Empty)
        {
            RuntimeManager.PlayOneShot(soundBuyItem, animator.transform.position);
        }
    }

    public void PlaySellSound()
    {
        if (soundSellItem != string.Empty)
        {
            RuntimeManager.PlayOneShot(soundSellItem, animator.transform.position);
        }
    }

    public void PlayTierUpSound()
    {
        if (soundUnlockTier != string.Empty)
        {
            RuntimeManager.PlayOneShot(soundUnlockTier, animator.transform.position);
        }
    }

    public void CloseUI()
    {
        if (soundStopTrading != string.Empty)
        {
            RuntimeManager.PlayOneShot(soundStopTrading, animator.transform.position);
        }
        // The radio's trading parameter drops to 0 on close and rises to 1 on open.
        if (radioMusic != null)
        {
            radioMusic.SetParameter("trading", 0f);
        }
        canvasHelper.CloseMenu(MenuType.TradingPost);
    }

    private void OpenUI()
    {
        if (soundStartTrading != string.Empty)
        {
            RuntimeManager.PlayOneShot(soundStartTrading, animator.transform.position);
        }
        if (radioMusic != null)
        {
            radioMusic.SetParameter("trading", 1f);
        }
        canvasHelper.OpenMenu(MenuType.TradingPost);
        tradingPostUI.Open(this);
    }

    public enum Tier
    {
        Tier1,
        Tier2,
        Tier3
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.TradingPost_Purchase:
                Message_TradingPost message_TradingPost = msg as Message_TradingPost;
                Network_Player player = ComponentManager<Raft_Network>.Value.GetPlayerFromID(message_TradingPost.SteamID);
                // The sender's SteamID picks the buyer, and the purchase result is returned.
                return PurchaseItem(message_TradingPost.value, player);
            case Messages.TradingPost_Reputation:
                Message_TradingPost message_TradingPost2 = msg as Message_TradingPost;
                if (tradingPostUI != null)
                {
                    // The host treats the value as a delta. A current 40 plus 15 gives 55, the
                    // tier check runs on 55 before it is stored, and the message is rewritten to
                    // carry 55. Other peers treat the value as the new total.
                    if (Raft_Network.IsHost)
                    {
                        int newRep = message_TradingPost2.value + tradingPostUI.CurrentReputation;
                        tradingPostUI.CheckAndRunTierUp(newRep);
                        tradingPostUI.CurrentReputation = newRep;
                        message_TradingPost2.value = tradingPostUI.CurrentReputation;
                    }
                    else
                    {
                        tradingPostUI.CheckAndRunTierUp(message_TradingPost2.value);
                        tradingPostUI.CurrentReputation = message_TradingPost2.value;
                    }
                }
                // Reputation messages return true even when there is no UI to update.
                return true;
        }
        return base.Deserialize(msg, remoteID);
    }
}
