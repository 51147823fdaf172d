/*
 * Drives a rod held by a player by linking its Throwable's throw and water-hit events with the
 * Bobber's bite and escape events. Every client positions the rope each frame; only the local
 * player reads input. LMB in hand starts the throw animation. A water hit starts bobbing. While a
 * fish is hooked, LMB or RMB pulls loot; in the water without a fish, the same buttons retract.
 * ResetRod returns the float to hand, clears the animator flags and locks the rod for 0.2 seconds
 * through canUseRod. Holding RMB shows the bait menu.
 */
using UltimateWater;
using UnityEngine;

[RequireComponent(typeof(Throwable))]
public class FishingRod : MonoBehaviour
{
    [SerializeField]
    private Vector3 ropeFOVOffset;
    [SerializeField] private GameObject ropeMesh;
    [SerializeField]
    private MeshFilter bobberMeshFilter;
    [SerializeField]
    private MeshRenderer bobberMeshRenderer;
    [SerializeField]
    private FishingBaitHandler fishingBaitHandler;
    [SerializeField]
    private bool isMetalRod;

    Network_Player playerNetwork;
    Throwable throwable;
    PersonController personController;

    [SerializeField]
    Rope rope;

    public Bobber bobber;
    public Transform fishingLineStart;
    public Animator rodAnimator;

    private PlayerAnimator playerAnimator;

    private CanvasHelper canvas;


    private void Awake()
    {
        personController = GetComponentInParent<PersonController>();
        throwable = GetComponent<Throwable>();
        throwable.Action_OnWaterHit += OnWaterHit;
        throwable.Action_OnThrow += OnThrow;
    }

    private void Start()
    {
        canvas = ComponentManager<CanvasHelper>.Value;

        playerNetwork = this.GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;

        PersonController.CameraSubmersionAction += CameraSubmersionState;
        bobber.OnFishEscape += OnFishEscaped;
        bobber.OnFishGrabBait += OnFishGrabBait;
    }

    private void Update()
    {
        SetRopePositionAndLayer();

        if (playerNetwork.IsLocalPlayer == false) { return; }

        // The rod is locked while the camera is under water, while the swimming controller is
        // active, or during the short cooldown after a reset.
        bool shouldLock = personController.SubmersionState != SubmersionState.None || personController.controllerType == ControllerType.Water || canUseRod == false;
        // ResetCanThrow runs only on the frame the rod becomes locked, not on every locked frame.
        if(shouldLock == true && throwable.IsLocked == false)
        {
            throwable.ResetCanThrow();
        }
        throwable.IsLocked = shouldLock;
        canvas.displayTextManager.ShowText(Helper.GetTerm("Menu/Fishing/OpenBaitMenu"), MyInput.Keybinds["RMB"].MainKey);

        // The bait menu opens on RMB down and closes on RMB up, so it stays open only while the
        // button is held.
        if (throwable.InHand == true && 
            throwable.IsLocked == false && 
            CanvasHelper.ActiveMenu == MenuType.None && 
            MyInput.GetButtonDown("RMB") == true)
        {
            canvas.OpenMenu(MenuType.FishingBait, false);
        }
        else if (MyInput.GetButtonUp("RMB") == true && CanvasHelper.ActiveMenu == MenuType.FishingBait)
        {
            canvas.CloseMenu(MenuType.FishingBait);
        }

        // Runs every frame so the float follows bait changes and reverts once the bait runs out.
        fishingBaitHandler.SetBaitModelFromCurrentBait(bobberMeshRenderer, bobberMeshFilter);

        // While any menu is open or the rod is locked, no fishing input is handled below.
        if(CanvasHelper.ActiveMenu != MenuType.None || throwable.IsLocked == true)
        {
            return;
        }

        // The hooked check comes first, so a hooked fish takes priority over both throwing and
        // retracting.
        if (bobber.FishIsOnHook == true)
        {
            canvas.displayTextManager.ShowText("", MyInput.Keybinds["LMB"].MainKey, 0, 0, true);

            if (MyInput.GetButtonDown("LMB") == true || MyInput.GetButtonDown("RMB") == true)
            {
                PullItemsFromSea();
            }
        }
        else if (throwable.InHand == true)
        {
            if(throwable.CanThrow == true)
            {
                if (MyInput.GetButtonDown("LMB") == true)
                {
                    playerAnimator.anim.SetBool("HookThrow", true);
                    rodAnimator.SetBool("HookThrow", true);
                }
            }
        }
        else if (throwable.InWater == true)
        {
            if (MyInput.GetButtonDown("LMB") == true || MyInput.GetButtonDown("RMB") == true)
            {
                ResetRod();
                playerAnimator.SetAnimation(PlayerAnimation.Trigger_FishingRetract);
                rodAnimator.SetTrigger("FishingRetract");
            }
        }
    }

    private void OnDestroy()
    {
        PersonController.CameraSubmersionAction -= CameraSubmersionState;
    }

    /// <summary>
    /// Set false by ResetRod and back to true 0.2 seconds later; while false, Update treats the rod
    /// as locked.
    /// </summary>
    bool canUseRod = true;


