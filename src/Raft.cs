/*
 * Drives the raft's movement, anchoring and idle sound. On the host, FixedUpdate pushes the
 * physics body with drift, sail or motor force and steering torque, or pulls it back toward an
 * anchor point, and Update lets the visible transform trail the body. On clients, Update eases
 * toward the position and yaw received through SetNetworkProperties. A mode flag that keeps the
 * raft always anchored skips both paths and pins it in place. World shifts move the body, the
 * anchor point and related scene objects together, and block placement and velocity feed
 * parameters of the idle sound emitter.
 */
using UnityEngine;
using System.Collections.Generic;
using FMODUnity;

public class Raft : MonoBehaviour
{
    public float velocityLimit = 1.5f;

    [Space(10)] 
    [Tooltip("Max speed for the rigidbodys velocity")]
    public float maxVelocity = 5;
    [Tooltip("Max speed for waterdrift, sail, motorwheels etc")]
    public float maxSpeed = 1.5f;
    
    [SerializeField] private float currentMovementSpeed = 1;
    public float waterDriftSpeed = 1.5f;
    public float accelerationSpeed = 2;
    public float deAccelerationSpeed = 1;
    
    public float maxSteeringTorque = 100;

    [SerializeField] private Rigidbody body;
    [SerializeField] private Buoyancy buoyancy;
    [SerializeField] private StudioEventEmitter eventEmitter_idle; 
    [SerializeField] [EventRef] private string eventRef_anchored = string.Empty;
    
    /// <summary>
    /// Static and shared by all instances. Update rewrites it each frame as the horizontal part of
    /// the body's travel since previousPosition, so after y is zeroed its length can be below 1.
    /// </summary>
    public static Vector3 direction = new Vector3(0, 0, 1);
    
    private int _anchorCount;
    private float speed = 0;

    public bool IsAnchored => AnchorCount > 0;
    public int AnchorCount
    {
        get => _anchorCount;
        // Clamping keeps the count at zero or above, so removing more anchors than were added
        // leaves it at 0 rather than negative.
        private set => _anchorCount = Mathf.Clamp(value, 0, int.MaxValue);
    }
    public Vector3 Velocity => body.velocity;
    public Vector3 VelocityDirection => body.transform.InverseTransformDirection(Velocity);
    
    public bool Moving
    {
        get
        {
            // On the host, or with no network, the squared body speed is compared with
            // velocityLimit: speed 1.3 gives 1.69, which is above 1.5. Clients compare the last
            // received velocity instead.
            if (network == null || Raft_Network.IsHost)
                return Velocity.sqrMagnitude > velocityLimit;
            else
                return networkVelocity > velocityLimit;
        }
    }
    
    [SerializeField] private float networkLerpSpeed = 5;
    [SerializeField] private float maxDistanceFromAnchorPoint = 5;
    [SerializeField] public BlockCollisionConsolidator blockCollisionConsolidator;

    private Raft_Network network;
    private Vector3 networkPosition;
    private float networkYRot;
    private float networkVelocity;
    private Network_Player localPlayer;
    private Vector3 previousPosition;
    public List<Anchor_Stationary> remoteAnchors = new List<Anchor_Stationary>();

    
    private void Awake()
    {
        ComponentManager<Raft>.Value = this;
    }

    private void Start()
    {
        SaveAndLoad.LoadComplete += OnLoadComplete;
        WorldShiftManager.OnWorldShift += OnWorldShift;

        network = ComponentManager<Raft_Network>.Value;
        // May be null this early; Update keeps asking until a local player exists.
        localPlayer = network.GetLocalPlayer();

        BlockCreator.PlaceBlockCallStack += BlockCreator_PlaceBlockCallStack;

        eventEmitter_idle.Play();
        // After three seconds, the always-anchored mode places the raft at height 0.4 at its
        // current X and Z.
        Invoke(nameof(LateStart), 3);
    }

