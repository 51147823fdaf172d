/*
 * Moves an AI-driven object by one of several strategies: plain transform translation, Rigidbody
 * moves, a CharacterController, a NavMeshAgent, or weighted boid-style steering. It also tracks
 * the speeds and rotation those strategies use. Update records world velocity on every peer but
 * runs ground casting, speed lerps and CharacterController gravity only on the host. LateUpdate
 * then stores the local position change that navmesh and fallback facing logic read. Callers pick
 * a public Move or Look method each frame, while SetMovementType enables the matching agent or
 * controller component. Speed changes go through SetMovementSpeed and SetRotationSpeed, which
 * cancel a running LerpData unless the lerp itself is writing.
 */
using Pomp.Animation;
using UnityEngine;
using UnityEngine.Profiling;
using UnityEngine.AI;
using System.Linq;
using System;


public class AI_Movement : MonoBehaviour
{
    public bool debug;
    /// <summary>
    /// Cached front and side cast results shared by both MoveLookObstruction methods. Awake creates
    /// it only when useCustomRayData is set; otherwise the first obstruction call creates it around
    /// the transform passed in.
    /// </summary>
    private CustomRayHitInfo customHitInfo;

    /// <summary>
    /// MoveLook_Navmesh only reports a reachable target when the agent's destination lies within
    /// these vertical and horizontal gaps of the requested position.
    /// </summary>
    public float unreachableDistanceY = 5;
    public float unreachableDistanceXZ = 5;


    public CharacterController characterController;
    public WaterFloatDravelin_Rigidbody waterFloat;
    public bool ignoreSlopeYRotation;
    /// <summary>
    /// Subtracted from yVelocity each second, but only when useGravity is set and
    /// CharacterControllerUpdate finds ground farther than groundRayLength.
    /// </summary>
    [SerializeField] private float gravity = 9.81f;
    public bool useGravity;
    public float yVelocity;
    /// <summary>
    /// Recomputed every host frame by CharacterControllerUpdate; it is also true while falling
    /// towards distant ground.
    /// </summary>
    public bool hasRaftGroundUnderneath;
    [SerializeField] private float _movementSpeed = 2;
    public float defaultMovementSpeed = 2;
    [SerializeField] private float _rotationSpeed = 2;
    public float defaultRotationSpeed = 2;
    [SerializeField] private float rotateFasterRange = 1;
    public NavMeshAgent agent;
    public Transform model;
    /// <summary>
    /// Reused by every IsValidNavmeshPath query, so no path object is allocated per call.
    /// </summary>
    private NavMeshPath fakePath;
    /// <summary>
    /// Local position at the end of the previous LateUpdate; GetMovementDelta measures against it.
    /// </summary>
    private Vector3 previousPosition;
    /// <summary>
    /// Keeps the last non-zero delta, so fallback callers still get a direction while the object
    /// stands still.
    /// </summary>
    [HideInInspector] public Vector3 lastMovementDelta;
    [SerializeField] private bool rotateFasterCloserToTarget;
    public LayerMask obstructionLayer;
    public bool castRayToGround;
    /// <summary>
    /// At zero or below the ground cast runs every host frame; otherwise it is the number of
    /// seconds between casts.
    /// </summary>
    [SerializeField] private float castGroundRayInterval;
    public bool snapToGround;
    public float snapOffset;
    /// <summary>
    /// Returned by GroundMaterial when castRayToGround is off; groundMaterial is only written by
    /// HandleGroundRaycast.
    /// </summary>
    [SerializeField] private int constantGroundMaterial;
    [SerializeField] private int groundMaterial;
    /// <summary>
    /// Filled by RayCastHitDownwards. CharacterControllerUpdate declares a local of the same name,
    /// so its cast never touches this field.
    /// </summary>
    [HideInInspector] public RaycastHit groundHit;
    private float castGroundRayTimer;
    public float groundRayLength = 0.5f;
    public float groundRayRadius = 0.2f;
    public float groundRayYOffset = 0.5f;
    /// <summary>
    /// Minimum seconds between refreshes of the customHitInfo casts; the cached hits steer the
    /// object in between.
    /// </summary>
    public float rayCooldown = 0.4f;
    [SerializeField] private float rayLengthSide = 2;
    [SerializeField] private float rayLengthFront = 3;
    /// <summary>
    /// Obstruction casts start this far behind the object along its forward axis, so obstacles
    /// already level with it are still caught.
    /// </summary>
    [SerializeField] private float rayStartOffset = 2;
    [Tooltip("Size of boxcast to check collision in front")]
    [SerializeField] private float frontCollisionSize = 1;
    [SerializeField]
    [Tooltip("If obstruction is infront, prefer turning upwards instead of downwards")]
    private bool turnUpFronCollision = true;
    public int GroundMaterial
    {
        get
        {
            if (!castRayToGround)
                return constantGroundMaterial;
            else
                return groundMaterial;
        }
    }
    public bool useCustomRayData;

    public bool stayUnderneathWater;
    public bool showCollisionSettings;
    [SerializeField] private float rayStartYOffset;
    /// <summary>
    /// Sampled with a 0..1 closeness value taken from the side rays to give a yaw speed in degrees
    /// per second.
    /// </summary>
    [SerializeField] private Interval_Float avoidCollisionRotationSpeed;
    [SerializeField] private Interval_Float avoidCollisionSpeedFront;
    /// <summary>
    /// Read only by GoldenRuleMovement and its helpers for weights, ray distances, masks and the
    /// surface height cap.
    /// </summary>
    [SerializeField] private BoidSettings settings;

