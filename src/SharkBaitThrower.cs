/*
 * Keeps a bait in the player's hand and handles throwing it through the required throwable
 * component. A left click sets an animator flag, and the throwable's throw callback clears that
 * flag again and sends the throw over the network. When the bait reaches the water, the water-hit
 * callback plays a splash, spawns a fresh bait in hand and uses up one item from the selected
 * hotbar slot. currentSharkBait is shared state: it is cleared when a bait lands in the water and
 * set again when the replacement is created. Start must run before any throw, because it caches
 * the animator that OnThrow uses.
 */
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(Throwable))]
public class SharkBaitThrower : MonoBehaviour
{
    [SerializeField] private Item_Base sharkbaitItem;
    [SerializeField] private SharkBait sharkBaitPrefab;
    [SerializeField] private ParticleSystem waterSplash;

    /// <summary>
    /// Always found by GetComponent in Awake, because the RequireComponent attribute guarantees it
    /// exists.
    /// </summary>
    private Throwable throwable;

    private PlayerInventory inventory;
    [HideInInspector]
    public SharkBait currentSharkBait;


    /// <summary>
    /// Hooks the throw and water-hit callbacks and takes the bait from whatever object the
    /// throwable holds at startup.
    /// </summary>
    private void Awake()
    {
        throwable = GetComponent<Throwable>();
        throwable.Action_OnThrow += OnThrow;
        throwable.Action_OnWaterHit += OnHitWater;

        if (throwable != null)
        {
            currentSharkBait = throwable.throwableObject.GetComponent<SharkBait>();
        }
    }
    PlayerAnimator playerAnimator;
    Network_Player playerNetwork;

    /// <summary>
    /// Caches the parent player and its animator, and subscribes to selection events so the in-hand
    /// animation follows the hotbar.
    /// </summary>
    private void Start()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
        playerAnimator = playerNetwork.Animator;
        playerNetwork.PlayerItemManager.useItemController.OnSelectItem += OnSelectItem;
        playerNetwork.PlayerItemManager.useItemController.OnDeselectItem += OnDeSelectItem;
    }

    private void Update()
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        // The throwable only works while its held object is active in the hierarchy, so hidden
        // bait can't be thrown.
        throwable.enabled = throwable.throwableObject.gameObject.activeInHierarchy;

        // This only starts the animation; the throw itself arrives through the OnThrow callback,
        // which resets this flag.
        if (playerNetwork.IsLocalPlayer && throwable.CanThrow && throwable.enabled && CanvasHelper.ActiveMenu == MenuType.None && MyInput.GetButtonDown("LMB"))
        {
            playerNetwork.Animator.anim.SetBool("HookThrow", true);
        }

        // Remote copies are asked every frame to check for the water hit while the bait is in
        // flight, that is, neither in hand nor already in the water.
        if (!playerNetwork.IsLocalPlayer && !throwable.InWater && !throwable.InHand)
        {
            throwable.LookForWaterHitRemoteClient();
        }

        if (playerNetwork.IsLocalPlayer)
        {
            // Picks up the bait again after it was cleared, as long as the throwable holds an
            // object.
            if (currentSharkBait == null && throwable.throwableObject != null)
            {
                currentSharkBait = throwable.throwableObject.GetComponent<SharkBait>();
            }
            if (currentSharkBait != null)
            {
                // In first person the held bait is drawn on the hand camera layer, and otherwise
                // on the default layer. Doing this every frame makes view or hand changes apply at
                // once.
                int mask = LayerMasks.MASK_Default.value;
                if (!playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel && throwable.InHand){
                    mask = LayerMasks.MASK_HandCamera.value; 
                }
                currentSharkBait.gameObject.SetLayerRecursivly(mask);
            }
        }
    }

    public void OnSelectItem(Item_Base item)
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        // Compares by unique index, so any instance of the bait item matches.
        if (item.UniqueIndex == sharkbaitItem.UniqueIndex)
        {
            playerNetwork.Animator.anim.SetBool("HookInHand", true);
        }
    }

    public void OnDeSelectItem(Item_Base item)
    {
        if (playerNetwork == null)
        {
            playerNetwork = GetComponentInParent<Network_Player>();
        }

        if (item.UniqueIndex == sharkbaitItem.UniqueIndex)
        {
            playerNetwork.Animator.anim.SetBool("HookInHand", false);
        }
    }



    /// <summary>
    /// The host gives the bait a fresh object index, adds it to the placed blocks and broadcasts
    /// the throw to the other players. A non-host local player sends the message with SendP2P and
    /// does not set an index.
    /// </summary>
    private void OnThrow()
    {
        playerAnimator.anim.SetBool("HookThrow", false);

        if (playerNetwork.IsLocalPlayer)
        {
            Message_SharkBait newMessage = new Message_SharkBait(Messages.Shark_Bait, playerNetwork);

            if (Raft_Network.IsHost)
            {
                currentSharkBait.ObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
                newMessage.sharkBaitObjectIndex = currentSharkBait.ObjectIndex;
                BlockCreator.GetPlacedBlocks().Add(currentSharkBait);
                // The thrown bait leaves the hand-camera layer so it is drawn normally in the
                // world.
                currentSharkBait.gameObject.SetLayerRecursivly(LayerMasks.MASK_Default.value);
                playerNetwork.Network.RPC(newMessage, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
            else
            {
                playerNetwork.SendP2P(newMessage, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
    }

    /// <summary>
    /// Order matters here: the splash is placed at the old bait before currentSharkBait is cleared,
    /// and clearing it is what lets CreateNewThrowable spawn a replacement.
    /// </summary>
    private void OnHitWater()
    {
        currentSharkBait.OnHitWater();

        // Resets the rotation so the splash is oriented along world axes, whatever the parent's
        // rotation is.
        waterSplash.transform.eulerAngles = Vector3.zero;
        waterSplash.transform.position = currentSharkBait.transform.position;
        waterSplash.Play();

        currentSharkBait = null;
        CreateNewThrowable();

        if (playerNetwork.IsLocalPlayer)
        {
            // Only the local player changes the inventory; remote copies just swap the visible
            // bait.
            playerNetwork.Inventory.RemoveSelectedHotSlotItem(1);
        }
    }

    /// <summary>
    /// Spawns the replacement as a child at this object's position and points the throwable's
    /// object, body and float at it before picking it up, so the next throw uses the new bait. The
    /// null guard stops a second bait from spawning while one is held.
    /// </summary>
    private void CreateNewThrowable()
    {
        if (currentSharkBait == null)
        {
            SharkBait newSharkBait = Instantiate(sharkBaitPrefab, transform.position, Quaternion.identity, transform);
            throwable.waterFloat = newSharkBait.transform.GetComponent<WaterFloatDravelin2>();
            throwable.throwableObject = newSharkBait.transform;
            throwable.throwableObjectBody = newSharkBait.transform.GetComponent<Rigidbody>();
            throwable.CanThrow = true;
            throwable.PickupThrowable(false);
            currentSharkBait = newSharkBait;
        }
    }
}