    private void LateStart()
    {
        if (GameModeValueManager.GetCurrentGameModeValue().raftSpecificVariables.isRaftAlwaysAnchored)
        {
            creativeTargetPos = new Vector3(transform.position.x, 0.4f, transform.position.z);
            transform.localPosition = creativeTargetPos;
        }
    }
    private void OnDestroy()
    {
        eventEmitter_idle.Stop();

        WorldShiftManager.OnWorldShift -= OnWorldShift;
        SaveAndLoad.LoadComplete -= OnLoadComplete;
        BlockCreator.PlaceBlockCallStack -= BlockCreator_PlaceBlockCallStack;
    }


    private Vector3 anchorPosition;
    private Vector3 creativeTargetPos;
    private Vector3 moveDirection;
    
    private void Update()
    {
        if (GameModeValueManager.GetCurrentGameModeValue().raftSpecificVariables.isRaftAlwaysAnchored)
        {
            // Pins the raft: any drift of 0.2 or more from the target snaps it back, and the rest
            // of Update is skipped.
            if (Vector3.Distance(transform.position, creativeTargetPos) >= 0.2f)
            {
                transform.localPosition = creativeTargetPos;
            }
            return;
        }

        // Nothing moves until the world has arrived from the host or a new game has begun.
        if (!Raft_Network.WorldHasBeenRecieved && !GameManager.IsInNewGame)
            return;

        direction = body.transform.position - previousPosition;
        direction = direction.normalized;
        direction.y = 0;

        if (!Raft_Network.IsHost)
        {
            // On clients, position and yaw ease toward the last network values at
            // networkLerpSpeed, with height taken from the buoyancy centre. LerpAngle takes the
            // short way round, so going from 350 to 10 degrees passes through 0.
            Vector3 pos = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * networkLerpSpeed);
            pos.y = buoyancy.CenterPointY;
            Vector3 euler = new Vector3(0, Mathf.LerpAngle(transform.eulerAngles.y, networkYRot, Time.deltaTime * networkLerpSpeed ), 0);

            previousPosition = body.transform.position;

            transform.SetPositionAndRotation(pos, Quaternion.Euler(euler));
            // Moves the body onto the smoothed transform so the physics object stays where the
            // raft is shown.
            body.transform.SetPositionAndRotation(transform.position, transform.rotation);
        }
        else
        {
            // ControlSpeed ramps the speed that FixedUpdate uses for the drift force.
            ControlSpeed();
            // The visible transform trails the body at a rate of 5 scaled by frame time and takes
            // only its yaw, leaving tilt to the buoyancy pivot.
            Vector3 boatPos = Vector3.Lerp(transform.position, body.transform.position, Time.deltaTime * 5f);
            transform.SetPositionAndRotation(boatPos, Quaternion.Euler(0, body.transform.eulerAngles.y, 0));
        }

        eventEmitter_idle.SetParameter("roughness", WaterRoughnessManager.Roughness);

        if (localPlayer == null)
        {
            localPlayer = network.GetLocalPlayer();
            return;
        }
        