    private Vector3 velocity;

    [SerializeField] private MovementType movementType;
    public MovementType MovementType => movementType;

    public float MovementSpeed => _movementSpeed;
    public float RotationSpeed => _rotationSpeed;

    public Vector3 previousWorldPosition;
    public Vector3 lastWorldVelocity;

    [SerializeField] private AnimationParameterController controllerParameter;
    /// <summary>
    /// When set, every SetMovementSpeed call also pushes the value into the animation MOVEMENT
    /// parameter.
    /// </summary>
    public bool UsesControllerParameter => controllerParameter != null;

    private void Awake()
    {
        fakePath = new NavMeshPath();
        // Creating the cache here ties it to this object's own transform; without this flag the
        // obstruction methods create it lazily.
        if (useCustomRayData)
            customHitInfo = new CustomRayHitInfo(transform, rayLengthSide, rayCooldown);
    }
    private void Update()
    {
        // This runs before the host check, so clients also get a world velocity. The field starts
        // at its serialized value (zero by default), so an object at x=10 with deltaTime 0.02
        // reports 500 units per second on its first frame.
        lastWorldVelocity = (transform.position - previousWorldPosition) / Time.deltaTime;
        previousWorldPosition = transform.position;
        // Ground casts, speed lerps and CharacterController falling are driven only by the host.
        if (!Raft_Network.IsHost)
            return;
        // The ground cast runs first so the model is snapped before lerped speeds and gravity are
        // applied this frame.
        HandleGroundRaycast();

        HandleLerpData(Time.deltaTime);

        if (movementType == MovementType.CharacterController)
            CharacterControllerUpdate();
    }

    /// <summary>
    /// Null when no lerp is running; a direct SetMovementSpeed or SetRotationSpeed call with
    /// resetLerp true clears them.
    /// </summary>
    private LerpData movementLerp;
    private LerpData rotationLerp;

    /// <summary>
    /// Drives one speed towards a target over a duration. It writes through SetMovementSpeed or
    /// SetRotationSpeed with resetLerp false, so it never cancels itself.
    /// </summary>
    private class LerpData
    {
        public enum LerpType { RotationSpeed, MovementSpeed }
        private AI_Movement movement;
        private LerpType lerpType;
        private float targetSpeed;
        private float lerpDuration;
        private float lerpStartTime;

        public LerpData(AI_Movement movement, LerpType lerpType, float targetSpeed, float lerpDuration, float startSpeed)
        {
            this.movement = movement;
            this.lerpType = lerpType;
            AssignData(targetSpeed, lerpDuration, startSpeed);
        }
        /// <summary>
        /// Restarts the clock and first forces the current speed to startSpeed. A duration of zero
        /// or less applies the target at once, and IsDone is then already true, so HandleLerpData
        /// never touches it.
        /// </summary>
        public void AssignData(float targetSpeed, float lerpDuration, float startSpeed)
        {
            this.targetSpeed = targetSpeed;
            this.lerpDuration = lerpDuration;
            lerpStartTime = Time.time;
            if (Type == LerpType.MovementSpeed)
            {
                if (movement.MovementSpeed != startSpeed)
                {
                    AssignSpeedValueToMovement(startSpeed);
                }
            }
            else if (Type == LerpType.RotationSpeed)
            {
                if (movement.RotationSpeed != startSpeed)
                {
                    AssignSpeedValueToMovement(startSpeed);
                }
            }
            if (lerpDuration <= 0)
                AssignSpeedValueToMovement(targetSpeed);
        }
        public bool IsDone => Time.time - lerpStartTime >= lerpDuration;
        public LerpType Type => lerpType;
        public void HandleLerp()
        {
            // The start point is the current speed, which was changed by the previous call, so the
            // curve eases out instead of running linearly. For start 0, target 10 and duration 1,
            // a call at 0.5s gives 5, and one at 0.75s gives Lerp(5, 10, 0.75) = 8.75.
            float newSpeed = Mathf.Lerp(GetCurrentSpeed(), targetSpeed, Mathf.Clamp01((Time.time - lerpStartTime) / lerpDuration));
            AssignSpeedValueToMovement(newSpeed);
        }
        private void AssignSpeedValueToMovement(float value)
        {
            switch (lerpType)
            {
                case LerpType.RotationSpeed:
                    movement.SetRotationSpeed(value, false);
                    break;
                case LerpType.MovementSpeed:
                    movement.SetMovementSpeed(value, false);
                    break;
            }
        }
        private float GetCurrentSpeed()
        {
            switch (Type)
            {
                case LerpType.RotationSpeed:
                    return movement.RotationSpeed;
                case LerpType.MovementSpeed:
                    return movement.MovementSpeed;
            }
            // Reached only for an enum value outside the two defined types.
            return 0;
        }
    }

    /// <summary>
    /// Runs after every Update-time move, so the delta covers the whole frame's motion. With
    /// movementType None the bookkeeping freezes and previousPosition keeps its last value.
    /// </summary>
    private void LateUpdate()
    {
        if (movementType == MovementType.None)
            return;
        Vector3 delta = GetMovementDelta(false);
        // Frames without motion leave lastMovementDelta untouched, so it always holds the last
        // real movement.
        if (delta != Vector3.zero)
            lastMovementDelta = delta;
        // Local position is used, so motion inherited from a moving parent does not count as
        // movement.
        previousPosition = transform.localPosition;
    }

