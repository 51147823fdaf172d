/*
 * Lets the local player remove a placeable block by aiming at it and holding Remove until a timer
 * fills; the block's items are then checked and the block is removed over the network. Update has
 * two phases that share currentBlock, removeTimer and showingText. While currentBlock is null, it
 * raycasts for an eligible block, shows the prompt, and a Remove press locks that block. Once a
 * block is locked, it checks each frame that the cursor still hits it, advances the timer while
 * the button is held, and calls PickupBlock when the timer is full. ResetRemove clears all of this
 * state.
 */
using UnityEngine;

public class RemovePlaceables : MonoBehaviour
{
    [SerializeField]
    private float removeTime = 3f;

    /// <summary>
    /// Seconds of hold time gathered on currentBlock; ResetRemove sets it back to zero.
    /// </summary>
    private float removeTimer;

    private Network_Player playerNetwork;

    private CanvasHelper canvas;

    /// <summary>
    /// Block locked by a Remove press; null means Update is still searching for a target.
    /// </summary>
    private Block currentBlock;

    /// <summary>
    /// Records that the prompt is up, so an invalid aim calls ResetRemove once rather than every
    /// frame.
    /// </summary>
    private bool showingText;

    private void Awake()
    {
        // Looked up on this object or its parents; Update reads IsLocalPlayer from it every frame,
        // so it must be found.
        playerNetwork = GetComponentInParent<Network_Player>();
    }

    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;
    }

    private void Update()
    {
        // Removal pauses while any menu is open, on non-local copies of the player, or while the
        // chat field is selected; a shown prompt and any progress are cleared.
        if (CanvasHelper.ActiveMenu != 0 || !playerNetwork.IsLocalPlayer || ChatTextFieldController.IsChatWindowSelected)
        {
            if (showingText)
            {
                ResetRemove();
            }
            return;
        }
        if (currentBlock == null)
        {
            // Casts from the cursor up to 5 units against block layers only.
            if (Helper.HitAtCursor(out var hit, 5f, LayerMasks.MASK_Block))
            {
                // Colliders with this tag cancel the prompt even when their parent block would
                // otherwise qualify.
                if (hit.collider.gameObject.CompareTag("IgnoreRemovePlaceables"))
                {
                    if (showingText)
                    {
                        ResetRemove();
                    }
                    return;
                }
                Block componentInParent = hit.transform.GetComponentInParent<Block>();
                // A block qualifies only when all hold: it exists, it is flagged removable, its
                // buildable is a placeable, and the hit point is within twice the normal use
                // distance of the local player.
                if (componentInParent != null && componentInParent.canBeRemoved && componentInParent.buildableItem.settings_buildable.Placeable && Helper.LocalPlayerIsWithinDistance(hit.point, Player.UseDistance * 2f))
                {
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Remove", false), MyInput.Keybinds["Remove"].MainKey, 3, 0, false);
                    showingText = true;
                    // The press locks this block and restarts the timer; the hold is timed from
                    // the next frame, in the locked phase.
                    if (MyInput.GetButtonDown("Remove") && componentInParent != currentBlock)
                    {
                        currentBlock = componentInParent;
                        removeTimer = 0f;
                    }
                    return;
                }
                if (showingText)
                {
                    ResetRemove();
                }
                return;
            }
            if (showingText)
            {
                ResetRemove();
            }
            return;
        }
        // Locked phase: progress continues only while the cursor ray still passes through the
        // locked block.
        if (CheckForCurrentBlock())
        {
            if (MyInput.GetButton("Remove"))
            {
                // In the editor the timer runs ten times faster, so a 3 second removal takes 0.3
                // seconds.
                if (Application.isEditor)
                {
                    removeTimer += Time.deltaTime * 10f;
                }
                else
                {
                    removeTimer += Time.deltaTime;
                }
            }
            else if (MyInput.GetButtonUp("Remove"))
            {
                // Releasing the button abandons the removal; ResetRemove also nulls currentBlock,
                // so the next frame goes back to searching.
                ResetRemove();
            }
            float num = removeTime;
            // The null checks matter because ResetRemove just above may already have cleared
            // currentBlock in this frame. The two listed indices use a fixed 1 second base.
            if (currentBlock != null && currentBlock.buildableItem != null && (currentBlock.buildableItem.UniqueIndex == 277 || currentBlock.buildableItem.UniqueIndex == 341))
            {
                num = 1f;
            }
            // Effective duration, e.g. removeTime 3 with a multiplier of 2 gives 1.5 seconds; the
            // 1 second case with a multiplier of 2 gives 0.5 seconds.
            float num2 = num / GameModeValueManager.GetCurrentGameModeValue().toolVariables.removeSpeedMultiplier;
            // After a reset the timer is zero, so this only fires on a real completion. State is
            // reset whether or not PickupBlock actually removed the block.
            if (removeTimer >= num2)
            {
                PickupBlock(currentBlock);
                ResetRemove();
                currentBlock = null;
            }
            // The circle shows only once time has been gathered. Its fill is the fraction done,
            // e.g. 0.75 seconds of a 1.5 second removal gives 0.5.
            canvas.SetLoadCircle(removeTimer > 0f);
            canvas.SetLoadCircle(removeTimer / num2);
        }
        else
        {
            // The aim left the locked block, so all progress is thrown away.
            ResetRemove();
            currentBlock = null;
        }
    }

    private bool CheckForCurrentBlock()
    {
        // Every hit along the ray is examined, so another block in front of the locked one does
        // not break the check; blocks are matched by ObjectIndex.
        bool result = false;
        if (Helper.HitAllAtCursor(out var hits, 5f, LayerMasks.MASK_Block))
        {
            for (int i = 0; i < hits.Length; i++)
            {
                Block hitBlock = hits[i].transform.GetComponentInParent<Block>();
                if (hitBlock != null && hitBlock.ObjectIndex == currentBlock.ObjectIndex)
                {
                    result = true;
                    break;
                }
            }
        }
        return result;
    }

    private void ResetRemove()
    {
        // Clears all shared state and hides both the load circle and the prompt; a new Remove
        // press is the only way to lock a block again.
        removeTimer = 0f;
        currentBlock = null;
        canvas.SetLoadCircle(_active: false);
        showingText = false;
        canvas.displayTextManager.HideDisplayTexts();
    }

    private void PickupBlock(Block block)
    {
        // Because giveItems is false, this call puts nothing in the inventory and only decides
        // whether removal may go ahead.
        if (ReturnItemsFromBlock(block, playerNetwork, false))
        {
            // The network removal and the achievement count happen only when the check passed.
            BlockCreator.RemoveBlockNetwork(block, playerNetwork, true);
            AchievementHandler.AddBuildRemoveCount(1);
        }
    }

    /// <summary>
    /// Returns false when the block must stay: small storage that is open, trophy or text-writer
    /// content that is missing or being edited. Otherwise it returns true, and with giveItems it
    /// moves the block's contents into the player's inventory. A block with no
    /// itemToReturnOnDestroy instead refunds half of each recipe cost, unless the game mode grants
    /// unlimited resources.
    /// </summary>
    public static bool ReturnItemsFromBlock(Block block, Network_Player player, bool giveItems)
    {
        // Blocks that return an item on destroy pass through a chain of index checks; any index
        // the chain does not handle falls through to return true with nothing extra given.
        if (block.itemToReturnOnDestroy != null)
        {
            int uniqueIndex = block.buildableItem.UniqueIndex;
            // Indices in this list skip the whole chain and use the small storage branch at the
            // end. Each nested check below handles one more index.
            if (uniqueIndex != 42 && uniqueIndex != 140 && uniqueIndex != 296 && uniqueIndex != 389 && uniqueIndex != 456 && uniqueIndex != 457 && uniqueIndex != 458 && uniqueIndex != 640)
            {
                if (uniqueIndex != 173)
                {
                    if (uniqueIndex != 113)
                    {
                        if (uniqueIndex != 172)
                        {
                            // Indices 195 to 197 hold a trophy. Removal is refused if the holder
                            // is missing or its text writer is being edited; otherwise the shown
                            // item, if any, is returned.
                            if (uniqueIndex >= 195 && uniqueIndex <= 197)
                            {
                                TrophyHolder componentInChildren = ((Component)block).gameObject.GetComponentInChildren<TrophyHolder>();
                                if (componentInChildren == null)
                                {
                                    return false;
                                }
                                TrophyTextwriter componentInParent = ((Component)componentInChildren).GetComponentInParent<TrophyTextwriter>();
                                if (componentInParent != null && componentInParent.GetIsBeingEdited())
                                {
                                    return false;
                                }
                                Item_Base currentItem = componentInChildren.GetCurrentItem();
                                if (currentItem != null && giveItems)
                                {
                                    player.Inventory.AddItem(currentItem.UniqueName, 1);
                                }
                            }
                            else if (uniqueIndex != 257)
                            {
                                // The remaining indices are handled case by case, returning
                                // batteries, held items, cassettes or tank contents. An index that
                                // no case handles gives nothing but still allows removal.
                                switch (uniqueIndex)
                                {
                                    case 259:
                                        {
                                            Sprinkler componentInChildren4 = ((Component)block).gameObject.GetComponentInChildren<Sprinkler>();
                                            if (componentInChildren4 != null && !componentInChildren4.battery.BatterySlotIsEmpty && giveItems)
                                            {
                                                componentInChildren4.battery.Take(player, componentInChildren4.battery.BatteryUses);
                                            }
                                            break;
                                        }
                                    case 293:
                                        {
                                            BatteryCharger componentInChildren7 = ((Component)block).gameObject.GetComponentInChildren<BatteryCharger>();
                                            if (componentInChildren7 != null)
                                            {
                                                if (!componentInChildren7.batteryL.BatterySlotIsEmpty && giveItems)
                                                {
                                                    // The left and right slots are checked separately,
                                                    // so either one or both can be handed back.
                                                    componentInChildren7.batteryL.Take(player, componentInChildren7.batteryL.BatteryUses);
                                                }
                                                if (!componentInChildren7.batteryR.BatterySlotIsEmpty && giveItems)
                                                {
                                                    componentInChildren7.batteryR.Take(player, componentInChildren7.batteryR.BatteryUses);
                                                }
                                            }
                                            break;
                                        }
                                    case 316:
                                        {
                                            TrophyHolder componentInChildren6 = ((Component)block).gameObject.GetComponentInChildren<TrophyHolder>();
                                            // Unlike the trophy case above, a missing or empty
                                            // holder here does not block removal.
                                            if (componentInChildren6 != null && componentInChildren6.IsOccupied)
                                            {
                                                Item_Base currentItem2 = componentInChildren6.GetCurrentItem();
                                                if (currentItem2 != null && giveItems)
                                                {
                                                    player.Inventory.AddItem(currentItem2.UniqueName, 1);
                                                }
                                            }
                                            break;
                                        }
                                    case 322:
                                        {
                                            Battery componentInChildren15 = ((Component)block).GetComponentInChildren<Battery>();
                                            if (componentInChildren15 != null && giveItems)
                                            {
                                                componentInChildren15.Take(player, componentInChildren15.BatteryUses);
                                            }
                                            break;
                                        }
                                    case 263:
                                        {
                                            RadioPlayer componentInChildren10 = ((Component)block).GetComponentInChildren<RadioPlayer>();
                                            if (componentInChildren10 != null && componentInChildren10.HasCassette)
                                            {
                                                Item_Base itemFromCassetIndex = componentInChildren10.GetItemFromCassetIndex(componentInChildren10.CassetteIndex);
                                                if (itemFromCassetIndex != null && giveItems)
                                                {
                                                    player.Inventory.AddItem(itemFromCassetIndex.UniqueName, 1);
                                                }
                                            }
                                            break;
                                        }
                                    case 274:
                                        {
                                            Placeable_BiofuelExtractor componentInChildren9 = ((Component)block).GetComponentInChildren<Placeable_BiofuelExtractor>();
                                            // Only a full output tank gives anything: one item of
                                            // a fixed index. A partly filled tank returns nothing.
                                            if (componentInChildren9 != null && componentInChildren9.outputTank.IsFull && giveItems)
                                            {
                                                player.Inventory.AddItem(ItemManager.GetItemByIndex(286).UniqueName, 1);
                                            }
                                            break;
                                        }
                                    case 363:
                                        {
                                            Placeable_RecyclerExtractor componentInChildren8 = ((Component)block).gameObject.GetComponentInChildren<Placeable_RecyclerExtractor>();
                                            if (componentInChildren8 == null)
                                            {
                                                break;
                                            }
                                            if (componentInChildren8.battery != null && !componentInChildren8.battery.BatterySlotIsEmpty && giveItems)
                                            {
                                                componentInChildren8.battery.Take(player, componentInChildren8.battery.BatteryUses);
                                            }
                                            if (componentInChildren8.outputTank != null && componentInChildren8.outputTank.CurrentTankAmount > 0f)
                                            {
                                                // Only whole harvests are returned: a tank holding
                                                // 2.5 times the minimum harvest gives FloorToInt 2
                                                // items, and the part below one harvest is lost.
                                                int num = Mathf.FloorToInt(componentInChildren8.outputTank.CurrentTankAmount / componentInChildren8.outputTank.minimumHarvestAmount);
                                                if (giveItems)
                                                {
                                                    player.Inventory.AddItem(ItemManager.GetItemByIndex(364).UniqueName, num);
                                                }
                                            }
                                            break;
                                        }
                                    case 366:
                                        {
                                            CookingTable_Juicer component2 = ((Component)block).GetComponent<CookingTable_Juicer>();
                                            if (component2 != null && component2.battery != null && !component2.battery.BatterySlotIsEmpty && giveItems)
                                            {
                                                component2.battery.Take(player, component2.battery.BatteryUses);
                                            }
                                            break;
                                        }
                                    case 540:
                                    case 642:
                                        {
                                            // Both indices share the electric cooking stand
                                            // handling, which returns its battery.
                                            CookingStand_Electric component = ((Component)block).GetComponent<CookingStand_Electric>();
                                            if (component != null && component.electricCookingStand != null && component.electricCookingStand.battery != null && !component.electricCookingStand.battery.BatterySlotIsEmpty && giveItems)
                                            {
                                                component.electricCookingStand.battery.Take(player, component.electricCookingStand.battery.BatteryUses);
                                            }
                                            break;
                                        }
                                }
                            }
                            else
                            {
                                // Index 257 builds a new instance of the same item index with the
                                // written text set as its exclusiveString, so the text goes with
                                // the item; a missing writer refuses removal.
                                TextWriterObject componentInChildren3 = ((Component)block).gameObject.GetComponentInChildren<TextWriterObject>();
                                if (componentInChildren3 == null)
                                {
                                    return false;
                                }
                                string text = componentInChildren3.GetText();
                                ItemInstance itemInstance = new ItemInstance(ItemManager.GetItemByIndex(257), 1, 1, text);
                                itemInstance.exclusiveString = text;
                                if (giveItems)
                                {
                                    player.Inventory.AddItem(itemInstance, true);
                                }
                            }
                        }
                        else
                        {
                            // Index 172 returns no contents, but removal is refused while its text
                            // is being edited or when the component is missing.
                            TrophyTextwriter component3 = ((Component)block).gameObject.GetComponent<TrophyTextwriter>();
                            if (component3 == null || component3.GetIsBeingEdited())
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Index 113 returns whatever item instance sits in the table's single
                        // slot.
                        ResearchTable component4 = ((Component)block).gameObject.GetComponent<ResearchTable>();
                        if (component4 != null)
                        {
                            Slot slot = component4.Slot;
                            if (slot != null && !slot.IsEmpty)
                            {
                                ItemInstance itemInstance2 = slot.itemInstance;
                                if (giveItems)
                                {
                                    player.Inventory.AddItem(itemInstance2, true);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Index 173 returns the receiver's battery if its slot is filled.
                    Reciever component5 = ((Component)block).gameObject.GetComponent<Reciever>();
                    if (component5 != null && !component5.battery.BatterySlotIsEmpty && giveItems)
                    {
                        component5.battery.Take(player, component5.battery.BatteryUses);
                    }
                }
            }
            else
            {
                // Removal is refused while the storage is open; otherwise every non-empty slot's
                // item instance is added to the player. A missing storage component allows removal
                // with nothing given.
                Storage_Small component6 = ((Component)block).gameObject.GetComponent<Storage_Small>();
                if (component6 != null)
                {
                    if (component6.IsOpen)
                    {
                        return false;
                    }
                    Inventory inventoryReference = component6.GetInventoryReference();
                    for (int i = 0; i < inventoryReference.GetSlotCount(); i++)
                    {
                        Slot slot2 = inventoryReference.GetSlot(i);
                        if (!slot2.IsEmpty && giveItems)
                        {
                            player.Inventory.AddItem(slot2.itemInstance, true);
                        }
                    }
                }
            }
        }
        else if (!GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.unlimitedResources)
        {
            // Each cost entry refunds half its amount, rounded up, to its first listed item: 3
            // gives CeilToInt(1.5) = 2, and 1 gives 1.
            foreach (CostMultiple item in block.buildableItem.settings_recipe.NewCost)
            {
                int num2 = Mathf.CeilToInt((float)item.amount * 0.5f);
                if (giveItems)
                {
                    player.Inventory.AddItem(item.items[0].UniqueName, num2);
                }
            }
        }
        // Every path that did not refuse reaches here, including unhandled indices and unlimited
        // resources.
        return true;
    }
}