        // While the player rides the raft, the emitter follows the player at water level (y 0).
        // Otherwise it sits on the foundation nearest the player, or at the raft's origin if none
        // is found.
        if (localPlayer.PersonController.HasRaftAsParent)
        {
            if (eventEmitter_idle.transform.parent != localPlayer.transform)
                eventEmitter_idle.transform.SetParent(localPlayer.transform);
            
            Vector3 pos = localPlayer.transform.position;
            pos.y = 0;
            eventEmitter_idle.transform.position = pos;
        }
        else
        {
            if (eventEmitter_idle.transform.parent != transform)
                eventEmitter_idle.transform.SetParent(transform);
            
            // if player stands on block use that to override the position. 
            Block closestBlock = BlockCreator.ClosestFoundationToPosition(localPlayer.transform.position, false);
            if (closestBlock != null)
                eventEmitter_idle.transform.position = closestBlock.transform.position;
            else
            {
                if (eventEmitter_idle.transform.localPosition != Vector3.zero)
                    eventEmitter_idle.transform.localPosition = Vector3.zero;
            }
        }
    }

    private void FixedUpdate()
    {
        // Physics is applied only by the host; clients receive its result through network
        // messages.
        if (!Raft_Network.IsHost)
            return;

        if (GameModeValueManager.GetCurrentGameModeValue().raftSpecificVariables.isRaftAlwaysAnchored)
            return;

        if (!Raft_Network.WorldHasBeenRecieved && !GameManager.IsInNewGame)
            return;

        if (!IsAnchored)
        {
            // speed is the drift speed ramped in Update; it only falls back toward zero while
            // anchored.
            if (speed != 0)
            {
                // World-space forward is the base drift direction; sails add to it and a motor
                // replaces it.
                moveDirection = Vector3.forward;

                bool hasMotorMakingPower = RaftVelocityManager.MotorDirection != Vector3.zero;

                if (!hasMotorMakingPower)
                {
                    List<Sail> sails = Sail.AllSails;
                    Vector3 sumSailDir = Vector3.zero;

                    for (int i = 0; i < sails.Count; i++)
                    {
                        Sail sail = sails[i];
                        if (sail.open)
                        {
                            sumSailDir += sail.GetNormalizedDirection();
                        }
                    }
                    
                    // A sail sum pointing backward is limited. If it is mostly sideways (|x| above
                    // 0.7), all forward and backward parts are dropped; otherwise the backward
                    // part is fixed at -0.8. Example: one sail at (0,0,-1) gives (0,0,-0.8) and a
                    // move direction of (0,0,0.2); one sail at (0.8,0,-0.6) gives (0.8,0,0).
                    if (sumSailDir.z < 0)
                    {
                        if (Mathf.Abs(sumSailDir.x) > 0.7)
                        {
                            sumSailDir.z = 0;
                            moveDirection.z = 0;
                        }
                        else
                            sumSailDir.z = -0.8f;
                    }

                    moveDirection += sumSailDir;
                }
                else
                {
                    moveDirection = RaftVelocityManager.MotorDirection;
                }

                // Drift speed is the default. A motor uses its own speed, halved for a weak wheel
                // weight and never below drift speed, and the result is then capped at maxSpeed.
                // Example: motorSpeed 2, weak, with drift 1.5, gives 1, which is raised to 1.5.
                currentMovementSpeed = speed;

                if (hasMotorMakingPower)
                {
                    currentMovementSpeed = RaftVelocityManager.motorSpeed;

                    if (RaftVelocityManager.MotorWheelWeightStrength == MotorWheel.WeightStrength.Weak)
                    {
                        currentMovementSpeed *= 0.5f;
                    }

                    if (currentMovementSpeed < speed)
                        currentMovementSpeed = speed;
                }

                if (speed != 0)
                {
                    if (currentMovementSpeed > maxSpeed)
                        currentMovementSpeed = maxSpeed;

                    // Clamping keeps the combined direction at length 1 or less, so several sails
                    // cannot multiply the force.
                    moveDirection = Vector3.ClampMagnitude(moveDirection, 1);
                    body.AddForce(moveDirection * currentMovementSpeed);
                }
                
            }

            List<SteeringWheel> steeringWheels = RaftVelocityManager.steeringWheels;
            float steeringWheelMaxRotation = 0;

            foreach (var wheel in steeringWheels)
            {
                steeringWheelMaxRotation += wheel.SteeringRotation;
            }

            // Steering from all wheels is summed and clamped to ±1, then read as degrees. Since
            // tan(1°) ≈ 0.0175, with maxSteeringTorque 100 the largest yaw acceleration is about
            // 1.75.
            steeringWheelMaxRotation = Mathf.Clamp(steeringWheelMaxRotation, -1, 1);

            if (steeringWheelMaxRotation != 0)
            {
                Vector3 torqueWheel = new Vector3(0, Mathf.Tan(steeringWheelMaxRotation * Mathf.Deg2Rad), 0) * maxSteeringTorque;
                body.AddTorque(torqueWheel, ForceMode.Acceleration);
            }
        }
        else
        {
            // While anchored, only horizontal distance counts. With maxDistanceFromAnchorPoint 5,
            // a distance of 15 or more resets the anchor to the current position; between 5 and
            // 15, a constant force of 2 pulls the body back toward it horizontally.
            float anchorPosDist = ExtensionMethods.DistanceXZ(transform.position, anchorPosition);
            
            // if position is far off (something wrong happened during load) just set as cur pos
            if (anchorPosDist >= maxDistanceFromAnchorPoint * 3)
            {
                anchorPosition = transform.position;
            }

            if (anchorPosDist > maxDistanceFromAnchorPoint)
            {
                Vector3 pullDirection3 = anchorPosition - transform.position;
                pullDirection3.y = 0;
                body.AddForce(pullDirection3.normalized * 2f);
            }
        }

        // Squared speed is compared with maxVelocity, while ClampMagnitude shortens the vector to
        // length maxVelocity.
        if (body.velocity.sqrMagnitude > maxVelocity)
        {
            body.velocity = Vector3.ClampMagnitude(body.velocity, maxVelocity);
        }

        // The sound parameter is squared speed over maxVelocity: speed 1 with maxVelocity 5 gives
        // 0.2.
        eventEmitter_idle.SetParameter("velocity", (body.velocity.sqrMagnitude / maxVelocity));
        
        // Recorded after the physics step so the next Update measures travel since this step.
        previousPosition = body.transform.position;
    }

    private void OnDrawGizmos()
    {
    }

    private void OnWorldShift(Vector3 shift)
    {
        // Everything tied to raft coordinates moves by the same amount, so relative positions,
        // including the anchor, are kept.
        body.transform.position -= shift;
        transform.position -= shift;

        anchorPosition -= shift;

        SingletonGeneric<GameManager>.Singleton.buoyancy.transform.position -= shift;
        SingletonGeneric<GameManager>.Singleton.raftFollowParent.position -= shift;
        SingletonGeneric<GameManager>.Singleton.water.transform.position -= shift;

        // Without this, a client would keep easing toward a pre-shift position until the next
        // message arrives.
        if (!Raft_Network.IsHost)
            networkPosition = transform.position;
    }

    private void OnLoadComplete()
    {
        // A fresh anchor point after loading avoids pulling toward a position from before the
        // load.
        anchorPosition = transform.position;
    }

    private void BlockCreator_PlaceBlockCallStack(Block block, Network_Player playerNetwork, bool replicating, int hotSlotIndex)
    {
        // Sound size scales with foundation count: 125 foundations give 0.5.
        eventEmitter_idle.SetParameter("size", BlockCreator.FoundationCount / 250f);
    }

    public void AddAnchor(bool playSound, GameObject soundParent = null)
    {
        AnchorCount++;
        
        // Only the first anchor records the position; further anchors keep the existing point. The
        // sound plays on the given object, or on the raft itself when none is passed.
        if (AnchorCount == 1)
            anchorPosition = transform.position;

        if (playSound && IsAnchored)
            RuntimeManager.PlayOneShotAttached(eventRef_anchored, soundParent == null ? gameObject : soundParent);
    }

    public void RemoveAnchor(int removeAnchorCount = 1)
    {
        AnchorCount -= removeAnchorCount;
    }

    public void AddForce(Vector3 direction, float force, ForceMode forceMode, bool forceThroughAnchor = false)
    {
        // Outside forces are ignored while anchored unless forced through, and only the host
        // applies them, flattened to the horizontal plane.
        if (!forceThroughAnchor && IsAnchored)
            return;

        if (Raft_Network.IsHost)
        {
            direction.y = 0;
            body.AddForce(direction * force, forceMode);
        }
    }

    private void ControlSpeed()
    {
        if (IsAnchored)
        {
            // These are frame-rate independent ramps: with accelerationSpeed 2 the speed climbs
            // from 0 to 1.5 in 0.75 seconds, and with deAccelerationSpeed 1 it falls from 1.5 to 0
            // in 1.5 seconds.
            speed = Mathf.MoveTowards(speed, 0, Time.deltaTime * deAccelerationSpeed);
        }
        else
        {
            speed = Mathf.MoveTowards(speed, waterDriftSpeed, Time.deltaTime * accelerationSpeed);
        }
    }
    
    public void SetNetworkProperties(Message_Raft msg)
    {
        if (transform != null)
        {
            // Height is left at 0 because Update replaces it with the buoyancy centre height.
            networkPosition = new Vector3(msg.PositionX, 0f, msg.PositionZ);
            networkYRot = msg.RotationY;
            networkVelocity = msg.Velocity;
            // The received velocity is divided directly by maxVelocity, unlike the host's squared
            // value.
            eventEmitter_idle.SetParameter("velocity", (networkVelocity / maxVelocity));
        }
    }

}