    private void OnDrawGizmosSelected()
    {
        if (debug)
        {
            DebugDraw();
        }
    }

    /// <summary>
    /// Draws the ground probe's start and end spheres and the line between them, always pointing
    /// straight down in world space.
    /// </summary>
    private void DebugDraw()
    {
        Vector3 upDirection = model != null ? model.up : Vector3.up;
        Vector3 rayOrigin = transform.position + upDirection * groundRayYOffset;
        Vector3 rayEnd = rayOrigin + Vector3.down * groundRayLength;
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(rayOrigin, rayEnd);
        Gizmos.DrawWireSphere(rayOrigin, groundRayRadius);
        Gizmos.DrawWireSphere(rayEnd, groundRayRadius);
    }

    /// <summary>
    /// A long downward sphere cast (100 plus BlockCreator.MaxHeight) against ground including the
    /// raft splits three cases. Close ground stops falling, distant ground lets gravity pull the
    /// controller down, and no ground at all freezes vertical motion.
    /// </summary>
    private void CharacterControllerUpdate()
    {
        bool hit = false;
        bool closeHit = false;
        if (Physics.SphereCast(transform.position + Vector3.up * groundRayYOffset, groundRayRadius, Vector3.down, out RaycastHit groundHit, 100f + BlockCreator.MaxHeight, LayerMasks.MASK_GroundMask_Raft, QueryTriggerInteraction.Ignore))
        {
            hit = true;
            if (groundHit.distance < groundRayLength)
            {
                closeHit = true;
            }
        }
        hasRaftGroundUnderneath = false;
        // Standing on close ground: vertical speed is cleared, and the raft flag is set only when
        // the transform is parented to the raft.
        if (closeHit)
        {
            yVelocity = 0;
            if (transform.ParentedToRaft())
                hasRaftGroundUnderneath = true;
        }
        else if (hit)
        {
            // With gravity 9.81 and deltaTime 0.02, yVelocity drops by about 0.196 each frame
            // while the ground stays out of reach.
            if (useGravity)
                yVelocity -= gravity * Time.deltaTime;

            if (yVelocity != 0)
                characterController.Move(Vector3.up * yVelocity * Time.deltaTime);

            hasRaftGroundUnderneath = true;
        }
        else
        {
            // Nothing below at all: vertical speed is reset and the object does not fall.
            yVelocity = 0;
        }
    }

    private void HandleGroundRaycast()
    {
        if (!castRayToGround)
            return;
        // With castGroundRayInterval 0.5, the timer reaches the interval and casts roughly every
        // half second, then starts counting again from zero.
        bool cast = castGroundRayInterval <= 0;
        if (!cast)
        {
            castGroundRayTimer += Time.deltaTime;
            if (castGroundRayTimer >= castGroundRayInterval)
            {
                castGroundRayTimer = 0;
                cast = true;
            }
        }
        if (cast)
        {
            // Casts along the model's own down axis, so the probe follows the model's tilt; model
            // must be assigned whenever castRayToGround is on.
            if (RayCastHitDownwards(LayerMasks.MASK_GroundMask, model.up, -model.up, groundRayLength))
            {
                // Hits on the non-raft ground mask give 2, and any other ground hit gives 1.
                groundMaterial = Helper.ObjectIsOnLayer(groundHit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft) ? 2 : 1;
                if (snapToGround)
                {
                    // The model is offset by the height of the hit point relative to the root plus
                    // snapOffset. For a hit at y 1.2, root y 1.0 and snapOffset 0.1, localPosition
                    // becomes (0, 0.3, 0), which also zeroes any local x and z.
                    float newPosOffset = groundHit.point.y - transform.position.y + snapOffset;
                    model.localPosition = new Vector3(0, newPosOffset, 0);
                }
            }
        }
    }

    /// <summary>
    /// Starts groundRayYOffset along upDirection from the root and sweeps a sphere of
    /// groundRayRadius along rayDir. The result goes into the groundHit field, which other code
    /// reads later.
    /// </summary>
    public bool RayCastHitDownwards(LayerMask layer, Vector3 upDirection, Vector3 rayDir, float rayLenght)
    {
        Vector3 rayOriginDirectionOffset = transform.position + upDirection * groundRayYOffset;
        bool hitDown = Physics.SphereCast(rayOriginDirectionOffset, groundRayRadius, rayDir, out groundHit, rayLenght, layer, QueryTriggerInteraction.Ignore);

        if (debug)
        {
            Vector3 rayEnd = rayOriginDirectionOffset + (rayDir.normalized * rayLenght);
            Debug.DrawLine(rayOriginDirectionOffset, rayEnd, Color.magenta, 2f);

            if (hitDown)
                Debug.DrawLine(rayOriginDirectionOffset, groundHit.point, Color.red, 2);
        }
        return hitDown;
    }

    public void ChangeMovementSpeedTowards(float target, float speed)
    {
        // Constant rate per second. Going from 2 towards 5 at rate 4 with deltaTime 0.5 gives 4
        // and then 5, never overshooting. The default resetLerp also cancels any running movement
        // lerp.
        SetMovementSpeed(Mathf.MoveTowards(MovementSpeed, target, Time.deltaTime * speed));
    }
    public void LerpMovementSpeedTowards(float target, float time, float initialSpeed)
    {
        // The LerpData object is created once and then re-armed, so each call restarts from
        // initialSpeed with a fresh clock.
        if (movementLerp == null)
        {
            movementLerp = new LerpData(this, LerpData.LerpType.MovementSpeed, target, time, initialSpeed);
            return;
        }
        movementLerp.AssignData(target, time, initialSpeed);
    }