    public void OnDeSelect()
    {
        if (rodAnimator != null)
        {
            rodAnimator.SetBool("HookThrow", false);
            rodAnimator.SetBool("FightingFish", false);
        }
        if (playerAnimator != null)
        {
            playerAnimator.anim.SetBool("HookThrow", false);
            playerAnimator.anim.SetBool("FightingFish", false);
        }
        if(rope != null)
        {
            rope.gameObject.SetActive(false);
        }

        if (canvas != null && canvas.displayTextManager != null)
        {
            canvas.displayTextManager.HideDisplayTexts();
        }
    }

    /// <summary>
    /// For the local player in first person with the rod in hand, the rope and float go on the hand
    /// camera layer; otherwise they go on the default layer. Remote players' layers are not
    /// touched. In first person the rope start is shifted with WorldPointToFOVPointLocal so the
    /// line lines up with the hand view.
    /// </summary>
    void SetRopePositionAndLayer()
    {
        if (playerNetwork.IsLocalPlayer == true)
        {
            int layerIndex = LayerMasks.MASK_Default.value;
            if (playerNetwork.IsLocalPlayer == true && playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel == false && throwable.InHand == true)
            {
                layerIndex = LayerMasks.MASK_HandCamera.value;
            }

            ropeMesh.SetLayerSafe(layerIndex);
            bobberMeshFilter.gameObject.SetLayerSafe(layerIndex);
        }

        if (playerNetwork.IsLocalPlayer == true && playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel == false)
        {
            rope.SetPosition(0, fishingLineStart, Helper.WorldPointToFOVPointLocal(fishingLineStart.position, fishingLineStart));
            rope.SetPosition(1, bobber.transform);
        }
        else
        {
            rope.SetPosition(0, fishingLineStart);
            rope.SetPosition(1, bobber.transform);
        }
    }

    void OnFishGrabBait()
    {
        playerAnimator.anim.SetBool("FightingFish", true);
        rodAnimator.SetBool("FightingFish", true);
    }

    /// <summary>
    /// Bait is consumed on an escape even though nothing was caught.
    /// </summary>
    void OnFishEscaped()
    {
        ResetRod();
        canvas.displayTextManager.HideDisplayTexts();
        fishingBaitHandler.ConsumeBait();
    }

    /// <summary>
    /// Only a rod that is active in the hierarchy resets when the camera becomes fully submerged.
    /// The event is static, which is why OnDestroy unsubscribes it.
    /// </summary>
    void CameraSubmersionState(SubmersionState state)
    {
        if (gameObject.activeInHierarchy == true && state == SubmersionState.Full)
        {
            ResetRod();
        }
    }

    void PullItemsFromSea()
    {
        // When no item is drawn, no bait is used, but the rod still retracts below.
        var item = fishingBaitHandler.GetRandomItemFromCurrentBaitPool(isMetalRod);
        if (item != null)
        {
            playerNetwork.Inventory.AddItem(item.UniqueName, 1);
            fishingBaitHandler.ConsumeBait();
        }

        playerAnimator.SetAnimation(PlayerAnimation.Trigger_FishingRetract);
        rodAnimator.SetTrigger("FishingRetract");

        ParticleManager.PlaySystem("WaterSplash_Hook", throwable.throwableObject.position + Vector3.up * 0.1f);
        ResetRod();

        // Every pull costs one durability from the hot slot; when that call returns true, the rope
        // is hidden.
        if (playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1) == true)
        {
            rope.gameObject.SetActive(false);
        }
    }

    void ResetRod()
    {
        // Stopping the float first cancels its coroutines, so no bite or escape event fires after
        // the float is back in hand.
        bobber.StopBobbing();
        throwable.ResetCanThrow();
        throwable.PickupThrowable(true);

        throwable.throwableObjectBody.isKinematic = true;

        playerAnimator.anim.SetBool("HookThrow", false);
        playerAnimator.anim.SetBool("FightingFish", false);
        rodAnimator.SetBool("HookThrow", false);
        rodAnimator.SetBool("FightingFish", false);
        canvas.displayTextManager.HideDisplayTexts();

        canUseRod = false;
        // Invoke finds ResetUseRod by its name string, so renaming that method without changing
        // this string would leave canUseRod false for good.
        Invoke("ResetUseRod", 0.2f);
    }

    void ResetUseRod()
    {
        canUseRod = true;
    }

    void OnThrow()
    {
        // If the player holds none of the selected bait, it is cleared so this cast draws from the
        // no-bait pool.
        if (!fishingBaitHandler.HasBaitOfCurrentType())
        {
            fishingBaitHandler.EquipBait(null);
        }

        playerAnimator.anim.SetBool("HookThrow", false);
        rodAnimator.SetBool("HookThrow", false);
    }

    void OnWaterHit()
    {
        ParticleManager.PlaySystem("WaterSplash_Hook", bobber.transform.position + Vector3.up * 0.1f);
        // The splash plays for everyone, but bite timing runs only on the local player's float.
        if (playerNetwork.IsLocalPlayer == true)
        {
            bobber.StartBobbing();
        }
        bobber.transform.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
    }
}
