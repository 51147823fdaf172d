/*
 * Manages a stand for a throwable anchor that a player can pick up, carry, throw and that the
 * stand then tracks. Connecting hides the stand's pickup model and puts the hook in the player's
 * hand. The rope runs from the hand to the stand until the player throws or disconnects with the
 * right mouse button. After a throw, the host marks the stand fully anchored once the anchor hits
 * something or sinks below the ocean floor. It then registers the stand with the raft and
 * broadcasts the pose. Receivers, including joining players through Serialize_Create, swap the
 * flying anchor for the pickup model placed at that pose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
public class Anchor_Throwable_Stand : MonoBehaviour_Network
{
  public Block block;
  [SerializeField] private GameObject pickupModel;
  [SerializeField] private Item_Base usableItemOnPickup;
  [SerializeField] private Rope rope;
  [SerializeField] private Transform ropeConnectionTransform;
  /// <summary>
  /// Static, so every stand shares one raft reference, refreshed in each Start.
  /// </summary>
  private static Raft raft;
  /// <summary>
  /// Set while a player holds this stand's anchor. The link counts only while that component's
  /// anchor_stand still points back here (see IsConnected).
  /// </summary>
  private Anchor_Throwable anchor_Throwable;
  /// <summary>
  /// The anchor in flight or landed on the machine that threw it. A create message destroys it and
  /// uses the pickup model instead.
  /// </summary>
  private Anchor thrownAnchor;
  private bool fullyAnchored;
  private bool hasThrownAnchor;
  private bool hasBeenPlaced = false;
  /// <summary>
  /// What the local player held before picking up the anchor, restored after a throw or a
  /// disconnect.
  /// </summary>
  private Item_Base previousItemInHand;
  private Raft_Network network;
  private Network_Player playerNetwork;
  public GameObject PickupModel
  {
    get{ return pickupModel; }
  }
  public Rope Rope
  {
    get{ return rope; }
  }
  public Transform RopeConnectionTransform
  {
    get{ return ropeConnectionTransform; }
  }
  public bool FullyAnchored
  {
    get{ return fullyAnchored; }
    set{ fullyAnchored = value; }
  }
  public bool HasThrownAnchor
  {
    get{ return hasThrownAnchor; }
    set{ hasThrownAnchor = value; }
  }
  private void Start()
  {
    block = GetComponent<Block>();
    raft = ComponentManager<Raft>.Value;
    network = ComponentManager<Raft_Network>.Value;
    WorldShiftManager.OnWorldShift += OnWorldShift;
  }
  private void Update()
  {
    // Once anchored, nothing else runs each frame. The rope only needs to be visible again, since
    // a disconnect or an in-air message may have hidden it.
    if(FullyAnchored)
    {
      if(!rope.gameObject.activeInHierarchy)
        rope.gameObject.SetActive(true);
      return;
    }
    SetRopePositionAndLayer();

    if(IsConnected())
    {
      // LMB only sets the throw animation flag here.
      if(MyInput.GetButtonDown("LMB"))
      {
        playerNetwork.Animator.anim.SetBool("HookThrow", true);
      }
      else if(MyInput.GetButtonDown("RMB") && !MyInput.GetButton("LMB")) //the player can't be throwing to disconnect
      {
        // Same pattern as elsewhere: the host applies the disconnect and tells the others, while a
        // client asks the host.
        if(Raft_Network.IsHost)
        {
          network.RPC(new Message_NetworkBehaviour(Messages.DisconnectThrowableAnchorStand, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
          DisconnectThrowableWithStand();
        }
        else
        {
          network.SendP2P(network.HostID, new Message_NetworkBehaviour(Messages.DisconnectThrowableAnchorStand, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
      }
    }
    else if(thrownAnchor != null && !FullyAnchored && thrownAnchor.transform.position.y < GameManager.OceanBottom)
    {
      OnAnchorHit();
    }
  }
  protected override void OnDestroy()
  {
    base.OnDestroy();
    // An anchored stand was registered with the raft, so it is removed once if either its thrown
    // anchor or its pickup model still exists.
    if(fullyAnchored)
    {
      if(thrownAnchor != null)
        raft.RemoveAnchor(1);
      else if(PickupModel != null)
        raft.RemoveAnchor(1);
    }
    // Disconnecting does nothing unless a player holds the anchor. Otherwise it restores that
    // player's item and busy state.
    DisconnectThrowableWithStand();
    // The thrown anchor or the world-placed pickup model is not a child of this block, so it is
    // destroyed explicitly.
    if(thrownAnchor != null)
      Destroy(thrownAnchor.gameObject);
    else if(fullyAnchored)
      Destroy(PickupModel.gameObject);
    WorldShiftManager.OnWorldShift -= OnWorldShift;
  }
  private void OnBlockPlaced()
  {
    rope.autoTileMaterial = true;
  }
  public bool IsBusy()
  {
    return anchor_Throwable != null;
  }
  public void OnThrowableThrow(Anchor thrownAnchor)
  {
    // Once thrown, the block returns no item and cannot be removed.
    block.itemToReturnOnDestroy = null;
    block.canBeRemoved = false;
    this.thrownAnchor = thrownAnchor;
    this.thrownAnchor.SetReciever(transform);
    this.thrownAnchor.transform.SetParent(null);
    this.thrownAnchor.gameObject.SetLayerSafe(LayerMask.GetMask("Anchor"));
    HasThrownAnchor = true;
    playerNetwork.Animator.anim.SetBool("HookThrow", false);
    playerNetwork.Animator.anim.SetBool("HookInHand", false);
    // Only the thrower's own machine clears the held item and reselects the previous one after a
    // half-second wait.
    if(playerNetwork.IsLocalPlayer)
    {
      playerNetwork.PlayerItemManager.SelectUsable(null);
      StartCoroutine(ReselectItem(0.5f));
    }
  }
  /// <summary>
  /// After the wait, each reference is null-checked before restoring the previous item, reselecting
  /// the hotbar slot and releasing the busy flag set on pickup.
  /// </summary>
  private IEnumerator ReselectItem(float timeDelay)
  {
    yield return new WaitForSeconds(timeDelay);
    if(playerNetwork != null)
    {
      if(playerNetwork.PlayerItemManager != null)
        playerNetwork.PlayerItemManager.SelectUsable(previousItemInHand);
      if(playerNetwork.Inventory != null)
        playerNetwork.Inventory.hotbar.ReselectCurrentSlot();
      if(playerNetwork.IsLocalPlayer)
        PlayerItemManager.IsBusy = false;
    }
  }
  public void OnAnchorHit()
  {
    // Only the host decides the landing. It freezes the anchor, broadcasts its pose so others use
    // the pickup model instead, and registers the stand with the raft. Clients ignore the call and
    // wait for the message.
    if(!FullyAnchored && Raft_Network.IsHost)
    {
      thrownAnchor.GetComponent<Rigidbody>().isKinematic = true;
      fullyAnchored = true;
      network.RPC(new Message_ThrowableStandCreate(Messages.ThrowableStandCreate, this, thrownAnchor.transform), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
      raft.AddAnchor(true, gameObject);
    }
  }
  public void DestroyStand()
  {
    BlockCreator.RemoveBlockNetwork(GetComponentInParent<Block>(), null, true);
  }
  /// <summary>
  /// Connects this stand with the throwable anchor of the given player
  /// </summary>
  public bool ConnectStandWithThrowable(Network_Player player)
  {
    // Returns false without changes if this player is already recorded or any player is connected,
    // so Deserialize can report the failure.
    if(playerNetwork == player)
      return false;
    if(IsConnected())
      return false;
    block.canBeRemoved = false;
    pickupModel.SetActive(false);
    // Links both ways. The player's throwable points at this stand, which is what IsConnected
    // checks.
    anchor_Throwable = player.GetComponentInChildren<Anchor_Throwable>();
    anchor_Throwable.anchor_stand = this;
		playerNetwork = player;
    playerNetwork.Animator.SetAnimation(PlayerAnimation.Index_2_Hook, false);
    // Only on the local player's machine: remember the held item, equip the usable item, show the
    // hook in hand and mark the item manager busy.
    if(player.IsLocalPlayer)
    {
      previousItemInHand = playerNetwork.PlayerItemManager.useItemController.GetCurrentItemInHand();
      playerNetwork.PlayerItemManager.SelectUsable(usableItemOnPickup);
      playerNetwork.Animator.anim.SetBool("HookInHand", true);
      PlayerItemManager.IsBusy = true;
    }
    return true;
  }
  public void DisconnectThrowableWithStand()
  {
    // Does nothing unless connected, so OnDestroy can call it unconditionally.
    if(!IsConnected())
      return;
    if(block != null)
      block.canBeRemoved = true;
    anchor_Throwable.anchor_stand = null;
    pickupModel.SetActive(true);
    if(playerNetwork.IsLocalPlayer)
    {
      playerNetwork.Animator.anim.SetBool("HookInHand", false);
      playerNetwork.PlayerItemManager.SelectUsable(previousItemInHand);
      PlayerItemManager.IsBusy = false;
    }
    rope.ResetParent();
    rope.gameObject.SetActive(false);
    playerNetwork = null;
    anchor_Throwable = null;
  }
  public Transform GetThrownAnchor()
  {
    // After a create message the thrown anchor is gone and the pickup model takes its place.
    if(FullyAnchored && thrownAnchor == null)
    {
      return PickupModel.transform;
    }
    return thrownAnchor.transform;
  }
  public Anchor GetAnchor()
  {
    return thrownAnchor;
  }
  private void SetRopePositionAndLayer()
  {
    // There are three rope modes. While held, the rope runs from hand to stand. After a throw, it
    // runs from the anchor to the stand's fixed point. When idle, it runs from the stand to the
    // pickup model. In first person, the local player's hand end is passed through
    // WorldPointToFOVPointLocal.
    if(IsConnected())
    {
      if(playerNetwork.IsLocalPlayer && playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel == false)
      {
        rope.SetPosition(0, anchor_Throwable.anchorParent, Helper.WorldPointToFOVPointLocal(anchor_Throwable.anchorParent.position, anchor_Throwable.anchorParent));
        rope.SetPosition(1, RopeConnectionTransform);
      }
      else
      {
        rope.SetPosition(0, anchor_Throwable.anchorParent);
        rope.SetPosition(1, RopeConnectionTransform);
      }
    }
    else if(thrownAnchor != null)
    {
      rope.SetPosition(0, thrownAnchor.transform);
      rope.SetPosition(1, ropeConnectionTransform.position, false);
    }
    else
    {
      rope.ResetParent();
      rope.SetPosition(0, ropeConnectionTransform.position, false);
      rope.SetPosition(1, PickupModel.transform.position, false);
    }
  }
  private bool IsConnected()
  {
    if(anchor_Throwable == null)
      return false;
    return anchor_Throwable.anchor_stand == this;
  }
  /// <summary>
  /// The thrown anchor and the world-placed pickup model are unparented, so they are moved back by
  /// the shift to stay put.
  /// </summary>
  private void OnWorldShift(Vector3 shift)
  {
    if(thrownAnchor != null)
      thrownAnchor.transform.position -= shift;
    else if(FullyAnchored)
      PickupModel.transform.position -= shift;
  }
  public override RGD Serialize_Save()
  {
    return new RGD_AnchorThrowable(RGDType.Block_AnchorThrowable, GetComponent<Block>(), this);
  }
  public override void Serialize_Create()
  {
    // Joining players get the landed pose from whichever of thrown anchor or pickup model exists.
    // If someone holds the anchor, they also get that player's Steam ID so the connection is
    // rebuilt.
    if(HasThrownAnchor && FullyAnchored)
    {
      Transform anchor = thrownAnchor == null ? PickupModel.transform : thrownAnchor.transform;
      AddMessage(new Message_ThrowableStandCreate(Messages.ThrowableStandCreate, this, anchor));
    }
    if(IsConnected())
    {
      AddMessage(new Message_NetworkBehaviour_SteamID(Messages.ConnectThrowableAnchorStand, this, network.GetIDFromPlayer(playerNetwork)));
    }
  }
  public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
  {
    switch (msg.Type)
    {
    // Hides the pickup model and rope while the anchor is in the air on the sender's side.
    case Messages.ThrowableStandCreateInAir:
      pickupModel.SetActive(false);
      rope.gameObject.SetActive(false);
      return false;
    case Messages.ThrowableStandCreate:
      // The received pose replaces any local flying anchor. The unparented pickup model placed at
      // that pose becomes the anchor, and the stand registers with the raft.
      if(thrownAnchor != null)
        Destroy(thrownAnchor.gameObject);
      Message_ThrowableStandCreate createMessage = msg as Message_ThrowableStandCreate;
      pickupModel.SetActive(true);
      pickupModel.transform.SetParent(null);
      pickupModel.transform.position = createMessage.Position;
      pickupModel.transform.eulerAngles = createMessage.Rotation;
      fullyAnchored = true;
      if(block == null)
        block = GetComponent<Block>();
      // stop the anchor from being destroyed while in the water
      if(block != null)
        block.canBeRemoved = false;
      rope.SetPosition(0, ropeConnectionTransform);
      rope.SetPosition(1, pickupModel.transform);
      if(raft == null)
        raft = ComponentManager<Raft>.Value;
      raft.AddAnchor(true, gameObject);
      return false;
    case Messages.ConnectThrowableAnchorStand:
      Message_NetworkBehaviour_SteamID connectMessage = msg as Message_NetworkBehaviour_SteamID;
      // Returns whether the connection succeeded.
      return ConnectStandWithThrowable(network.GetPlayerFromID(connectMessage.SteamID));
    case Messages.DisconnectThrowableAnchorStand:
      DisconnectThrowableWithStand();
      return true;
    }
    return false;
  }
}
/// <summary>
/// Network message carrying only a landed anchor's world position and Euler angles, stored as six
/// floats.
/// </summary>
[System.Serializable]
public class Message_ThrowableStandCreate : Message_NetworkBehaviour
{
  [SerializeField] private float xPos;
  [SerializeField] private float yPos;
  [SerializeField] private float zPos;
  [SerializeField] private float xRot;
  [SerializeField] private float yRot;
  [SerializeField] private float zRot;
  public Vector3 Position
  {
    get{ return new Vector3(xPos, yPos, zPos); }
    set
    {
      xPos = value.x;
      yPos = value.y;
      zPos = value.z;
    }
  }
  public Vector3 Rotation
  {
    get{ return new Vector3(xRot, yRot, zRot); }
    set
    {
      xRot = value.x;
      yRot = value.y;
      zRot = value.z;
    }
  }
  public Message_ThrowableStandCreate(Messages type, MonoBehaviour_Network behaviour, Transform anchor)  : base(type, behaviour)
  {
    Position = anchor.position;
    Rotation = anchor.eulerAngles;
  }
}
