/*
 * Lets a player throw items held as ammo, either by charging and releasing or by clicking. For the
 * local player, each frame chooses the first ammo found in the inventory, shows its model or a
 * no-ammo prompt, and reads the charge, release and abort buttons. A throw waits throwDelay in
 * StartThrow, builds its force from the camera, and is sent as a message. The host assigns pickup
 * and throwable indices, broadcasts and spawns at once, while a client's request is spawned by the
 * host in Deserialize. Collisions follow the same host-first route. The canThrow flag and
 * PlayerItemManager.IsBusy gate input between throws.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ChargeMeter is required because charging, releasing and resetting all read or clear it.
/// </summary>
[RequireComponent(typeof(ChargeMeter))]
public class ThrowableComponent : MonoBehaviour_ID_Network
{
    public System.Action OnStartCharge;
    /// <summary>
    /// OnThrow receives the spawn position and the force.
    /// </summary>
    public System.Action<Vector3, Vector3> OnThrow;

    [SerializeField]
    private ItemObjectEnabler throwablePrefabs;
    [SerializeField]
    protected ItemObjectEnabler throwableModelEnabler;
    [SerializeField]
    protected Vector3 throwForce = Vector3.zero;
    [SerializeField]
    protected Transform shootPoint;
    [SerializeField]
    protected float throwDelay;
    [SerializeField]
    private bool hideDuringCooldown;
    [SerializeField]
    private float hideDelay = 1.0f;
    /// <summary>
    /// Button names read through MyInput; an empty abort name turns aborting off.
    /// </summary>
    [SerializeField]
    private string button_Charge = string.Empty;
    [SerializeField]
    private string button_Release = string.Empty;
    [SerializeField]
    private string button_Abort = string.Empty;

    public FiringType firingType;

    [HideInInspector]
    public Network_Player playerNetwork;

    protected ChargeMeter chargeMeter;
    /// <summary>
    /// Pre-incremented on the host only, so the first throw gets index 1; collision messages use it
    /// to find the thrown object.
    /// </summary>
    protected uint uniqueThrowableIndex;
    /// <summary>
    /// Cleared by ReleaseHand. It is set again by ResetCooldown, by OnSelect, or by releasing the
    /// charge button when an abort key exists.
    /// </summary>
    protected bool canThrow = true;

    /// <summary>
    /// Spawned throwables, kept so GetThrowableFromIndex can match incoming collision messages.
    /// </summary>
    private List<Throwable_Object> thrownObjects = new List<Throwable_Object>();
    private Item_Base currentAmmo;

    protected DisplayTextManager textManager;
    /// <summary>
    /// Whether this component put a display text up, so it hides only its own text.
    /// </summary>
    protected bool isTextShown;

    private bool hasAborted;


    protected virtual void Awake()
    {
        playerNetwork = GetComponentInParent<Network_Player>();
        chargeMeter = GetComponent<ChargeMeter>();
    }

    protected virtual void Start()
    {
        textManager = ComponentManager<DisplayTextManager>.Value;
    }

    /// <summary>
    /// Only the local player's copy reads input.
    /// </summary>
    protected virtual void Update()
    {
        if (playerNetwork.IsLocalPlayer)
            HandleLocalClient();
    }

    protected virtual void HandleLocalClient()
    {
        // Opening a menu drops any charge in progress.
        if(CanvasHelper.ActiveMenu != MenuType.None)
        {
            chargeMeter.Reset();
            return;
        }

        // Ammo is chosen again every frame, so running out or picking items up changes the model
        // and prompt at once.
        currentAmmo = GetAmmo();

        if (playerNetwork.Animator != null)
            playerNetwork.Animator.anim.SetBool("HasAmmo", currentAmmo != null);

        // With no ammo, the held model is hidden, the no-ammo text is shown and input is skipped.
        if (currentAmmo == null)
        {
            if (throwableModelEnabler != null)
                throwableModelEnabler.DeActivateAllModels();

            if(CanvasHelper.ActiveMenu == MenuType.None || CanvasHelper.ActiveMenu == MenuType.ChatField)
            {
                textManager.ShowText(Helper.GetTerm("Game/NoAmmo"));
                isTextShown = true;
            }
               

            return;
        }
        else if (isTextShown)
        {
            textManager.HideDisplayTexts(0);
            isTextShown = false;
        }

        if (canThrow && throwableModelEnabler != null)
            throwableModelEnabler.ActivateModel(currentAmmo);

        bool chargeButtonPressed = MyInput.GetButton(button_Charge);
        bool releaseButtonPressed = MyInput.GetButtonUp(button_Release);

        bool hasAbortKey = !string.IsNullOrEmpty(button_Abort);
        bool abortButtonPressed = hasAbortKey && MyInput.GetButtonDown(button_Abort);

        // Input is read only when no item is busy, or when this component is itself mid-charge, so
        // its own IsBusy flag does not lock it out.
        if (!PlayerItemManager.IsBusy || chargeMeter.ChargeNormal > 0)
        {
            switch (firingType)
            {
                case FiringType.TYPE_CHARGE:

                    if (chargeButtonPressed && canThrow)
                    {
                        // The start-charge event fires only on the first charging frame, while the
                        // charge is still zero.
                        if (chargeMeter.ChargeNormal == 0)
                            CallStartChargeEvent();

                        PlayerItemManager.IsBusy = true;

                        chargeMeter.Charge();

                        if(hasAbortKey)
                        {
                            textManager.ShowText(Helper.GetTerm("Controls/Cancel"), MyInput.Keybinds["RMB"].MainKey, 1);
                            isTextShown = true;

                            // Abort hides the cancel prompt, drops the charge and blocks throwing
                            // through ReleaseHand. canThrow returns when the charge button is
                            // released.
                            if (abortButtonPressed)
                            {
                                textManager.HideDisplayTexts(1);
                                isTextShown = false;
                                hasAborted = true;
                                ReleaseHand();
                                return;
                            }
                        }
                    }

                    // Throws when the release button goes up while some charge is held.
                    HandleReleaseButton(releaseButtonPressed, false);

                    // If the charge button comes up with charge left, the charge is dropped and
                    // IsBusy is cleared. With an abort key, throwing is also allowed again here.
                    if(MyInput.GetButtonUp(button_Charge))
                    {
                        if(hasAbortKey)
                        {
                            canThrow = true;
                            textManager.HideDisplayTexts(1);
                        }

                        if (chargeMeter.ChargeNormal > 0)
                            ResetThrowable();
                    }
                    break;
                case FiringType.TYPE_CLICK:

                    // Holding the button keeps firing, with each shot gated by canThrow and by the
                    // IsBusy check above.
                    if(chargeButtonPressed && canThrow)
                        HandleShoot();

                    break;
                default: break;
            }
        }
    }

    public void OnThrowableCollision(Throwable_Object throwable, Collision collision, Network_Entity entity)
    {
        if (throwable == null || collision == null)
            return;

        // Falls back to world up when the collision has no contact points.
        Vector3 normal = collision.contacts == null || collision.contacts.Length == 0 ? Vector3.up : collision.contacts[0].normal;

        ParentType parentType = ParentType.None;

        // On the obstruction layer the throwable is not parented; anything else locks it onto what
        // it hit.
        if (Helper.ObjectIsOnLayer(collision.gameObject, LayerMasks.MASK_ProjectileObstruction))
            parentType = ParentType.None;
        else
            parentType = ParentType.LockedPivot;


        // A missing entity is sent as (int)uint.MaxValue, which is -1, and the receiver treats any
        // negative index as no entity.
        Message_ThrowableComponent_Collision collision_Message = new Message_ThrowableComponent_Collision(
            Messages.ThrowableComponent_Collision, 
            playerNetwork.Network.NetworkIDManager,
            ObjectIndex, 
            throwable.throwableIndex, 
            throwable.transform.position, 
            normal, 
            parentType, 
            (int)(entity == null ? uint.MaxValue : entity.ObjectIndex));

        // The host broadcasts the collision and applies it; a client reports it to the host, which
        // applies it in Deserialize.
        if (Raft_Network.IsHost)
        {
            playerNetwork.Network.RPC(collision_Message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            HandleCollision(throwable, throwable.transform.position, normal, parentType, entity);
        }
        else
            playerNetwork.SendP2P(collision_Message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
    }

    public void RemoveThrownObject(Throwable_Object thrownObject)
    {
        if (thrownObjects.Contains(thrownObject))
            thrownObjects.Remove(thrownObject);
    }

    public virtual bool HasAmmo()
    {
        return GetAmmo() != null;
    }

    /// <summary>
    /// Click path: the start event fires only if nothing was busy, then the item is marked busy,
    /// and a throw starts after throwDelay if the ammo maps to a throwable.
    /// </summary>
    public virtual void HandleShoot()
    {
        if (!PlayerItemManager.IsBusy)
            CallStartChargeEvent();

        PlayerItemManager.IsBusy = true;

        if(GetThrowableFromAmmo(currentAmmo) != null)
            StartCoroutine(StartThrow(throwDelay, chargeMeter.ChargeNormal));
    }

    /// <summary>
    /// Needs some charge, and needs the release button unless fireWithoutReleaseButton is set. The
    /// charge is passed by value to StartThrow before ReleaseButton resets the meter, so the reset
    /// does not weaken the throw.
    /// </summary>
    public virtual void HandleReleaseButton(bool releaseButtonPressed, bool fireWithoutReleaseButton)
    {
        if (chargeMeter.ChargeNormal <= 0) return;
        if (!fireWithoutReleaseButton && !releaseButtonPressed) return;

        if (GetThrowableFromAmmo(currentAmmo) != null)
        {
            StartCoroutine(StartThrow(throwDelay, chargeMeter.ChargeNormal));

            ReleaseButton();
        }
    }

    /// <summary>
    /// On the local player, throwing is allowed again and pending Invoke calls for cooldown and
    /// model re-show are cancelled. A remote copy shows model 0.
    /// </summary>
    public virtual void OnSelect()
    {
        if(playerNetwork == null)
            playerNetwork = GetComponentInParent<Network_Player>();

        currentAmmo = GetAmmo();

        if (playerNetwork.Animator != null)
            playerNetwork.Animator.anim.SetBool("HasAmmo", currentAmmo != null);

        if (playerNetwork != null)
        {
            if (playerNetwork.IsLocalPlayer)
            {
                canThrow = true;
                hasAborted = false;
                CancelInvoke();
            }
            else if(throwableModelEnabler != null)
                throwableModelEnabler.ActivateModel(0);
        }
    }

    /// <summary>
    /// Clears IsBusy so other items work after switching away, drops the charge, cancels pending
    /// invokes and hides this component's text.
    /// </summary>
    public virtual void OnDeSelect()
    {
        if (playerNetwork == null)
            playerNetwork = GetComponentInParent<Network_Player>();

        if (playerNetwork != null && playerNetwork.IsLocalPlayer)
        {
            PlayerItemManager.IsBusy = false;
            chargeMeter.Reset();
            CancelInvoke();

            if (textManager != null && isTextShown)
            {
                textManager.HideDisplayTexts();
                isTextShown = false;
            }
        }
    }

    /// <summary>
    /// A hit entity either bounces the throwable by reflecting its velocity about the normal, when
    /// invulnerable, or carries it as a child. Without an entity, parentType decides the parent.
    /// The throwable then handles its own impact.
    /// </summary>
    private void HandleCollision(Throwable_Object throwable, Vector3 collisionPosition, Vector3 normal, ParentType parentType, Network_Entity entity)
    {
        if (throwable == null)
            return;

        if(entity != null)
        {
            if (entity.IsInvurnerable)
                throwable.ReflectVelocity(normal);
            else
                throwable.transform.SetParent(entity.transform);
        }
        else
            Helper.SetParentFromParentType(throwable.transform, parentType);

        throwable.HandleCollision(collisionPosition, normal, parentType, entity);
    }
    private IEnumerator StartThrow(float throwDelay, float chargeNormal)
    {
        yield return new WaitForSeconds(throwDelay);

        Vector3 force = Vector3.zero;

        switch (firingType)
        {
            case FiringType.TYPE_CHARGE:
                // Charge scales every axis: with chargeNormal 0.5 and throwForce (0, 2, 10), the
                // force is camera forward × 5 plus up × 1.
                force = (playerNetwork.Camera.transform.forward * (chargeNormal * throwForce.z)) +
                        (playerNetwork.Camera.transform.right * (chargeNormal * throwForce.x)) +
                        (Vector3.up * (chargeNormal * throwForce.y));
                break;
            // Click throws ignore the charge and use the full throwForce.
            case FiringType.TYPE_CLICK:
                force = (playerNetwork.Camera.transform.forward * (throwForce.z)) +
                        (playerNetwork.Camera.transform.right * (throwForce.x)) +
                        (Vector3.up * (throwForce.y));
                break;
        }

        Throwable_Object throwablePrefab = GetThrowableFromAmmo(currentAmmo);

        Message_ThrowableComponent_Throw throw_Message = new Message_ThrowableComponent_Throw(
            Messages.ThrowableComponent_Throw,
            playerNetwork.Network.NetworkIDManager,
            ObjectIndex,
            shootPoint == null ? transform.position : shootPoint.position,
            force, currentAmmo.UniqueIndex);

        // The host assigns a pickup index when the prefab uses pickups, plus a new throwable
        // index, then broadcasts and throws locally. A client only sends the request, and the host
        // throws on receiving it.
        if (Raft_Network.IsHost)
        {
            if(throwablePrefab.usePickup)
                throw_Message.throwablePickupObjectIndex = throwablePrefab.usePickup ? SaveAndLoad.GetUniqueObjectIndex() : 0;

            throw_Message.throwableIndex = ++uniqueThrowableIndex;

            playerNetwork.Network.RPC(throw_Message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

            Vector3 pos = shootPoint == null ? transform.position : shootPoint.position;
            Throw(throw_Message.throwableIndex, throw_Message.throwablePickupObjectIndex, pos, force, throwablePrefab);
        }
        else
            playerNetwork.SendP2P(throw_Message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

        // The sender's hand is released in both cases, which starts the hide and cooldown
        // handling.
        ReleaseHand();
    }

    private void Throw(uint throwableIndex, uint throwablePickupIndex, Vector3 position, Vector3 force, Throwable_Object throwablePrefab)
    {
        // Without a prefab nothing spawns and throwing is simply allowed again.
        if (throwablePrefab == null)
        {
            ResetCooldown();
            return;
        }

        if (playerNetwork == null)
            playerNetwork = GetComponentInParent<Network_Player>();

        CallThrowEvent(position, force);

        // Only the thrower's peer removes one ammo and restarts the cooldown of UseButtonCooldown
        // seconds. Any earlier pending reset is cancelled, so the latest throw sets the delay.
        if(playerNetwork.IsLocalPlayer)
        {
            playerNetwork.Inventory.RemoveItem(currentAmmo.UniqueName, 1);

            CancelInvoke("ResetCooldown");

            Invoke("ResetCooldown", currentAmmo.settings_usable.UseButtonCooldown);
        }

        // Spawned facing along the force. While the thrower stands on the raft, the throwable is
        // parented to the raft so it moves with it.
        Throwable_Object throwableNetworked = Instantiate(throwablePrefab, position, Quaternion.LookRotation(force.normalized));

        throwableNetworked.Initialize(this, throwableIndex, throwablePickupIndex, force, playerNetwork.IsLocalPlayer);

        if (playerNetwork.PersonController.HasRaftAsParent)
            throwableNetworked.transform.SetParent(GameManager.Singleton.raftTransform);

        // Tracked so later collision messages can find it by throwableIndex.
        thrownObjects.Add(throwableNetworked);
    }

    private Throwable_Object GetThrowableFromIndex(uint throwableIndex)
    {
        foreach (Throwable_Object throwable in thrownObjects)
            if (throwable.throwableIndex == throwableIndex)
                return throwable;

        return null;
    }

    /// <summary>
    /// Null when no model is mapped for the ammo or the model has no Throwable_Object.
    /// </summary>
    private Throwable_Object GetThrowableFromAmmo(Item_Base ammo)
    {
        GameObject model = throwablePrefabs.GetModelFromItem(ammo);

        if (model == null)
            return null;
        return model.GetComponent<Throwable_Object>();
    }

    /// <summary>
    /// Returns the first connected item the inventory holds at least one of, so list order sets
    /// ammo priority.
    /// </summary>
    protected Item_Base GetAmmo()
    {
        foreach(ItemModelConnection connection in throwablePrefabs.GetObjectConnections())
            if (playerNetwork.Inventory.GetItemCount(connection.item.UniqueName) > 0)
                return connection.item;

        return null;
    }

    protected virtual void ReleaseButton()
    {
        chargeMeter.Reset();
    }

    /// <summary>
    /// Blocks throwing and clears busy and charge. With hideDuringCooldown, the model is hidden and
    /// shown again after hideDelay.
    /// </summary>
    protected virtual void ReleaseHand()
    {
        canThrow = false;
        ResetThrowable();

        if (hideDuringCooldown)
        {
            if (throwableModelEnabler != null)
                throwableModelEnabler.DeActivateAllModels();

            CancelInvoke("HideModelDuringCooldown");
            Invoke("HideModelDuringCooldown", hideDelay);
        }
    }

    protected virtual void ResetThrowable()
    {
        PlayerItemManager.IsBusy = false;

        if (chargeMeter != null)
            chargeMeter.Reset();
    }

    private void ResetCooldown()
    {
        canThrow = true;
    }

    /// <summary>
    /// The local player sees the current ammo; a remote copy shows model 0 because ammo comes from
    /// the local inventory.
    /// </summary>
    private void HideModelDuringCooldown()
    {
        if (throwableModelEnabler != null)
            if (playerNetwork.IsLocalPlayer)
                throwableModelEnabler.ActivateModel(GetAmmo());
            else
                throwableModelEnabler.ActivateModel(0);
    }

    protected virtual void CallStartChargeEvent()
    {
        if (OnStartCharge != null) OnStartCharge();
    }

    protected virtual void CallThrowEvent(Vector3 position, Vector3 force)
    {
        if (OnThrow != null) OnThrow(position, force);
    }

    /// <summary>
    /// The throw case resolves the prefab from the ammo item index and returns false for unknown
    /// ammo. The host assigns indices on the message object before spawning, as StartThrow does.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        switch (msg.Type)
        {
            case Messages.ThrowableComponent_Throw:

                Message_ThrowableComponent_Throw message_throw = msg as Message_ThrowableComponent_Throw;

                Throwable_Object ammoPrefab = GetThrowableFromAmmo(ItemManager.GetItemByIndex(message_throw.ammoItemIndex));

                if (ammoPrefab == null)
                    return false;

                if (Raft_Network.IsHost)
                {
                    message_throw.throwablePickupObjectIndex = ammoPrefab.usePickup ? SaveAndLoad.GetUniqueObjectIndex() : 0;
                    message_throw.throwableIndex = ++uniqueThrowableIndex;
                }

                Throw(message_throw.throwableIndex, message_throw.throwablePickupObjectIndex, message_throw.position.Value, message_throw.force.Value, ammoPrefab);
                ReleaseHand();
                return true;

            case Messages.ThrowableComponent_Collision:

                Message_ThrowableComponent_Collision message_collision = (msg as Message_ThrowableComponent_Collision);

                Network_Entity hitEntity = null;

                // A negative index means no entity was hit.
                if (message_collision.hitEntityIndex >= 0)
                    hitEntity = NetworkIDManager.GetNetworkIDFromObjectIndex<Network_Entity>((uint)message_collision.hitEntityIndex);

                // The throwable is looked up among this component's thrown objects;
                // HandleCollision returns early when none matches.
                HandleCollision(GetThrowableFromIndex(message_collision.throwableIndex), message_collision.position.Value, message_collision.normal.Value, message_collision.parentType, hitEntity);

                return true;

            default:
                return false;
        }
    }
}
