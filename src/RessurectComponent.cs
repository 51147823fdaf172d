/*
 * Lets a player pick up a dead player, carry them, and then either drop them or place them in a
 * free bed to respawn. Update either searches the cursor for a player who can be carried or runs
 * the active carry, depending on isCarrying. Only the local player reads input: the host sends the
 * message to the others and applies the change locally, while a client only sends it. Each carry
 * links two components: the carrier holds carriedPlayer and isCarrying, and the carried player's
 * component holds beingCarried and carriedByPlayer.
 */
using Steamworks;
using UnityEngine;

public class RessurectComponent : MonoBehaviour
{
    [SerializeField]
    private Network_Player playerNetwork;

    [SerializeField]
    private Transform firstPersonCarryTransform;

    [SerializeField]
    private Transform thirdPersonCarryTransform;

    /// <summary>
    /// True between StartCarryingPlayer and StopCarryingPlayer; it decides which half of Update
    /// runs.
    /// </summary>
    [SerializeField]
    private bool isCarrying;

    [SerializeField]
    private bool beingCarried;

    /// <summary>
    /// Records that the carry prompt is up, so the prompt is hidden only when it was shown.
    /// </summary>
    private bool aimingAtDead;

    private DisplayTextManager displayTextManager;

    [SerializeField]
    private Network_Player carriedPlayer;

    [SerializeField]
    private Network_Player carriedByPlayer;

    /// <summary>
    /// Set before CanCarryPlayer is checked, so it may hold a player who cannot be carried.
    /// </summary>
    private Network_Player incapacitatedPlayerAtCursor;

    public bool BeingCarried
    {
        get
        {
            return beingCarried;
        }
        set
        {
            beingCarried = value;
        }
    }

    public bool IsCarrying => isCarrying;

    public Network_Player CarriedPlayer => carriedPlayer;

    public Network_Player CarriedByPlayer
    {
        get
        {
            return carriedByPlayer;
        }
        set
        {
            carriedByPlayer = value;
        }
    }

    public Network_Player IncapacitatedPlayerAtCursor => incapacitatedPlayerAtCursor;

    private void Start()
    {
        displayTextManager = ComponentManager<DisplayTextManager>.Value;
    }

    private void Update()
    {
        if (!IsCarrying)
        {
            CheckForPlayerToCarry();
        }
        else
        {
            HandleCarrying();
        }
    }