    public void ChangeRotationSpeedTowards(float target, float speed)
    {
        SetRotationSpeed(Mathf.MoveTowards(RotationSpeed, target, Time.deltaTime * speed));
    }
    public void LerpRotationSpeedTowards(float target, float time, float initialSpeed)
    {
        if (rotationLerp == null)
        {
            rotationLerp = new LerpData(this, LerpData.LerpType.RotationSpeed, target, time, initialSpeed);
            return;
        }
        rotationLerp.AssignData(target, time, initialSpeed);
    }

    /// <summary>
    /// Enables only the component the chosen mode needs. None and Rigidbody_LookObstruction both
    /// switch off the agent and controller, and unknown values leave the components as they were.
    /// </summary>
    public void SetMovementType(MovementType type = MovementType.Translate)
    {
        movementType = type;
        switch (type)
        {
            case MovementType.Translate:
            case MovementType.Translate_Simple:
                SetTranslateActive();
                break;
            case MovementType.NavmeshAgent:
                SetNavmeshAgentActive();
                break;
            case MovementType.CharacterController:
                SetCharacterControllerActive();
                break;
            case MovementType.None:
                DisableMovementTypes();
                break;
            case MovementType.Rigidbody_LookObstruction:
                DisableMovementTypes();
                break;
            default:
                break;
        }
        // The helper methods do nothing off the host, so this block is what turns the agent and
        // controller off on clients, whatever type was chosen.
        if (!Raft_Network.IsHost)
        {
            if (agent != null && agent.enabled)
                agent.TurnOffSafe();
            if (characterController != null)
                characterController.enabled = false;
        }
    }
    private void DisableMovementTypes()
    {
        if (Raft_Network.IsHost)
        {
            if (characterController != null)
            {
                yVelocity = 0;
                characterController.enabled = false;
            }
            if (agent != null)
                agent.TurnOffSafe();
        }
    }
    private void SetCharacterControllerActive()
    {
        if (Raft_Network.IsHost)
        {
            if (characterController != null)
            {
                // Clearing yVelocity stops a fall from an earlier controller session from carrying
                // over on re-enable.
                yVelocity = 0;
                characterController.enabled = true;
            }
            if (agent != null)
                agent.TurnOffSafe();
            if (model != null)
                model.localEulerAngles = Vector3.zero;
        }
    }
    private void SetNavmeshAgentActive()
    {
        if (Raft_Network.IsHost)
        {
            if (characterController != null)
                characterController.enabled = false;
            if (agent != null)
                agent.TurnOnSafe();
        }
    }

    private void SetTranslateActive()
    {
        if (Raft_Network.IsHost)
        {
            if (characterController != null)
                characterController.enabled = false;
            if (agent != null)
                agent.TurnOffSafe();
        }
    }

    /// <summary>
    /// With useFallBack, any stored non-zero delta is returned, even while the object is moving.
    /// Otherwise this is the local change since the last LateUpdate, which is zero when nothing has
    /// moved yet this frame.
    /// </summary>
    public Vector3 GetMovementDelta(bool useFallBack)
    {
        if (useFallBack && lastMovementDelta != Vector3.zero)
            return lastMovementDelta;
        return transform.localPosition - previousPosition;
    }

    public Vector3 GetWorldVelocity()
    {
        return lastWorldVelocity;
    }

    public void SetMovementSpeed(float value, bool resetLerp = true)
    {
        // The animation parameter is updated before the stored speed, using the same value, so
        // both always match.
        if (UsesControllerParameter)
            controllerParameter.ApplyParameter(AnimationParameterController.AnimationParamData.ID.MOVEMENT, value);
        _movementSpeed = value;
        if(resetLerp)
            movementLerp = null;
    }
    public void SetRotationSpeed(float value, bool resetLerp = true)
    {
        _rotationSpeed = value;
        if (resetLerp)
            rotationLerp = null;
    }

    /// <summary>
    /// Moves the Rigidbody along the forward axis of self, which need not be the Rigidbody's own
    /// transform. With stayUnderneathWater, a target height of 0.3 is pulled down to -0.1.
    /// </summary>
    private void Move_RigidForward(Transform self, float movementSpeed, Rigidbody rigid)
    {
        if (self == null)
            return;
        Vector3 direction = self.forward * movementSpeed;
        Vector3 forwardPosition = rigid.position + direction * Time.deltaTime;
        if (stayUnderneathWater)
        {
            if (forwardPosition.y > -0.1f)
                forwardPosition.y = -0.1f;
        }
        rigid.MovePosition(forwardPosition);
    }

    public void MoveLook_Rigid(Transform self, Vector3 position, float movementSpeed, float rotationSpeed, Rigidbody rigid)
    {
        if (self == null)
            return;
        // Moves along the current facing first and turns afterwards, so the turn only affects the
        // next frame's step.
        Move_RigidForward(self, movementSpeed, rigid);
        Look(self, position, rotationSpeed, false);
    }

    public void Move_Translate(Transform self, Vector3 position, float movementSpeed)
    {
        if (self == null)
            return;
        // MoveTowards stops exactly at the target instead of overshooting when the step is longer
        // than the remaining distance.
        self.position = Vector3.MoveTowards(self.position, position, Time.deltaTime * movementSpeed);
    }
    public void MoveForward_Translate(Transform self, float movementSpeed)
    {
        if (self == null)
            return;
        self.position += self.forward * Time.deltaTime * movementSpeed;
    }

