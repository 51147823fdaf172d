/*
 * Drives a fixed anchor block whose anchor body hangs from a spring joint. Dropping lengthens the
 * joint's minimum distance each frame until the body sinks below the ocean floor or OnAnchorHit is
 * called. Weighing shortens it back to zero. Use picks between the two: weigh if at the bottom,
 * drop otherwise. In a networked game the host applies each use and sends it to the others, while
 * a client only asks the host. When the anchor settles, the host broadcasts its pose and joint
 * length so other machines copy that state, and Serialize_Create queues the same message for
 * joining players.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System;
[RequireComponent(typeof(RaycastInteractable))]
public class Anchor_Stationary : MonoBehaviour_Network, IRaycastable
{
  [SerializeField] // drag anchor prefab into this field
  private Anchor anchor;
  [SerializeField] // drag rigidbody in children into this field
  private Rigidbody anchorBody;
  [SerializeField] // drag spring joint component into this field
  private SpringJoint joint;
  [SerializeField] // drag rope into this field
  private Rope rope;
  /// <summary>
  /// dropSpeed is added to the joint's minimum distance per second while dropping, and weighSpeed
  /// is subtracted per second while weighing.
  /// </summary>
  [SerializeField] private float dropSpeed = 1f;
  [SerializeField] private float weighSpeed = 1f;
  public Animator anim;

  [SerializeField] private Transform ropeConnectionPoint;
  [SerializeField] private Transform usePoint;

  /// <summary>
  /// When set, the anchor is added to the raft's remoteAnchors, and on the host Update makes it
  /// follow EngineControls.AnchorsAreDown.
  /// </summary>
  public bool remoteControlled; //will the anchor only work if control engines exist

  //sound Event Emitters
  [SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_WeighLoop;

  [UnityEngine.SerializeField]
  [FMODUnity.EventRef]
  private string eventEmitter_SwitchUp;
  [FMODUnity.EventRef]
  [UnityEngine.SerializeField]
  private string eventEmitter_SwitchDown;
  private DisplayTextManager displayTextManager;
  private Raft raft;
  /// <summary>
  /// droppingAnchor and weighingAnchor select which per-frame update runs, and atBottom marks a
  /// settled anchor. canUse is cleared by Use and set again only when a drop settles or a weigh
  /// finishes, or when a create message arrives.
  /// </summary>
  private bool atBottom;
  private bool droppingAnchor;
  private bool weighingAnchor;
  private bool canUse = true;
  private Raft_Network network;
  /// <summary>
  /// Set only in OnBlockPlaced. Until then Update returns early and OnDestroy skips unsubscribing
  /// and the raft bookkeeping.
  /// </summary>
  private bool hasBeenPlaced = false;
  public bool AtBottom
  {
    get{ return atBottom; }
    set{ atBottom = value; }
  }
  public bool CanUse
  {
    get{ return canUse; }
    set{ canUse = value; }
  }
  public bool DroppingAnchor
  {
    get{ return droppingAnchor; }
    set{ droppingAnchor = value; }
  }
  /// <summary> Minimum distance of the spring joint on the gameobject </summary>
  public float JointDistance
  {
    get{ return joint.minDistance; }
    set{ joint.minDistance = value; }
  }
  /// <summary> Reference to the rope of this anchor </summary>
  public Rope Rope
  {
    get{ return rope; }
  }
  public Transform RopeConnectionPoint
  {
    get{ return ropeConnectionPoint; }
  }
  private void Start()
  {
    displayTextManager = ComponentManager<DisplayTextManager>.Value;
    network = ComponentManager<Raft_Network>.Value;
    raft = ComponentManager<Raft>.Value;
  }
  /// <summary> Sets up most of the anchors funcitonality, including assigning parents, registering remote controlled anchors on the raft, and dropping the anchor </summary>
  public void OnBlockPlaced()
  {
    WorldShiftManager.OnWorldShift += OnWorldShift;
    hasBeenPlaced = true;
    rope.autoTileMaterial = true;
    // Moving the body up to the block's parent lets it move independently instead of being carried
    // as a child of this object.
    anchorBody.transform.SetParent(transform.parent);
    if(remoteControlled)
    {
      if(raft == null)
        raft = ComponentManager<Raft>.Value;
      raft.remoteAnchors.Add(this);
    }
    // If engine controls exist and their anchor switch is already down, a newly placed anchor
    // drops at once to match, whether or not it is remote controlled.
    if(EngineControls.AllEngineControls.Count > 0)
    {
      if(EngineControls.AnchorsAreDown)
        DropAnchor();
    }
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    if(!hasBeenPlaced)
      return;
    WorldShiftManager.OnWorldShift -= OnWorldShift;
    eventEmitter_WeighLoop.Stop();
    if(network == null)
      network = ComponentManager<Raft_Network>.Value;
    if(raft == null)
      raft = ComponentManager<Raft>.Value;
    // A dropping or settled anchor was registered with the raft, so it is removed once here. A
    // weighing anchor already did this in WeighAnchor.
    if(atBottom || droppingAnchor)
    {
      if(raft != null)
        raft.RemoveAnchor(1);
    }
    if(remoteControlled && raft != null && raft.remoteAnchors.Contains(this))
      raft.remoteAnchors.Remove(this);
    // The body was reparented away from this object, so it has to be destroyed separately.
    if(anchorBody != null)
      Destroy(anchorBody.gameObject);
  }
  private void Update()
  {
    if(!hasBeenPlaced)
      return;
    if(droppingAnchor)
      DroppingUpdate();
    if(weighingAnchor)
      WeighUpdate();
    // Host only: an idle remote-controlled anchor whose state disagrees with the engine switch
    // tells the other players to use it and then uses it locally. For example, the switch is down
    // but the anchor is not at the bottom. Because Use clears CanUse, this fires once per switch
    // change rather than every frame.
    if(Raft_Network.IsHost && remoteControlled && CanUse)
    {
      if(EngineControls.AllEngineControls.Count > 0 && EngineControls.AnchorsAreDown != AtBottom)
      {
        network.RPC(new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        Use();
      }
    }
    // update rope
    rope.SetPosition(0, anchorBody.transform);
    rope.SetPosition(1, ropeConnectionPoint);
  }
  public Transform GetAnchorTransform()
  {
    return anchorBody.transform;
  }
    public Rigidbody GetAnchorBody()
  {
    return anchorBody;
  }
  public Anchor GetAnchor()
  {
    return anchor;
  }
  /// <summary>
  /// Clearing CanUse blocks both interaction and the host's engine sync from starting another
  /// toggle until the current motion ends.
  /// </summary>
  private void Use()
  {
    CanUse = false;
    if(atBottom)
    {
      WeighAnchor();
      return;
    }
    DropAnchor();
  }
  private void DroppingUpdate()
  {
    // Animation speed follows the remaining gap, dist * 0.1 capped at minSpeed (2). A 5 m gap
    // gives 0.5 with sound 0.25, and any gap of 20 m or more gives 2 with sound 1.
    float dist = Vector3.Distance(ropeConnectionPoint.position, anchorBody.position);
    float minSpeed = 2f;
    float speed = Mathf.Clamp(dist * 0.1f, 0f, minSpeed);
    SetAnimSpeed(speed, speed / minSpeed);
    // The joint slack keeps growing until OnAnchorHit clears droppingAnchor.
    joint.minDistance += dropSpeed * Time.deltaTime;

    // check for flooring, if has reached end of world
    if(anchorBody.position.y < GameManager.OceanBottom)
      OnAnchorHit();
  }
  private void WeighUpdate()
  {
    // The length shrinks by weighSpeed per second, and the step that reaches zero ends the weigh,
    // re-enables use and stops the loop sound. With weighSpeed 1, a 3 m joint takes about three
    // seconds.
    if(joint.minDistance > 0)
    {
      joint.minDistance -= weighSpeed * Time.deltaTime;
      if(joint.minDistance <= 0)
      {
        weighingAnchor = false;
        CanUse = true;
        atBottom = false;
        SetAnimSpeed(0f, 0f);
      }
    }
  }
  private void DropAnchor()
  {
    if(raft == null)
      raft = ComponentManager<Raft>.Value;
    if(Raft_Network.IsHost) // only the host registers the anchor on the raft
    {
      raft.AddAnchor(true, gameObject);
    }
    // Clearing weighingAnchor keeps the two per-frame updates from running together if a drop
    // starts during a weigh.
    weighingAnchor = false;
    droppingAnchor = true;
    // While dropping, the body is parented to the raft, so it travels with the raft until it
    // settles.
    anchorBody.transform.SetParent(raft.transform);
    SetAnimSpeed(0f, 0f);
    if(remoteControlled)
    {
      anim.SetBool("Up", false);
      // The switch sound plays only when an event path is set.
      if(eventEmitter_SwitchDown != string.Empty)
        FMODUnity.RuntimeManager.PlayOneShot(eventEmitter_SwitchDown, usePoint.position);
    }
  }
  private void WeighAnchor()
  {
    if(raft == null)
      raft = ComponentManager<Raft>.Value;
    raft.RemoveAnchor(1);
    weighingAnchor = true;
    atBottom = false;
    droppingAnchor = false;
    // A settled body was made kinematic, so it is made physical again so the shrinking joint can
    // pull it up. It is then returned under the block's parent.
    anchorBody.isKinematic = false;
    anchorBody.transform.SetParent(transform.parent);
    // A negative speed plays the winch animation backwards, with the loop sound at quarter
    // velocity.
    SetAnimSpeed(-0.5f, 0.25f);
    if(remoteControlled)
    {
      anim.SetBool("Up", true);
      if(eventEmitter_SwitchUp != string.Empty)
        FMODUnity.RuntimeManager.PlayOneShot(eventEmitter_SwitchUp, usePoint.position);
    }
  }
  private void SetAnimSpeed(float animSpeed, float soundSpeed)
  {
    anim.SetFloat("Speed", animSpeed);
    eventEmitter_WeighLoop.SetParameter("velocity", soundSpeed);
    // The loop is stopped at sound speed zero and started when the speed is positive, so repeated
    // calls with the same value don't restart it.
    if(soundSpeed == 0f && eventEmitter_WeighLoop.IsPlaying())
    {
      eventEmitter_WeighLoop.Stop();
    }
    else if(soundSpeed > 0f && !eventEmitter_WeighLoop.IsPlaying())
    {
      eventEmitter_WeighLoop.Play();
    }
  }
  /// <summary>Called from <see cref="Anchor"/> when this anchor hits the ground or raft (f.ex. if player hooks to stone). </summary>
  public void OnAnchorHit()
  {
    // Only an anchor that is still dropping settles, so hits while weighing or already at the
    // bottom change nothing. A settled body becomes kinematic and unparented, so it stays put in
    // world space.
    bool before = AtBottom;
    if(!atBottom && droppingAnchor)
    {
      SetAnimSpeed(0f, 0f);
      droppingAnchor = false;
      anchorBody.isKinematic = true;
      anchorBody.transform.SetParent(null);
      canUse = true;
      atBottom = true;
    }
    // Only a real change of state is broadcast, and only by the host. The message carries the pose
    // and joint length.
    if(before != AtBottom && network != null)
    {
      if(Raft_Network.IsHost)
      {
        network.RPC(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, this, anchorBody.transform, atBottom, this.joint.minDistance), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
      }
    }
  }
  /// <summary>
  /// Only an unparented, settled body lives in world space, so only then is it moved back by the
  /// shift.
  /// </summary>
  private void OnWorldShift(Vector3 shift)
  {
    if(anchorBody != null && anchorBody.transform.parent == null)
      anchorBody.transform.position -= shift;
  }
  public override RGD Serialize_Save()
  {
    return new RGD_AnchorStationary(RGDType.Block_AnchorStationary, GetComponent<Block>(), this);
  }
  public override void Serialize_Create()
  {
    // Joining players get state only for a settled anchor. A drop or weigh in progress is not
    // replayed.
    if(atBottom)
      AddMessage(new Message_StationaryAnchorCreate(Messages.StationaryAnchorCreate, this, anchorBody.transform, true, joint.minDistance));
  }
  public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
  {
    switch (msg.Type)
    {
    case Messages.StationaryAnchorUse:
      // The host rejects a use request while the anchor is mid-motion. Clients apply the host's
      // use message without this check.
      if(Raft_Network.IsHost)
      {
        if(!canUse)
          return false;
      }
      Use();
      return true;
    case Messages.StationaryAnchorCreate:
      Message_StationaryAnchorCreate create = msg as Message_StationaryAnchorCreate;
      // Copies OnAnchorHit's settled state from the sender's pose and joint length. It then
      // registers with the raft, because DropAnchor does that only on the host. A message with
      // atBottom false does nothing.
      if(create.atBottom)
      {
        SetAnimSpeed(0f, 0f);
        atBottom = true;
        canUse = true;
        droppingAnchor = false;
        anchorBody.isKinematic = true;
        anchorBody.transform.SetParent(null);
        anchorBody.transform.position = create.Position;
        anchorBody.transform.eulerAngles = create.Rotation;
        rope.SetPosition(0, anchorBody.transform);
        rope.SetPosition(1, ropeConnectionPoint);
        joint.minDistance = create.jointDistance;
        if(raft == null)
          raft = ComponentManager<Raft>.Value;
        if(raft != null)
          raft.AddAnchor(true, gameObject);
        else
          Debug.LogError("Null, Stationary anchor deserialize 'raft' reference is null");
      }
      break;
    }
    return false;
  }
  public void OnIsRayed()
  {
    if(CanUse && Helper.LocalPlayerIsWithinDistance(usePoint.position, Player.UseDistance))
    {
      if(remoteControlled)
      {
        // Remote-controlled anchors defer to engine controls whenever any exist, showing a notice
        // instead of the prompt.
        if(EngineControls.AllEngineControls.Count > 0)
        {
          displayTextManager.ShowText(Helper.GetTerm("Game/ControlledViaEngineControls", false), 0, true, 0);
          return;
        }
      }
        
      string hintText = atBottom ? "Game/WeighAnchor" : "Game/DropAnchor";
      displayTextManager.ShowText(Helper.GetTerm(hintText, true), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
      if(MyInput.GetButtonDown("Interact"))
      {
        // The host applies the use and tells the others. A client only sends the request to the
        // host, which checks canUse in Deserialize.
        if(Raft_Network.IsHost)
        {
          network.RPC(new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
          Use();
        }
        else
        {
          network.SendP2P(network.HostID, new Message_NetworkBehaviour(Messages.StationaryAnchorUse, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
          
      }
    }
    else
    {
      displayTextManager.HideDisplayTexts();
    }
  }
  public void OnRayEnter() {}

  void IRaycastable.OnRayExit()
  {
    displayTextManager.HideDisplayTexts();
  }
}
/// <summary>
/// Network message for a settled anchor: state, joint length, and world position and Euler angles
/// stored as six floats that the properties rebuild into vectors.
/// </summary>
[System.Serializable]
public class Message_StationaryAnchorCreate : Message_NetworkBehaviour
{
  public bool atBottom;
  public float jointDistance;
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
  public Message_StationaryAnchorCreate(Messages type, MonoBehaviour_Network behaviour, Transform anchor, bool atBottom, float jointDistance)  : base(type, behaviour)
  {
    Position = anchor.position;
    Rotation = anchor.eulerAngles;
    this.atBottom = atBottom;
    this.jointDistance = jointDistance;
  }
}