    /// <summary>
    /// Returns false only for a null target. On the local carrier it marks the item manager busy,
    /// forces first person and hides the held item. On every copy it links both components and
    /// turns off the carried player's controller and movement. It then parents the carried player
    /// to the first-person point for the local view or the third-person point otherwise, with
    /// zeroed local position and rotation.
    /// </summary>
    public bool StartCarryingPlayer(Network_Player otherPlayer)
    {
        if (otherPlayer == null)
        {
            Debug.LogWarning("Can't carry a player which is null");
            return false;
        }
        if (playerNetwork.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = true;
            playerNetwork.currentModel.thirdPersonSettings.ThirdPersonState = false;
            playerNetwork.PlayerItemManager.HideItemInHand();
        }
        otherPlayer.RessurectComponent.carriedByPlayer = playerNetwork;
        carriedPlayer = otherPlayer;
        isCarrying = true;
        playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_7_CarryPlayer, false);
        otherPlayer.RessurectComponent.beingCarried = true;
        otherPlayer.Animator.anim.SetBool("Carried", value: true);
        // With the controller off and movement locked, the carried player's position comes only
        // from the carry transform they are parented to.
        otherPlayer.PersonController.enabled = false;
        otherPlayer.PersonController.IsMovementFree = false;
        otherPlayer.PersonController.waterFloat.setToSurface = false;
        Transform parent = (playerNetwork.IsLocalPlayer ? firstPersonCarryTransform : thirdPersonCarryTransform);
        otherPlayer.transform.SetParent(parent);
        otherPlayer.transform.localPosition = Vector3.zero;
        otherPlayer.transform.localEulerAngles = Vector3.zero;
        otherPlayer.transform.localEulerAngles = Vector3.zero;
        otherPlayer.playerPivot.localEulerAngles = Vector3.zero;
        return true;
    }

    /// <summary>
    /// Reverses StartCarryingPlayer. The carrier's animation goes back to the held item's select
    /// animation, or to idle, and the hotbar slot is reselected. The carried player is reparented
    /// to the carrier's parent. With manipulatePosition, they are moved to the carrier's position
    /// only when that parent exists, and their rotation is zeroed either way.
    /// </summary>
    public void StopCarryingPlayer(bool manipulatePosition)
    {
        if (playerNetwork.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = false;
            displayTextManager.HideDisplayTexts();
        }
        Item_Base currentItemInHand = playerNetwork.PlayerItemManager.useItemController.GetCurrentItemInHand();
        if (currentItemInHand != null && currentItemInHand.settings_usable.AnimationOnSelect != PlayerAnimation.None)
        {
            playerNetwork.Animator.SetAnimation(currentItemInHand.settings_usable.AnimationOnSelect, false);
        }
        else
        {
            playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_0_Idle, true, false);
        }
        isCarrying = false;
        playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
        if (carriedPlayer != null)
        {
            carriedPlayer.RessurectComponent.beingCarried = false;
            carriedPlayer.Animator.anim.SetBool("Carried", value: false);
            carriedPlayer.transform.SetParent(playerNetwork.transform.parent);
            if (manipulatePosition)
            {
                if (playerNetwork.transform.parent != null)
                {
                    carriedPlayer.transform.position = playerNetwork.transform.position;
                    carriedPlayer.PersonController.SetNetworkPosition(playerNetwork.transform.position);
                }
                carriedPlayer.transform.eulerAngles = Vector3.zero;
            }
            carriedPlayer.PersonController.IsMovementFree = true;
            carriedPlayer.PersonController.enabled = true;
            // The dropped player takes on the carrier's controller type and surface-float setting,
            // so a drop in water leaves them in water mode.
            carriedPlayer.PersonController.SwitchControllerType(playerNetwork.PersonController.controllerType);
            carriedPlayer.PersonController.waterFloat.setToSurface = playerNetwork.PersonController.waterFloat.setToSurface;
            // A carrier on ground clears the underwater-death flag; then a drop in water without
            // surface float sets it.
            if (carriedPlayer.PlayerScript.diedUnderWater && playerNetwork.PersonController.controllerType == ControllerType.Ground)
            {
                carriedPlayer.PlayerScript.diedUnderWater = false;
            }
            if (carriedPlayer.PersonController.controllerType == ControllerType.Water && !carriedPlayer.PersonController.waterFloat.setToSurface)
            {
                carriedPlayer.PlayerScript.diedUnderWater = true;
            }
            carriedPlayer.RessurectComponent.CarriedByPlayer = null;
            carriedPlayer = null;
        }
    }

    public bool PlaceInBed(Bed bed)
    {
        if (bed == null)
        {
            Debug.LogError("Can't placed player in bed because the assigned bed is null");
            return false;
        }
        // The carried player is kept here because StopCarryingPlayer clears carriedPlayer before
        // the respawn call.
        Network_Player network_Player = carriedPlayer;
        StopCarryingPlayer(manipulatePosition: false);
        network_Player.PlayerScript.StartRespawn(bed, clearInventory: false, modifyStats: true);
        return true;
    }

    /// <summary>
    /// A player can be carried only when this player is not already carrying and the other is dead,
    /// not already carried and not sleeping.
    /// </summary>
    public bool CanCarryPlayer(Network_Player otherPlayer)
    {
        if (IsCarrying)
        {
            return false;
        }
        if (!otherPlayer.PlayerScript.IsDead)
        {
            return false;
        }
        if (otherPlayer.RessurectComponent.BeingCarried)
        {
            return false;
        }
        if (otherPlayer.BedComponent.Sleeping)
        {
            return false;
        }
        return true;
    }

    private void CheckForPlayerToCarry()
    {
        // Only the local player, with no menu open and no busy item manager, looks for a target.
        if (!playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != 0 || PlayerItemManager.IsBusy)
        {
            return;
        }
        if (Helper.HitAtCursor(out var hit, Player.UseDistance, LayerMasks.MASK_RemotePlayer))
        {
            incapacitatedPlayerAtCursor = hit.transform.GetComponentInParent<Network_Player>();
            if (incapacitatedPlayerAtCursor == null)
            {
                if (aimingAtDead)
                {
                    aimingAtDead = false;
                    displayTextManager.HideDisplayTexts();
                }
                return;
            }
            if (CanCarryPlayer(incapacitatedPlayerAtCursor))
            {
                aimingAtDead = true;
                displayTextManager.ShowText(Helper.GetTerm("Game/Carry", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
                if (MyInput.GetButtonDown("Interact"))
                {
                    aimingAtDead = false;
                    displayTextManager.HideDisplayTexts();
                    Message_NetworkBehaviour_SteamID message_NetworkBehaviour_SteamID = new Message_NetworkBehaviour_SteamID(Messages.RessurectComponent_StartCarry, playerNetwork, incapacitatedPlayerAtCursor.steamID);
                    // The host sends the request, which holds the target's Steam ID, to the others
                    // and starts the carry at once; a client only sends it.
                    if (Raft_Network.IsHost)
                    {
                        playerNetwork.Network.RPC(message_NetworkBehaviour_SteamID, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        StartCarryingPlayer(incapacitatedPlayerAtCursor);
                    }
                    else
                    {
                        playerNetwork.SendP2P(message_NetworkBehaviour_SteamID, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }
            else
            {
                aimingAtDead = false;
                displayTextManager.HideDisplayTexts();
            }
        }
        else if (aimingAtDead)
        {
            aimingAtDead = false;
            displayTextManager.HideDisplayTexts();
        }
    }

    private void HandleCarrying()
    {
        if (carriedPlayer == null)
        {
            StopCarryingPlayer(manipulatePosition: false);
            return;
        }
        // On every copy, each frame, the carried player's animator follows the carrier's water
        // state and movement; the input checks below are for the local player only.
        carriedPlayer.Animator.anim.SetBool("InWater", playerNetwork.PersonController.controllerType == ControllerType.Water);
        carriedPlayer.Animator.anim.SetFloat("MoveSpeed", playerNetwork.PersonController.moving ? 1 : 0);
        if (!playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != 0)
        {
            return;
        }
        if (playerNetwork.IsLocalPlayer)
        {
            // The default prompt asks for a bed; aiming at a free bed replaces it with the
            // place-in-bed prompt.
            displayTextManager.ShowText(Helper.GetTerm("DeathMenu/FindBed", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
            // Beds are found on block layers by their tag and must also have a Bed component.
            if (Helper.HitAtCursor(out var hit, Player.UseDistance, LayerMasks.MASK_Block) && hit.transform.tag == "Bed")
            {
                Bed component = hit.transform.GetComponent<Bed>();
                if (component != null)
                {
                    if (!component.Busy)
                    {
                        displayTextManager.ShowText(Helper.GetTerm("Game/PlaceInBed", true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
                        if (MyInput.GetButtonDown("Interact"))
                        {
                            displayTextManager.HideDisplayTexts();
                            Message_Bed_Enter message_Bed_Enter = new Message_Bed_Enter(Messages.RessurectComponent_PlaceInBed, playerNetwork, component.ObjectIndex);
                            if (Raft_Network.IsHost)
                            {
                                playerNetwork.Network.RPC(message_Bed_Enter, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                                PlaceInBed(component);
                            }
                            else
                            {
                                playerNetwork.SendP2P(message_Bed_Enter, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                            }
                        }
                        return;
                    }
                    // A busy bed only hides the prompt; pressing Interact while aiming at it does
                    // not drop the player, since the drop is in the other branch.
                    displayTextManager.HideDisplayTexts();
                }
            }
            else if (MyInput.GetButtonDown("Interact"))
            {
                // Pressing Interact while not aiming at a bed drops the player; the host drops
                // them at its own position, with manipulatePosition true.
                displayTextManager.HideDisplayTexts();
                Message_NetworkBehaviour message_NetworkBehaviour = new Message_NetworkBehaviour(Messages.RessurectComponent_StopCarry, playerNetwork);
                if (Raft_Network.IsHost)
                {
                    playerNetwork.Network.RPC(message_NetworkBehaviour, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    StopCarryingPlayer(true);
                }
                else
                {
                    playerNetwork.SendP2P(message_NetworkBehaviour, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                }
            }
        }
    }
}