    public void MoveLook_Translate(Transform self, Vector3 position, float movementSpeed, float rotateSpeed)
    {
        if (self == null)
            return;
        MoveForward_Translate(self, movementSpeed);
        Look(self, position, rotateSpeed, false);
    }

    public void Move_Teleport(Transform self, Vector3 position)
    {
        if (self == null)
            return;
        self.position = position;
    }

    public void MoveLookObstruction_Translate(Transform self, Vector3 position, float movementSpeed, float rotationSpeed)
    {
        if (self == null)
            return;
        if (customHitInfo == null)
            customHitInfo = new CustomRayHitInfo(self, rayLengthSide, rayCooldown);
        // A timestamp of 0 marks a cache that was never filled. Between refreshes the old hit
        // flags keep steering the object.
        if (customHitInfo.lastUpdateTimeStamp == 0 || Time.time - customHitInfo.lastUpdateTimeStamp >= rayCooldown)
        {
            Vector3 rayStart = self.position - self.forward * rayStartOffset;
            // BoxCast takes half extents, so the swept box is frontCollisionSize wide in each
            // axis.
            Vector3 boxSize = new Vector3(frontCollisionSize / 2, frontCollisionSize / 2, frontCollisionSize / 2);
            customHitInfo.hitFront = Physics.BoxCast(rayStart, boxSize, self.forward, out customHitInfo.forward.hit, Quaternion.identity, rayLengthFront, obstructionLayer);
            // The side rays point forward plus or minus half of right, which is about 26.6 degrees
            // either side of forward.
            customHitInfo.left.ray = new Ray(rayStart, self.forward - self.right * 0.5f);
            customHitInfo.right.ray = new Ray(rayStart, self.forward + self.right * 0.5f);
            customHitInfo.hitLeft = customHitInfo.left.DoRay(obstructionLayer);
            customHitInfo.hitRight = customHitInfo.right.DoRay(obstructionLayer);
            if (!customHitInfo.hitFront)
                customHitInfo.ResetBoolHits(false);
            customHitInfo.lastUpdateTimeStamp = Time.time;

        }
        if (debug)
        {
            customHitInfo.left.DebugRay();
            customHitInfo.right.DebugRay();
            customHitInfo.up.DebugRay();
            customHitInfo.down.DebugRay();
        }

        // The left hit takes priority and yaws by a positive angle, while the right hit yaws by a
        // negative one; closer hits sample a different part of the speed interval.
        if (customHitInfo.hitLeft)
        {
        self.Rotate(self.up, Time.deltaTime * avoidCollisionRotationSpeed.GetValueFromNormalized(customHitInfo.left.HitNormalDistance()));
        }
        else if (customHitInfo.hitRight)
        {
            self.Rotate(self.up, -Time.deltaTime * avoidCollisionRotationSpeed.GetValueFromNormalized(customHitInfo.right.HitNormalDistance()));
        }
        // The front pitch is applied independently of any side yaw, so both can turn the object in
        // the same frame.
        if (customHitInfo.hitFront)
        {
            int rotationDirection = turnUpFronCollision ? -1 : 1;
            self.Rotate(self.right, Time.deltaTime * avoidCollisionSpeedFront.GetValueFromNormalized(customHitInfo.forward.HitNormalDistance(rayLengthFront)) * rotationDirection);
        }

        // Only with all three casts clear does the object steer towards the target; otherwise it
        // keeps going along the avoidance-rotated facing.
        if (!customHitInfo.hitFront && !customHitInfo.hitRight && !customHitInfo.hitLeft)
        {
            MoveLook_Translate(self, position, movementSpeed, rotationSpeed);
        }
        else
        {
            //Move towards new rotation
            MoveForward_Translate(self, movementSpeed);
        }
    }

    /// <summary>
    /// Follows the same cached cast and rotation logic as MoveLookObstruction_Translate, but moves
    /// through Rigidbody.MovePosition.
    /// </summary>
    public void MoveLookObstruction_RigidBodyMove(Transform self, Vector3 position, float movementSpeed, float rotationSpeed, Rigidbody rigid)
    {
        if (self == null)
            return;
        if (customHitInfo == null)
            customHitInfo = new CustomRayHitInfo(self, rayLengthSide, rayCooldown);
        if (customHitInfo.lastUpdateTimeStamp == 0 || Time.time - customHitInfo.lastUpdateTimeStamp >= rayCooldown)
        {
            //new info
            Vector3 rayStart = self.position - self.forward * rayStartOffset;
            Vector3 boxSize = new Vector3(frontCollisionSize / 2, frontCollisionSize / 2, frontCollisionSize / 2);
            customHitInfo.hitFront = Physics.BoxCast(rayStart, boxSize, self.forward, out customHitInfo.forward.hit, Quaternion.identity, rayLengthFront, obstructionLayer);
            customHitInfo.left.ray = new Ray(rayStart, self.forward - self.right * 0.5f);
            customHitInfo.right.ray = new Ray(rayStart, self.forward + self.right * 0.5f);
            customHitInfo.hitLeft = customHitInfo.left.DoRay(obstructionLayer);
            customHitInfo.hitRight = customHitInfo.right.DoRay(obstructionLayer);
            if (!customHitInfo.hitFront)
                customHitInfo.ResetBoolHits(false);
            customHitInfo.lastUpdateTimeStamp = Time.time;
        }
        if (debug)
        {
            customHitInfo.left.DebugRay();
            customHitInfo.right.DebugRay();
            customHitInfo.up.DebugRay();
            customHitInfo.down.DebugRay();
        }
        //Lets handle the rotation part
        if (customHitInfo.hitLeft)
        {
            self.Rotate(self.up, Time.deltaTime * avoidCollisionRotationSpeed.GetValueFromNormalized(customHitInfo.left.HitNormalDistance()));
        }
        else if (customHitInfo.hitRight)
        {
            self.Rotate(self.up, -Time.deltaTime * avoidCollisionRotationSpeed.GetValueFromNormalized(customHitInfo.right.HitNormalDistance()));
        }
        if (customHitInfo.hitFront)
        {
            int rotationDirection = turnUpFronCollision ? -1 : 1;
            self.Rotate(self.right, Time.deltaTime * avoidCollisionSpeedFront.GetValueFromNormalized(customHitInfo.forward.HitNormalDistance(rayLengthFront)) * rotationDirection);
        }

        if (!customHitInfo.hitFront && !customHitInfo.hitRight && !customHitInfo.hitLeft)
        {
            MoveLook_Rigid(self, position, movementSpeed, rotationSpeed, rigid);
        }
        else
        {
            //Move towards new rotation
            Move_RigidForward(self, movementSpeed, rigid);
        }
    }

