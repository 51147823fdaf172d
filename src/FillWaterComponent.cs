/*
 * Lets the local player fill or pour a held fluid container at the water surface. Update first
 * clears last frame's prompt, then checks the selected slot when no menu or item action is active.
 * If the container is fluid and AimingAtTarget finds water close and unobstructed, Interact fills
 * an empty container or tops up salt water. Holding the right mouse button pours water out until
 * holdToPourTimer completes. Each action plays its configured FMOD event.
 */
using FMODUnity;
using UnityEngine;

public class FillWaterComponent : MonoBehaviour
{
    [SerializeField]
    private Item_Base saltWaterItem;

    [SerializeField]
    private Item_Base emptyItem;

    [SerializeField]
    private TimerEventer holdToPourTimer;
    private CanvasHelper canvas;

    private PlayerInventory inventory;

    private Network_Player playerNetwork;

    private bool canvasTextVisible;

    /// <summary>
    /// Horizontal plane at height zero that AimingAtTarget casts against.
    /// </summary>
    private Plane waterPlane;

    [SerializeField]
    [EventRef]
    private string eventRef_fillWater;

    [SerializeField]
    [EventRef]
    private string eventRef_pourWater;

    private void Awake()
    {
        waterPlane = new Plane(Vector3.up, Vector3.zero);
    }

    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
        canvas = ComponentManager<CanvasHelper>.Value;
        inventory = playerNetwork.Inventory;
    }

    private void Update()
    {
        // Text shown last frame is hidden first, so a prompt stays up only while a branch below
        // shows it again this frame.
        if (canvasTextVisible)
        {
            canvas.displayTextManager.HideDisplayTexts();
            canvasTextVisible = false;
        }

        if (!playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != 0 || PlayerItemManager.IsBusy)
        {
            return;
        }

        Slot slot = inventory.GetSelectedHotbarSlot();
        if (slot == null)
        {
            return;
        }

        ItemInstance itemInstance = slot.itemInstance;
        if (itemInstance == null)
        {
            return;
        }

        if (itemInstance.settings_consumeable.FoodForm == FoodForm.Fluid)
        {
            FoodType foodType = itemInstance.settings_consumeable.FoodType;
            if (AimingAtTarget())
            {
                // An empty container (FoodType None) is filled: the slot gets saltWaterItem, its
                // uses are set to max, and the current hotbar slot is selected again.
                if (foodType == FoodType.None)
                {
                    canvasTextVisible = true;
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Game/FillSaltWater"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
                    if (MyInput.GetButtonDown("Interact"))
                    {
                        RuntimeManager.PlayOneShot(eventRef_fillWater, transform.position);
                        canvas.displayTextManager.HideDisplayTexts();
                        slot.SetItem(saltWaterItem, 1);
                        itemInstance.SetUsesToMax();
                        inventory.hotbar.ReselectCurrentSlot();
                    }
                }
                else if (foodType == saltWaterItem.settings_consumeable.FoodType && !itemInstance.HasMaxUses)
                {
                    // A salt-water container that is not yet full is topped up in place rather
                    // than swapped for another item.
                    canvasTextVisible = true;
                    canvas.displayTextManager.ShowText(Helper.GetTerm("Game/FillSaltWater"), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
                    if (MyInput.GetButtonDown("Interact"))
                    {
                        RuntimeManager.PlayOneShot(eventRef_fillWater, transform.position);
                        canvas.displayTextManager.HideDisplayTexts();
                        itemInstance.SetUsesToMax();
                        slot.RefreshComponents();
                        inventory.hotbar.ReselectCurrentSlot();
                    }
                }
            }

            // Pouring works for salt or fresh water whether or not the player aims at water, and
            // each frame the button is held advances holdToPourTimer.
            if (foodType == FoodType.SaltWater || foodType == FoodType.Water)
            {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/PourLiquid"), MyInput.Keybinds["RMB"].MainKey, 2, 0, false);
                if (MyInput.GetButton("RMB"))
                {
                    canvas.displayTextManager.HideDisplayTexts();
                    // When DoUpdate returns true, the slot is swapped for emptyItem and the plant
                    // trigger animation plays.
                    if (holdToPourTimer.DoUpdate(Time.deltaTime, endOnTrigger: true))
                    {
                        RuntimeManager.PlayOneShot(eventRef_pourWater, transform.position);
                        slot.SetItem(emptyItem, 1);
                        inventory.hotbar.ReselectCurrentSlot();
                        playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Plant, triggering: true);
                    }

                    // Normalized timer progress drives the load circle while the button is held.
                    canvas.SetLoadCircle(holdToPourTimer.GetNormalizedProgress());
                }

                // Releasing the button resets the timer, so a pour must be held without a break.
                if (MyInput.GetButtonUp("RMB"))
                {
                    holdToPourTimer.ResetTimer();
                    canvas.SetLoadCircle(_active: false);
                }
            }
        }
    }

    public void OnDeSelect()
    {
        if (canvas != null)
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }

    /// <summary>
    /// True when the screen-centre ray meets the water plane closer than 1.5 times
    /// Player.UseDistance and no cursor hit on the water-with-obstruction mask falls within that
    /// distance. For a UseDistance of 2 the limit is 3 units. No main camera, a ray that misses the
    /// plane, or a farther plane hit gives false.
    /// </summary>
    private bool AimingAtTarget()
    {
        Camera mainCamera = Helper.MainCamera;
        if (mainCamera != null)
        {
            Ray targetRay = mainCamera.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));
            float enter = 0f;
            if (waterPlane.Raycast(targetRay, out enter))
            {
                float num = Player.UseDistance * 1.5f;
                if (enter < num)
                {
                    return !Helper.HitAtCursor(out var _, num, LayerMasks.MASK_Water_with_obstruction, QueryTriggerInteraction.UseGlobal);
                }
            }
        }

        return false;
    }
}