    /// <summary>
    /// Casts two side rays on every call, with no cooldown or shared cache. The direction argument
    /// is a travel direction, not a target position.
    /// </summary>
    public void MoveLookObstruction_CharacterController(Transform self, Vector3 direction, float movementSpeed, float rotationSpeed)
    {
        if (self == null)
            return;
        Vector3 rayStart = self.position - self.forward * rayStartOffset + self.up * rayStartYOffset;

        RaycastHit hit;
        // These are points offset from the position; subtracting the position again on the next
        // lines turns them back into directions.
        Vector3 dirLeft = self.position + (self.forward - self.right * 0.5f);
        Vector3 dirRight = self.position + (self.forward + self.right * 0.5f);
        bool hitLeft = Physics.Raycast(rayStart, dirLeft - self.position, out hit, rayLengthSide, obstructionLayer);
        // Closeness is read before the right cast overwrites hit. A hit at 0.5 with rayLengthSide
        // 2 gives 0.75, and the value is only used when hitLeft is true.
        float leftNormalizedDistance = 1 - Mathf.Clamp01(hit.distance / rayLengthSide);
        bool hitRight = Physics.Raycast(rayStart, dirRight - self.position, out hit, rayLengthSide, obstructionLayer);
        float rightNormalizedDistance = 1 - Mathf.Clamp01(hit.distance / rayLengthSide);

        if (debug)
        {
            //Rays
            Debug.DrawLine(rayStart, rayStart + (dirLeft - self.position) * rayLengthSide, hitLeft ? Color.red : Color.green);
            Debug.DrawLine(rayStart, rayStart + (dirRight - self.position) * rayLengthSide, hitRight ? Color.red : Color.green);
        }

        if (hitLeft)
        {
            self.Rotate(self.up, Time.deltaTime * avoidCollisionRotationSpeed.GetValueFromNormalized(leftNormalizedDistance));
        }
        else if (hitRight)
        {
            self.Rotate(self.up, -Time.deltaTime * avoidCollisionRotationSpeed.GetValueFromNormalized(rightNormalizedDistance));
        }

        // Without side hits the controller follows the requested direction; with a hit it moves
        // along the newly yawed forward.
        if (!hitRight && !hitLeft)
        {
            MoveDirection_CharacterController(direction, movementSpeed);
        }
        else
        {
            //Move towards new rotation
            MoveDirection_CharacterController(self.forward, movementSpeed);
        }
    }

    public void Look(Transform self, Vector3 position, float rotateSpeed, bool ignoreZRotation = false)
    {
        if (self == null)
            return;
        // The target is levelled to the object's height, so only yaw is sought.
        if (ignoreZRotation)
        {
            position.y = self.position.y;
        }
        Vector3 direction = position - self.position;
        // This changes the stored RotationSpeed and cancels any rotation lerp, but the turn below
        // uses the rotateSpeed argument. It only affects callers that pass RotationSpeed back in.
        if (rotateFasterCloserToTarget)
        {
            float distance = direction.magnitude;
            float angle = Vector3.Angle(self.forward, direction);
            if (distance <= rotateFasterRange && angle > 75)
            {
                // Close to the target and more than 75 degrees off, the stored speed grows by 3
                // per second.
                SetRotationSpeed(RotationSpeed + Time.deltaTime * 3, true);
            }
            else
            {
                // Eases from the passed speed towards the default. With rotateSpeed 6, default 2
                // and deltaTime 0.02 this gives 6 + (2 - 6) * 0.06 = 5.76.
                SetRotationSpeed(Mathf.Lerp(rotateSpeed, defaultRotationSpeed, Time.deltaTime * 3), true);
            }
        }

        // False is passed because any height flattening has already been applied to the target
        // above.
        LookDirection(self, direction, rotateSpeed, false);
    }
    public void LookDirection(Transform self, Vector3 direction, float rotateSpeed, bool ignoreZRotation = false)
    {
        if (direction != Vector3.zero)
        {
            if (ignoreZRotation)
            {
                direction.y = 0;
            }
            float currentZRotation = self.rotation.eulerAngles.z;
            // The slerp factor is deltaTime times rotateSpeed; with 0.02 and 5, each frame covers
            // a tenth of the remaining angle.
            self.rotation = Quaternion.Slerp(self.rotation, Quaternion.LookRotation(direction), Time.deltaTime * rotateSpeed);
            // LookRotation yields zero roll, so the roll read before the slerp is put back.
            self.rotation = Quaternion.Euler(self.rotation.eulerAngles.x, self.rotation.eulerAngles.y, currentZRotation);
        }
    }
    public void LookDirection(Vector3 direction, float rotateSpeed, bool ignoreZRotation = false)
    {
        LookDirection(model, direction, rotateSpeed, ignoreZRotation);
    }
    public void MoveDirection_CharacterController(Vector3 direction, float movementSpeed)
    {
        // Normalizing makes movementSpeed the units per second regardless of the input's length.
        direction.Normalize();
        var velocity = direction;
        if (characterController != null)
            characterController.Move(velocity * movementSpeed * Time.deltaTime);

        if (model == null)
        {
            Debug.LogError("Can't rotate model on charactercontroller, please attach a model to AI_Movement script on " + gameObject);
        }
        else
        {
            Quaternion lookRotation = Quaternion.LookRotation(direction);
            if (model != null)
                model.rotation = Quaternion.Lerp(model.rotation, lookRotation, Time.deltaTime * RotationSpeed);
        }
    }

    /// <summary>
    /// Returns true if the player's feet position, snapped to the navmesh, has a complete path from the agent
    /// </summary>
    /// <param name="player">Player to get a path towards</param>
    /// <returns>Wether or not the player is reachable</returns>
    public bool IsValidNavmeshPath(Network_Player player, bool snapToClosestNavmesh = false)
    {
        Vector3 position = player.FeetPosition;
        // When airborne or when snapping is requested, a closest point equal to the feet position
        // counts as failure. The grounded path snaps without that check.
        if (snapToClosestNavmesh || !player.PersonController.controller.isGrounded)
        {
            Vector3 closestPos = Helper.GetClosestPointOnNavMesh(position, 2f);
            if (closestPos == position)
                return false;                          
            return IsValidNavmeshPath(closestPos);
        }
        return IsValidNavmeshPath(Helper.GetClosestPointOnNavMesh(player.FeetPosition, 2f));
    }
    /// <summary>
    /// Returns true if the agent has a complete path towards the destination
    /// </summary>
    /// <param name="destination">Target destination to get a path towards</param>
    /// <returns>Wether or not target position is reachable</returns>
    public bool IsValidNavmeshPath(Vector3 destination)
    {
        if (agent == null)
        {
            return false;
        }
        if (agent.isOnNavMesh && agent.enabled && agent.CalculatePath(destination, fakePath))
        {
            // Partial or invalid paths both return false; only a complete path counts.
            if (fakePath.status == NavMeshPathStatus.PathComplete)
            {
                return true;
            }
        }
        return false;
    }

    public bool MoveLook_Navmesh(Vector3 position, float movementSpeed)
    {
        if (agent == null)
        {
            Debug.Log("Can't use MoveLook_Navmesh because agent is null", base.gameObject);
            return false;
        }

        if (!agent.enabled || !agent.isOnNavMesh)
        {
            return false;
        }

        // The agent only translates, and this method turns the model itself.
        agent.updateRotation = false;
        agent.speed = movementSpeed;

        // The destination is only set again when it changes, so repeated calls with the same
        // target keep the current path.
        if (agent.destination != position)
        {
            agent.ResumeSafe();
            agent.SetDestination(position);
        }

        //Rotation
        if (model == null)
        {
            Debug.LogError("Can't rotate model on navmesh, please attach a model to AI_Movement script on " + gameObject);
        }
        else
        {
            // Facing comes from the local position change since the last LateUpdate, so the model
            // faces its travel direction rather than the destination.
            Vector3 direction = GetMovementDelta(false).normalized;
            if (direction != Vector3.zero)
            {
                if (ignoreSlopeYRotation)
                {
                    direction.y = 0;
                }
                Quaternion lookRotation = Quaternion.LookRotation(direction);
                model.rotation = Quaternion.Lerp(model.rotation, lookRotation, Time.deltaTime * RotationSpeed);
            }
        }

        // The agent's destination is the nearest navmesh point to the request. A request at y 8
        // that resolves to y 2 differs by 6, which is 5 or more, so it is reported as unreachable.
        if (Mathf.Abs(agent.destination.y - position.y) < unreachableDistanceY)
        {
            if (position.DistanceXZ(agent.destination) < unreachableDistanceXZ)
            {
                return agent.pathStatus == NavMeshPathStatus.PathComplete;
            }
        }
        return false;
    }

    /// <summary>
    /// Position and forward are written at the end of each GoldenRuleMovement call, so every check
    /// uses last call's values and the first call starts from zero vectors.
    /// </summary>
    Vector3 position;
    Vector3 forward;
    /// <summary>
    /// Index into BoidHelper.directions of the last clear avoidance direction; -1 means none is
    /// remembered.
    /// </summary>
    int lastValidGoldenIndex = -1;

    public void GoldenRuleMovement(Vector3 target, Rigidbody rigid, float movementSpeed)
    {
        Vector3 dirToTarget = (target - position);
        // Steering is a weighted sum: the target pull scaled by targetWeight, plus the avoidance
        // direction scaled by avoidCollisionWeight when a collision is ahead.
        Vector3 direction = dirToTarget.normalized * settings.targetWeight;


        RaycastHit hit;
        bool headingForCollision = IsHeadingForCollision(out hit);
        if (headingForCollision)
        {
            Vector3 avoidDir = ObstacleRays();
            //DebugRay
            if (debug)
            {
                Vector3 origin= GoldenRuleRayPos();
                Vector3 rayDir = avoidDir.normalized * settings.collisionAvoidDst;
                Debug.DrawRay(origin, rayDir, Color.green, 1);
            }
            direction += avoidDir.normalized * settings.avoidCollisionWeight;
        }
        else
        {
            // Once the way ahead is clear, the remembered direction is dropped and the next
            // avoidance scans from the first direction.
            lastValidGoldenIndex = -1;
        }
        if (settings.lerpRotation)
        {
            rigid.transform.rotation = Quaternion.Lerp(rigid.rotation, Quaternion.LookRotation(direction), Time.deltaTime * settings.rotationSpeed);
        }
        else
        {
            // RotateTowards caps the turn in degrees per frame. With rotationSpeed 90 and
            // deltaTime 0.02 it turns at most 1.8 degrees.
            rigid.transform.rotation = Quaternion.RotateTowards(rigid.rotation, Quaternion.LookRotation(direction), Time.deltaTime * settings.rotationSpeed);
        }
        Vector3 newPosition = rigid.position + rigid.transform.forward * movementSpeed * Time.deltaTime;
        if (headingForCollision)
        {
            //Check outer bounds of the object to make sure we dont stop before objectt reaches the object
            if (hit.collider != null)
            {
                float distance = Vector3.Distance(rigid.position, newPosition);
                float distanceToCollider = Vector3.Distance(transform.position, hit.point);
                // The collision check returns a hit without a collider when the probe nears the
                // surface height, so only real obstacles shorten the step. A step of 0.2 towards a
                // hit 0.1 away becomes 0.1 times deltaTime.
                if (distance > distanceToCollider)
                {
                    newPosition = rigid.position + rigid.transform.forward * distanceToCollider * Time.deltaTime;
                }
            }
        }


        // The new position is capped so the body never rises above the surface height level.
        if (newPosition.y > settings.surfaceHeightLevel)
        {
            newPosition.y = settings.surfaceHeightLevel;
        }
        rigid.MovePosition(newPosition);
        position = rigid.position;
        forward = rigid.transform.forward;
    }
    private Vector3 GoldenRuleRayPos()
    {
        // Every probe starts rayOffset ahead of the object along its forward axis.
        return transform.position + (transform.forward * settings.rayOffset);
    }

    private bool IsHeadingForCollision(out RaycastHit hit)
    {
        // A probe point at or above the surface height counts as a collision even without any
        // obstacle, which pushes the steering downward.
        Vector3 newPos = GoldenRuleRayPos() + forward * settings.avoidSurfaceDistance;
        if (newPos.y >= settings.surfaceHeightLevel)
        {
            hit = default;

            return true;
        }
        if (Physics.SphereCast(GoldenRuleRayPos(), settings.boundsRadius, forward, out hit, settings.collisionAvoidDst, settings.obstacleMask))
        {
            return true;
        }
        return false;
    }
    private Vector3 ObstacleRays()
    {
        Vector3[] dirs = BoidHelper.directions;

        // The previously chosen direction is tried first, so the avoidance choice stays stable
        // between frames instead of jumping around.
        if (lastValidGoldenIndex != -1)
        {
            Vector3 lastValidDirection = transform.TransformDirection(dirs[lastValidGoldenIndex]);
            Ray tempRay = new Ray(GoldenRuleRayPos(), lastValidDirection);
            if ((tempRay.origin + (lastValidDirection * settings.avoidSurfaceDistance)).y <= settings.surfaceHeightLevel)
            {
                if (!Physics.SphereCast(tempRay, settings.boundsRadius, settings.collisionAvoidDst, settings.obstacleMask))
                {
                    return lastValidDirection;
                }
            }
        }

        // Directions are converted from local to world space and tried in array order. Any whose
        // probe would rise above the surface is skipped, and the first clear one is remembered and
        // returned.
        for (int i = 0; i < dirs.Length; i++)
        {
            Vector3 dir = transform.TransformDirection(dirs[i]);
            Ray ray = new Ray(GoldenRuleRayPos(), dir);
            if ((ray.origin + (dir * settings.avoidSurfaceDistance)).y <= settings.surfaceHeightLevel)
            {
                if (debug)
                {
                    Debug.DrawRay(ray.origin, ray.direction.normalized * settings.collisionAvoidDst, Color.red, 1);
                }
                if (!Physics.SphereCast(ray, settings.boundsRadius, settings.collisionAvoidDst, settings.obstacleMask))
                {
                    lastValidGoldenIndex = i;
                    return dir;
                }
            }

        }

        // With no clear direction at all, the object steers straight back along its last forward.
        return -forward;
    }

    /// <summary>
    /// Advances each active lerp once per host frame. Finished lerps stay assigned until a direct
    /// speed set clears them or they are re-armed.
    /// </summary>
    private void HandleLerpData(float time)
    {
        if (movementLerp != null && !movementLerp.IsDone)
        {
            movementLerp.HandleLerp();
        }
        if (rotationLerp != null && !rotationLerp.IsDone)
        {
            rotationLerp.HandleLerp();
        }
    }
}
