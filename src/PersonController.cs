/*
 * Moves a player character with a CharacterController, either from local input or by smoothing
 * toward state received over the network. For the local player, Update sphere-casts for ground and
 * works out camera submersion from the water float's surface height. It then runs GroundControll
 * or WaterControll to build moveDirection, adds the damped horizontal externalVelocity, and passes
 * the result to controller.Move, after which HandleSlopes and fall-damage tracking run. For remote
 * players, SetNetworkProperties stores target position, rotation, grounded flag, crouch state and
 * controller type, and Update lerps toward them and drives footstep, fall and swim sounds from the
 * displacement. Both paths share externalVelocity, controllerType, crouching and the parenting to
 * the raft pivot, and SwitchControllerType ignores requests until Start has finished.
 */
using System;
using UnityEngine;
using FMOD.Studio;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using UltimateWater;
using FMODUnity;

/// <summary>
/// Awake also reads Network_Player, WaterFloatOxygenBounds and PlayerStats from this object and
/// uses them at once, so they must be present as well; the attribute only guarantees the
/// CharacterController.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PersonController : MonoBehaviour
{
    /// <summary>
    /// Speeds are in units per second and scale the normalized moveDirection; the ratio sprintSpeed
    /// / normalSpeed also drives the camera bob while sprinting, e.g. 6 / 3 = 2.
    /// </summary>
    public float normalSpeed = 3f;
    public float sprintSpeed = 6f;
    /// <summary>
    /// Base swim speed, later multiplied by the well-being swim multiplier, by 5 under cheat
    /// sprint, and by WaterVelocityModifier.
    /// </summary>
    public float swimSpeed = 2f;
    /// <summary>
    /// Subtracted from externalVelocity.y every second while airborne on the ground controller, and
    /// also for a dead local player falling through the air.
    /// </summary>
    public float gravity = 20f;
    /// <summary>
    /// In water, a nonzero externalVelocity.y is lerped toward zero at this rate and snapped to
    /// zero once within 0.1.
    /// </summary>
    public float stopGravitySpeed = 5f;
    /// <summary>
    /// Multiplies ground move speed unconditionally, so zero stops ground movement; the animator
    /// velocity and camera bob are only scaled when it is nonzero.
    /// </summary>
    [SerializeField]
    private float groundVelocityModifier = 1f;
    [SerializeField]
    private float waterVelocityModifier = 1f;

    /// <summary>
    /// Written straight into externalVelocity.y on a jump; jumping out of the water at the surface
    /// uses 1.25 times this, e.g. 8 gives 10.
    /// </summary>
    public float jumpSpeed = 8f;
    /// <summary>
    /// How long recentlyJumped stays true after a jump through the Invoke of ResetJump; while true
    /// the player is not considered grounded and slope snapping is skipped.
    /// </summary>
    [SerializeField]
    private float jumpCooldown = 0.3f;
    /// <summary>
    /// Compared with CurrentFallDuration, which only advances inside HandleFalling; Update calls
    /// that only when the game mode enables fall damage, otherwise the duration keeps its last
    /// value.
    /// </summary>
    [SerializeField]
    private float coyoteJumpDuration = 0.4f;

    /// <summary>
    /// First-person pivot drop while crouching; a third-person model only drops the pivot by 0.05.
    /// </summary>
    [SerializeField]
    private float crouchHeightCamera = 0.5f;
    /// <summary>
    /// Units per second at which the camera pivot moves toward its crouched or standing height.
    /// </summary>
    [SerializeField]
    private float crouchSpeed = 1f;
    /// <summary>
    /// Example with a collider height of 2 and this value 2: the crouched height is 1 and the
    /// center moves to -0.5, so the bottom stays at -1 and the feet do not lift.
    /// </summary>
    [Tooltip("Collider height is divided by this number")]
    [SerializeField]
    private float crouchHeight = 2f;

    /// <summary>
    /// When false, ground and water control discard input and zero moveDirection, and AllowJump
    /// refuses; the dead-player handling in Update also writes it.
    /// </summary>
    private bool isMovementFree = true;
    /// <summary>
    /// Minimum ray distance below the collider before an airborne player is snapped down onto a
    /// slope.
    /// </summary>
    public float slopeMinDistance = 0.05f;

    /// <summary>
    /// Used as Time.deltaTime * speed lerp fractions for remote players, e.g. 8 at 60 fps closes
    /// about 13% of the remaining gap per frame.
    /// </summary>
    public float network_movementLerpSpeed = 8f;
    public float network_rotationLerpSpeed = 10f;
    /// <summary>
    /// A remote player counts as moving when its per-frame displacement exceeds this.
    /// </summary>
    public float moveMagLimit = .1f;

    #region MinValidGroundAngle
    /// <summary>
    /// Compared against currentGroundAngle, which holds the contact normal's y: AllowJump needs
    /// normal.y at or above it, and HandleSlopes pushes the player when normal.y is at or below it.
    /// </summary>
    [SerializeField] private float minValidGroundAngle = 0;
    [SerializeField] private float currentGroundAngle = 0;

    /// <summary>
    /// Holds the normalized normal of the last controller contact rather than an angle;
    /// HandleSlopes clears it after using it.
    /// </summary>
    [SerializeField] private Vector3 groundAngle = new Vector3();
    [SerializeField] private Vector3 groundPoint = new Vector3();
    #endregion

    #region Sound
    /// <summary>
    /// The jump and ground-landing paths become persistent event instances in Start, while the
    /// water-landing path is only played as one-shots.
    /// </summary>
    [SerializeField] [EventRef] private string eventRef_Jump = string.Empty;
    [EventRef]
    [SerializeField] private string eventRef_LandGround = string.Empty;
    [SerializeField] [EventRef] private string eventRef_LandWater = string.Empty;

    /// <summary>
    /// Horizontal distance between footstep sounds, stretched 1.5 times while sprinting, e.g. 0.25
    /// becomes 0.375.
    /// </summary>
    [SerializeField] private float stepDistance = 0.25f;
    [SerializeField] private float swimStepDistance = 0.25f;

    /// <summary>
    /// Upper bound for the downward speed passed to the fall sound's velocity parameter.
    /// </summary>
    [SerializeField] private float fallSoundMaxValue = 20f;

    /// <summary>
    /// The footstep emitter's event is read in Awake, so it must be assigned; the 2D fall emitter
    /// plays for the local player and the 3D one for remote players.
    /// </summary>
    [SerializeField] private StudioEventEmitter eventEmitter_footstep = null;
    [SerializeField] private StudioEventEmitter eventEmitter_swim = null;
    [SerializeField] private StudioEventEmitter eventEmitter_fall3D = null;
    [SerializeField] private StudioEventEmitter eventEmitter_fall2D = null;

    private EventInstance eventInstance_jump;
    private EventInstance eventInstance_land;

    private string defaultWalkSound;

    #endregion

    #region Fall
    /// <summary>
    /// Damage is baseFallDamage + duration² × fallDamageMultiplier, capped at maxFallDamage; with
    /// these defaults even the shortest qualifying fall of 1.4 s gives 15 + 1.96 × 20 = 54.2,
    /// already above the cap of 50.
    /// </summary>
    [SerializeField] private float fallDamageMultiplier = 20f;
    [SerializeField] private float minimumFallDuration = 1.4f;
    [SerializeField] private float baseFallDamage = 15f;
    [SerializeField] private float maxFallDamage = 50f;

    /// <summary>
    /// Static, so every subscriber hears changes from any instance, but only the local player's
    /// CameraSubmersionChanged invokes it.
    /// </summary>
    public static Action<SubmersionState> CameraSubmersionAction;
    private Vector3 moveDirection = Vector3.zero;
    /// <summary>
    /// A small downward y used while grounded so each Move still presses into the floor, which
    /// CharacterController needs in order to keep reporting isGrounded.
    /// </summary>
    private float defaultCharacterGroundedFallSpeed = -0.1f;
    /// <summary>
    /// Shared by footstep and swim sounds; the footstep path stores it in raft-local space while
    /// parented to the raft and in world space otherwise.
    /// </summary>
    private Vector3 lastPlayedFootstepPos;
    private float _currentFallDuration;

    private WaterCamera waterCamera;
    private SubmersionState submersionState;
    #endregion

    [HideInInspector] public CharacterController controller;

    /// <summary>
    /// Velocity pushed in by other systems, whose y component also carries gravity and jumps; the
    /// horizontal part is clamped and damped every frame according to the controller mode.
    /// </summary>
    public Vector3 externalVelocity;
    public float maxExternalWaterVelocity;
    public float maxExternalGroundedVelocity;
    [SerializeField] private bool recentlyJumped;
    /// <summary>
    /// While above zero, landing does not reset externalVelocity.y and the close-ground check does
    /// not zero the horizontal push; Update counts it down and clamps it at exactly zero.
    /// </summary>
    private float resetVelocityOnGroundedTimer;
    public float externalVelocityGroundedDamping = 1f;
    public float externalVelocityWaterDamping = 2f;
    public float externalVelocityGroundControll = 0.1f;
    public float externalVelocityWaterControll = 0.2f;

    private Transform camTransform;
    /// <summary>
    /// Transform the player is parented to while standing on the raft; taken from GameManager in
    /// Start and looked up again in SetCorrectGroundParent if still missing.
    /// </summary>
    private Transform lockedPivot;

    [HideInInspector] public WaterFloatOxygenBounds waterFloat;
    /// <summary>
    /// Captured in Awake before crouching moves the pivot, so it remains the standing baseline.
    /// </summary>
    private Vector3 originalPlayerPivotPosition;

    /// <summary>
    /// True only when the direct parent is lockedPivot; with no parent, or a null lockedPivot and
    /// some other parent, it is false.
    /// </summary>
    public bool HasRaftAsParent
    {
        get
        {
            if (transform == null || transform.parent == null)
            {
                return false;
            }

            return transform.parent == lockedPivot;
        }
    }

    /// <summary>
    /// Set as the last step of Start; SwitchControllerType ignores every request until then.
    /// </summary>
    private bool completelyStarted;

    #region Properties

    public SubmersionState SubmersionState
    {
        get { return submersionState; }
    }

    public float GroundVelocityModifier { get => groundVelocityModifier; set => groundVelocityModifier = value; }
    public float WaterVelocityModifier { get => waterVelocityModifier; set => waterVelocityModifier = value; }

    public bool CanCoyoteJump
    {
        get
        {
            return CurrentFallDuration < coyoteJumpDuration;
        }
    }

    /// <summary>
    /// A recent jump overrides both real grounding and the coyote window.
    /// </summary>
    public bool IsConsideredGrounded
    {
        get
        {
            return (IsGrounded || CanCoyoteJump) && !recentlyJumped;
        }
    }

    public bool IsGrounded
    {
        get
        {
            return controller.isGrounded;
        }
    }

    public bool IsMovementFree { get => isMovementFree; set => isMovementFree = value; }

    /// <summary>
    /// Any of these conditions resets the fall timer each frame in HandleFalling, so time spent
    /// swimming, climbing or locked never counts as falling.
    /// </summary>
    public bool IsNotFreeFalling
    {
        get
        {
            return (controllerType == ControllerType.Water || climbing || !IsMovementFree);
        }
    }

    public float CurrentFallDuration
    {
        get
        {
            return _currentFallDuration;
        }
    }

    /// <summary>
    /// Measured from the transform to the point of the sphere cast in Update, which only runs for
    /// the local player; with no hit it returns float.MaxValue.
    /// </summary>
    public float DistanceToObstructionUnderneath
    {
        get
        {
            if (HasObstructionUnderneath)
            {
                return Vector3.Distance(transform.position, groundRaycastHit.point);
            }

            return float.MaxValue;
        }
    }

    public bool HasObstructionUnderneath
    {
        get
        {
            return groundRaycastHit.collider != null;
        }
    }

    /// <summary>
    /// True when the camera is not submerged or the water float reports an oxygen region, so an
    /// oxygen region counts as breathable even under the surface.
    /// </summary>
    public bool IsWithinOxygenRegion
    {
        get
        {
            return submersionState == SubmersionState.None || waterFloat.HasOxygenRegion;
        }
    }

    #endregion

    /// <summary>
    /// Written by SetNetworkProperties and consumed by the remote branch of Update.
    /// </summary>
    public bool networkGrounded = false;
    /// <summary>
    /// When true, networkPosition is in lockedPivot's local space, and Update parents the player to
    /// the raft before interpolating localPosition.
    /// </summary>
    private bool networkPositionIsLocalLockedPivot = false;
    private Vector3 networkPosition;
    private float networkRotationY;
    private float networkRotationX;

    private Network_Player playerNetwork;
    [HideInInspector] public bool justLanded = false;
    private RaycastHit groundRaycastHit;

    private bool autoRun = false;

    private Settings settings;
    private bool runToggled = false;

    /// <summary>
    /// Allows one coyote jump per airborne period; cleared each frame the ground controller is
    /// grounded and not climbing.
    /// </summary>
    private bool usedCoyoteJump = false;

    [HideInInspector]
    public bool rotateWithBuoyancy;

    public bool climbing = false;
    public bool airPillar;
    public bool crouching = false;
    public Transform ladder;
    public PlayerStats playerStats;
    public Terrain_GroundRaycaster terrainRaycaster;
    private float originalControllerColliderHeight;

    [Space(10)]
    public ControllerType controllerType;
    public bool moving;
    public bool sprinting;
    /// <summary>
    /// Toggled by mouse button 4 when cheats are enabled; it quadruples ground sprint speed and
    /// makes swim speed five times swimSpeed while Sprint is held.
    /// </summary>
    private bool cheatSprinting;
    /// <summary>
    /// Length of the downward ray in SetGroundMaterial that picks the raft or non-raft footstep
    /// material.
    /// </summary>
    public float groundRayLength;
    public float downwardSlopeRayLength;
    public float submersionCameraOffset;

    /// <summary>
    /// Caches sibling components and subscribes to death, then records the collider height and
    /// pivot position before crouching can change them.
    /// </summary>
    private void Awake()
    {
        playerNetwork = GetComponent<Network_Player>();
        waterFloat = GetComponent<WaterFloatOxygenBounds>();
        controller = GetComponent<CharacterController>();
        playerStats = GetComponent<PlayerStats>();
        playerStats.OnDeath += OnPlayerDeath;

        originalControllerColliderHeight = controller.height;
        originalPlayerPivotPosition = playerNetwork.playerPivot.localPosition;
        defaultWalkSound = eventEmitter_footstep.Event;
    }

    /// <summary>
    /// Start runs after every Awake, so Network_Player's camera and the GameManager pivot are
    /// fetched here; lockedPivot stays null without a GameManager.
    /// </summary>
    private void Start()
    {
        camTransform = playerNetwork.CameraTransform;
        if (GameManager.Singleton != null)
        {
            lockedPivot = GameManager.Singleton.lockedPivot;
        }

        waterCamera = playerNetwork.CameraTransform.GetComponent<WaterCamera>();

        if (playerNetwork.IsLocalPlayer)
        {
            Helper.SetCursorVisibleAndLockState(false, CursorLockMode.Locked);
        }

        // The fall loop starts once and keeps playing; only its velocity parameter changes
        // loudness afterwards.
        if (playerNetwork.IsLocalPlayer)
        {
            eventEmitter_fall2D.Play();
        }
        else
        {
            eventEmitter_fall3D.Play();
        }

        // The instances are attached just below the player's transform so they follow it; they are
        // released in OnDestroy.
        eventInstance_jump = RuntimeManager.CreateInstance(eventRef_Jump);
        eventInstance_land = RuntimeManager.CreateInstance(eventRef_LandGround);
        RuntimeManager.AttachInstanceToGameObject(eventInstance_land, transform, -Vector3.up, false);
        RuntimeManager.AttachInstanceToGameObject(eventInstance_jump, transform, -Vector3.up, false);

        lastPlayedFootstepPos = transform.position;
        settings = ComponentManager<Settings>.Value;
        completelyStarted = true;
    }

    private void Update()
    {
        // Only the local player simulates physics and input; remote players are interpolated in
        // the else branch.
        if (playerNetwork.IsLocalPlayer)
        {
            // A 0.5 radius sphere cast downward whose hit drives parenting, terrain raycasting and
            // DistanceToObstructionUnderneath; on a miss the hit's collider is null.
            Physics.SphereCast(transform.position, 0.5f, Vector3.down, out groundRaycastHit, 100f + BlockCreator.MaxHeight, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);

            // Submersion
            float surfaceY = 0f;
            // The surface height comes from the oxygen region when there is one, otherwise from
            // the float component's previous y.
            if (waterFloat.HasOxygenRegion)
            {
                surfaceY = waterFloat.oxygenRegionComponent.SurfacePointY;
            }
            else
            {
                surfaceY = waterFloat.PrevYPos;
            }

            float cameraY = playerNetwork.Camera.transform.position.y;
            // Passing None here never changes the controller type, because CameraSubmersionChanged
            // only switches on Full; leaving water is handled inside WaterControll. The flag is
            // false only while cheats are on and the flight camera is enabled.
            if (cameraY > surfaceY)
            {
                CameraSubmersionChanged(SubmersionState.None, !Cheat.UseCheats || !playerNetwork.flightCamera.enabled);
            }

            // Inside an oxygen region this forces None even with the camera below the surface, and
            // the next check is then skipped because HasOxygenRegion is true.
            if (IsWithinOxygenRegion)
            {
                CameraSubmersionChanged(SubmersionState.None, false);
            }

            if (cameraY <= surfaceY && !waterFloat.HasOxygenRegion)
            {
                CameraSubmersionChanged(SubmersionState.Full, !Cheat.UseCheats || !playerNetwork.flightCamera.enabled);
            }

            // A dead local player skips movement entirely; the corpse is handled further down.
            if (!playerNetwork.PlayerScript.IsDead)
            {
                // Clamping at zero matters because GroundControll checks the timer with an exact
                // comparison to 0.
                if (resetVelocityOnGroundedTimer > 0f)
                {
                    resetVelocityOnGroundedTimer = Mathf.Clamp(resetVelocityOnGroundedTimer - Time.deltaTime, 0f, float.MaxValue);
                }

                // Terrain detection only runs on the ground controller with something below;
                // otherwise the raycaster is reset so no stale terrain type lingers.
                if (controllerType == ControllerType.Ground && groundRaycastHit.collider != null)
                {
                    terrainRaycaster.DoRay();
                }
                else
                {
                    terrainRaycaster.Reset();
                }

                if (controllerType == ControllerType.Ground)
                {
                    GroundControll(groundRaycastHit);

                    // On slippery terrain part of the input is converted into sliding external
                    // velocity instead of direct control.
                    if (terrainRaycaster.IsCurrentTerrainIDUsingCustomFriction())
                    {
                        SO_TerrainType terrainType = terrainRaycaster.CurrentTerrainType;
                        Vector3 moveDirectionXZ = moveDirection.XZOnly().normalized;
                        // Removes the uncontrolled share of horizontal input, e.g.
                        // normalMovementControll 0.2 takes away 80% of it; the direction for
                        // acceleration was taken before this reduction.
                        Vector3 lostControl = moveDirection.XZOnly() * (1f - terrainType.normalMovementControll);
                        moveDirection -= lostControl;

                        AddExternalVelocity(moveDirectionXZ * terrainType.externalVelocityAcceleration * Time.deltaTime);
                        ClampExternalVelocity(terrainType.maxExternalVelocity);
                        externalVelocity.x = Mathf.MoveTowards(externalVelocity.x, 0f, terrainType.externalVelocityGroundedDamping * Time.deltaTime);
                        externalVelocity.z = Mathf.MoveTowards(externalVelocity.z, 0f, terrainType.externalVelocityGroundedDamping * Time.deltaTime);
                    }
                    else
                    {
                        // Ordinary ground uses the controller's own clamp and damping values.
                        ClampExternalVelocity(maxExternalGroundedVelocity);
                        externalVelocity.x = Mathf.MoveTowards(externalVelocity.x, 0f, externalVelocityGroundedDamping * Time.deltaTime);
                        externalVelocity.z = Mathf.MoveTowards(externalVelocity.z, 0f, externalVelocityGroundedDamping * Time.deltaTime);
                    }
                }
                else if (controllerType == ControllerType.Water)
                {
                    // Water control builds moveDirection first, and the horizontal push is then
                    // clamped and damped more strongly by default (2 versus 1 per second).
                    WaterControll();
                    ClampExternalVelocity(maxExternalWaterVelocity);
                    externalVelocity.x = Mathf.MoveTowards(externalVelocity.x, 0f, externalVelocityWaterDamping * Time.deltaTime);
                    externalVelocity.z = Mathf.MoveTowards(externalVelocity.z, 0f, externalVelocityWaterDamping * Time.deltaTime);
                }

                // The push is added horizontally, plus a steering term along the input direction
                // sized by the full externalVelocity magnitude, including its y part, times the
                // ground control factor, e.g. speed 4 × 0.1 adds 0.4.
                if (externalVelocity.XZOnly() != Vector3.zero)
                {
                    Vector3 externalControl = moveDirection.XZOnly().normalized * (externalVelocity.magnitude * externalVelocityGroundControll);
                    moveDirection += externalVelocity.XZOnly() + externalControl;
                }

                // moveDirection is a per-second velocity, so it is scaled by deltaTime here;
                // OnControllerColliderHit fires during this call and updates the ground contact
                // fields.
                controller.Move(moveDirection * Time.deltaTime);
                // Runs after the main move so it can snap or push based on the contacts that move
                // produced.
                HandleSlopes();
            }

            // Fall duration is tracked only when the game mode enables fall damage.
            if (GameModeValueManager.GetCurrentGameModeValue().playerSpecificVariables.recieveFallDamage)
            {
                HandleFalling();
            }
        }
        else
        {
            // Captured before interpolation so the frame's displacement can drive animation and
            // sounds.
            Vector3 oldPosition = transform.position;

            // Interpolation only happens when the bed, resurrect and network manager components
            // exist and none of them holds the player in place.
            if (playerNetwork.BedComponent != null && !playerNetwork.BedComponent.Sleeping &&
                playerNetwork.RessurectComponent != null && !playerNetwork.RessurectComponent.BeingCarried &&
                playerNetwork.PlayerNetworkManager != null && !playerNetwork.PlayerNetworkManager.IsAttached &&
                isMovementFree)
            {
                if (!playerNetwork.PlayerScript.IsDead)
                {
                    // Yaw is lerped on the body, while pitch is applied to the model pivot only in
                    // water so swimmers tilt; on land the pivot is reset.
                    float rotationY = Mathf.LerpAngle(transform.eulerAngles.y, networkRotationY, Time.deltaTime * network_rotationLerpSpeed);
                    transform.eulerAngles = new Vector3(transform.eulerAngles.x, rotationY, transform.eulerAngles.z);

                    if (controllerType == ControllerType.Water)
                    {
                        Vector3 pivotRotation = playerNetwork.playerPivot.eulerAngles;
                        pivotRotation.x = Mathf.LerpAngle(pivotRotation.x, networkRotationX, Time.deltaTime * network_rotationLerpSpeed);
                        playerNetwork.playerPivot.eulerAngles = pivotRotation;
                    }
                    else
                    {
                        ResetPlayerPivotToOriginal();
                    }
                }

                // Parenting is decided before the position update so localPosition and position
                // are read in the same space as networkPosition.
                if (networkPositionIsLocalLockedPivot)
                {
                    transform.SetParentSafe(lockedPivot);
                }
                else
                {
                    transform.SetParentSafe(null);
                }

                if (networkPositionIsLocalLockedPivot)
                {
                    // A gap above 10 units snaps straight to the target instead of sliding across
                    // it.
                    if (Vector3.Distance(transform.localPosition, networkPosition) > 10f)
                    {
                        transform.localPosition = networkPosition;
                    }

                    transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, Time.deltaTime * network_movementLerpSpeed);
                }
                else
                {
                    if (Vector3.Distance(transform.position, networkPosition) > 10f)
                    {
                        transform.position = networkPosition;
                    }

                    transform.position = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * network_movementLerpSpeed);
                }
            }

            // A grounded remote player's vertical animation velocity is zeroed so it does not keep
            // a falling pose.
            if (controller.isGrounded)
            {
                playerNetwork.Animator.animTargetVelocity.y = 0f;
                playerNetwork.Animator.anim.SetFloat("VelocityY", 0f);
            }

            // moving is derived from actual displacement because remote players have no input to
            // read.
            float move_mag = (transform.position - oldPosition).magnitude;
            moving = move_mag > moveMagLimit;

            SetGroundMaterial();
            HandleFootstepSound();
            // Vertical displacement per frame times 10 stands in for a falling speed; only
            // downward motion yields a nonzero fall sound.
            HandleFallSound((transform.position.y - oldPosition.y) * 10f);
            HandleSwimSound();
        }

        // Crouch
        controller.height = crouching ? originalControllerColliderHeight / crouchHeight : originalControllerColliderHeight;
        // Both height and center are recomputed every frame for all players, so remote crouching
        // from the network resizes the collider too.
        controller.center = crouching ? new Vector3(0, -originalControllerColliderHeight / (crouchHeight * 2f), 0) : Vector3.zero;
        // Only the local camera pivot is lowered; MoveTowards gives a smooth crouch at
        // crouchSpeed.
        if (playerNetwork.IsLocalPlayer)
        {
            Vector3 originalCrouchPos = originalPlayerPivotPosition;

            if (playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel)
            {
                originalCrouchPos.y -= 0.05f;
            }
            else
            {
                originalCrouchPos.y -= crouchHeightCamera;
            }

            Vector3 crouchTogglePos = crouching ? originalCrouchPos : originalPlayerPivotPosition;
            playerNetwork.playerPivot.localPosition = Vector3.MoveTowards(playerNetwork.playerPivot.localPosition, crouchTogglePos, Time.deltaTime * crouchSpeed);
        }

        // A dead local player is pinned when ground lies within 1 unit, otherwise it drifts to the
        // surface or falls.
        if (playerNetwork.PlayerScript.IsDead)
        {
            if (playerNetwork.IsLocalPlayer)
            {
                // This 1-unit ray is separate from the sphere cast and decides whether the body
                // has come to rest.
                bool onGround = Physics.Raycast(transform.position, Vector3.down, out RaycastHit playerRaycastHit, 1f, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);

                // Resting on the raft keeps the body parented to the raft; resting on anything
                // else detaches it, and the controller is then disabled.
                if (onGround)
                {
                    GameObject groundObject = playerRaycastHit.transform.gameObject;
                    if (Helper.ObjectIsOnLayer(groundObject, LayerMasks.MASK_GroundMask_Raft))
                    {
                        if (!HasRaftAsParent)
                        {
                            transform.SetParent(lockedPivot);
                        }
                    }
                    else
                    {
                        if (transform.parent != null)
                            transform.SetParent(null);
                    }

                    waterFloat.setToSurface = false;
                    IsMovementFree = false;
                    controller.enabled = false;
                    externalVelocity = Vector3.zero;
                }
                else
                {
                    if (transform.parent != null)
                        transform.SetParent(null);

                    // A body in water floats to the surface unless death happened underwater.
                    waterFloat.setToSurface = controllerType == ControllerType.Water && !playerNetwork.PlayerScript.diedUnderWater;

                    // Only a body that is not floating and did not die underwater keeps falling
                    // under gravity; externalVelocity.y accumulates the speed.
                    if (!waterFloat.setToSurface && !playerNetwork.PlayerScript.diedUnderWater)
                    {
                        IsMovementFree = true;
                        controller.enabled = true;
                        externalVelocity.y -= gravity * Time.deltaTime;
                        controller.Move(Vector3.up * externalVelocity.y * Time.deltaTime);
                    }
                    else
                    {
                        IsMovementFree = false;
                        controller.enabled = false;
                        externalVelocity = Vector3.zero;
                    }
                }

                playerNetwork.Animator.anim.SetBool("InAir", !onGround);
            }

            playerNetwork.Animator.anim.SetBool("InWater", controllerType == ControllerType.Water);
        }

        // Runs for every player every frame to strip unwanted tilt after movement.
        HandleRotationOfPlayer();

        if (Cheat.UseCheats && Input.GetMouseButtonDown(4))
        {
            cheatSprinting = !cheatSprinting;
        }
    }

    /// <summary>
    /// Stops and releases the instances created in Start.
    /// </summary>
    private void OnDestroy()
    {
        eventInstance_jump.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
        eventInstance_land.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Auto-run does not survive the component being disabled.
    /// </summary>
    private void OnDisable()
    {
        autoRun = false;
    }

    /// <summary>
    /// Runs every physics step inside the trigger, so a ladder refused while carrying an item is
    /// picked up as soon as jumping is allowed again.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Ladder" && playerNetwork.CarryingComponent.CanJumpWithCarriedItem)
        {
            climbing = true;
            ladder = other.transform;
        }
        else if (other.tag == "AirPillar")
        {
            airPillar = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Ladder")
        {
            DetachFromLadders();
        }
        else if (other.tag == "AirPillar")
        {
            airPillar = false;
        }
    }

    /// <summary>
    /// Fires for any contact during Move, including walls, so currentGroundAngle reflects the last
    /// contact of the last move, e.g. a wall gives a normal y near 0.
    /// </summary>
    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        currentGroundAngle = hit.normal.y;
        groundAngle = hit.normal.normalized;
        groundPoint = hit.point;
    }

    /// <summary>
    /// Death drops the player off ladders and out of air pillars.
    /// </summary>
    private void OnPlayerDeath()
    {
        DetachFromLadders();
        airPillar = false;
    }

    /// <summary>
    /// Records the submersion state and raises CameraSubmersionAction when it changes; on Full it
    /// can also switch to the water controller.
    /// </summary>
    public void CameraSubmersionChanged(SubmersionState state, bool setControllerType)
    {
        // Only do logic for the local player
        if (!playerNetwork.IsLocalPlayer)
        {
            return;
        }

        // Only send the state if it's a new state
        if (submersionState != state)
        {
            // Partial is stored as Full, so submersionState is never Partial; a Partial request
            // while already Full still counts as a change and raises the action with Full again.
            if (state == SubmersionState.Partial)
            {
                state = SubmersionState.Full;
            }

            submersionState = state;
            CameraSubmersionAction?.Invoke(submersionState);
        }

        // Only Full can switch the controller, and never while climbing.
        if (setControllerType)
        {
            switch (submersionState)
            {
                case SubmersionState.None:
                case SubmersionState.Partial:
                    {
                        break;
                    }
                case SubmersionState.Full:
                    {
                        if (!climbing)
                        {
                            SwitchControllerType(ControllerType.Water);
                        }

                        break;
                    }
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Applies one network update for a remote player: animator speed, target pose, grounded flag,
    /// controller type, raft parenting, sounds and crouching.
    /// </summary>
    public void SetNetworkProperties(Message_Player_Update msg)
    {
        Vector4 vel = msg.AnimationVelocity;
        if (playerNetwork.Animator != null)
        {
            if (vel.x != 0 || vel.z != 0)
            {
                playerNetwork.Animator.anim.SetFloat("MoveSpeed", 1);
            }
            else
            {
                playerNetwork.Animator.anim.SetFloat("MoveSpeed", 0);
            }
        }

        networkPosition = msg.Position;

        networkRotationX = msg.RotationX;
        networkRotationY = msg.RotationY;

        networkGrounded = msg.ControllerIsGrounded;

        // SwitchControllerType can refuse, for example while being carried or before Start, so the
        // mismatch is simply tried again on the next message.
        if (controllerType != msg.ControllerType)
        {
            SwitchControllerType(msg.ControllerType);
        }

        networkPositionIsLocalLockedPivot = msg.RaftAsParent;

        // The jump sound is only played for remote players on the ground controller.
        if (controllerType == ControllerType.Ground)
        {
            for (int i = 0; i < msg.anim_triggers.Length; i++)
            {
                if (msg.anim_triggers[i] == "Jump")
                {
                    RuntimeManager.PlayOneShot(eventRef_Jump, transform.position);
                }
            }
        }

        if (msg.Anim_JustLanded)
        {
            eventInstance_land.start();
        }

        crouching = msg.Anim_Crouching;
    }

    public void SetNetworkPosition(Vector3 position)
    {
        networkPosition = position;
    }

    public void ResetPlayerPivotToOriginal()
    {
        if (playerNetwork != null && playerNetwork.playerPivot != null)
        {
            playerNetwork.playerPivot.localPosition = originalPlayerPivotPosition;
            playerNetwork.playerPivot.localEulerAngles = Vector3.zero;
        }
    }

    public void ParentPlayerToLockedPivot()
    {
        if (transform != null && lockedPivot != null)
        {
            transform.SetParentSafe(lockedPivot);
        }
    }

    /// <summary>
    /// A timer of zero or less leaves any running reset timer as it was; only a positive value
    /// replaces it.
    /// </summary>
    public void SetExternalVelocity(Vector3 velocity, float resetVelocityOnGroundedTimer = 0f)
    {
        externalVelocity = velocity;
        if (resetVelocityOnGroundedTimer > 0f)
        {
            this.resetVelocityOnGroundedTimer = resetVelocityOnGroundedTimer;
        }
    }

    public void AddExternalVelocity(Vector3 velocity, float resetVelocityOnGroundedTimer = 0f)
    {
        externalVelocity += velocity;
        if (resetVelocityOnGroundedTimer > 0f)
        {
            this.resetVelocityOnGroundedTimer = resetVelocityOnGroundedTimer;
        }
    }

    public void ResetExternalVelocity()
    {
        externalVelocity = Vector3.zero;
        resetVelocityOnGroundedTimer = 0;
    }

    /// <summary>
    /// Refuses when the type is unchanged, while the player is being carried, or before Start
    /// finishes; controllerType is only written after the switch's effects have run.
    /// </summary>
    public void SwitchControllerType(ControllerType newType)
    {
        if (newType == controllerType)
        {
            return;
        }

        if (playerNetwork.RessurectComponent.BeingCarried)
        {
            return;
        }

        if (!completelyStarted)
        {
            return;
        }

        switch (newType)
        {
            // Leaving water clears floating and air pillars, swaps camera bob and animation,
            // levels a remote model's pitch and plays a splash.
            case ControllerType.Ground:
                {
                    airPillar = false;
                    waterFloat.setToSurface = false;

                    // Switch Camera Bob
                    if (playerNetwork.IsLocalPlayer)
                        playerNetwork.cameraBobAnimator.SetBool("InWater", false);

                    // Animations
                    playerNetwork.Animator.anim.SetBool("InWater", false);

                    // Reset model pivot
                    if (!playerNetwork.IsLocalPlayer)
                    {
                        Vector3 rot = playerNetwork.playerPivot.eulerAngles;
                        rot.x = 0;
                        playerNetwork.playerPivot.eulerAngles = rot;
                    }

                    RuntimeManager.PlayOneShot(eventRef_LandWater, transform.position);

                    if (!playerNetwork.IsLocalPlayer)
                    {
                        ParticleManager.PlaySystem("WaterSplash_Player", transform.position, true);
                    }

                    break;
                }
            case ControllerType.Water:
                {
                    // Entering water is refused while parented to the raft, and returning here
                    // leaves controllerType unchanged.
                    if (HasRaftAsParent)
                    {
                        return;
                    }

                    // Crouching is cancelled and the horizontal push dropped so a slide does not
                    // carry over into swimming.
                    crouching = false;

                    externalVelocity.x = 0;
                    externalVelocity.z = 0;

                    // Switch Camera Bob
                    if (playerNetwork.IsLocalPlayer)
                        playerNetwork.cameraBobAnimator.SetBool("InWater", true);

                    // Animations
                    playerNetwork.Animator.anim.SetBool("InWater", true);
                    playerNetwork.Animator.anim.SetBool("InAir", false);
                    playerNetwork.Animator.anim.SetBool("Crouching", false);

                    RuntimeManager.PlayOneShot(eventRef_LandWater, transform.position);

                    // Resets the fall loop so no whoosh keeps playing after entering water.
                    eventEmitter_fall2D.SetParameter("velocity", 0);
                    eventEmitter_fall3D.SetParameter("velocity", 0);

                    if (!playerNetwork.IsLocalPlayer)
                    {
                        ParticleManager.PlaySystem("WaterSplash_Player", transform.position, true);
                    }

                    break;
                }
        }

        controllerType = newType;
    }

    /// <summary>
    /// Removes pitch and roll from the player transform, choosing local or world angles depending
    /// on the mode.
    /// </summary>
    public void HandleRotationOfPlayer()
    {
        // The local first-person player in water is not levelled here, so its transform can keep a
        // tilt.
        if (playerNetwork.IsLocalPlayer && !playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel)
        {
            if (controllerType == ControllerType.Ground)
            {
                // On a raft, while aiming a placeable or while ziplining, angles are levelled
                // relative to the parent; otherwise they are levelled in world space unless
                // carried or dead.
                if (rotateWithBuoyancy || playerNetwork.BlockCreator.aimingWithPlaceable || playerNetwork.Animator.IsInFullBodyAnimation(PlayerFullBodyAnimation.Ziplining_4))
                {
                    transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
                }
                else
                {
                    if (!playerNetwork.RessurectComponent.BeingCarried && !Player.LocalPlayerIsDead)
                    {
                        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                    }
                }
            }
        }
        else
        {
            // Remote players and third-person models are always levelled relative to their parent.
            transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        }
    }

    public void ResetFallDuration()
    {
        _currentFallDuration = 0;
    }

    /// <summary>
    /// Parents the player to the raft pivot when standing on raft geometry and detaches it on
    /// non-raft ground or when airborne with nothing below.
    /// </summary>
    public void SetCorrectGroundParent(RaycastHit groundHit)
    {
        if (lockedPivot == null)
        {
            if (GameManager.Singleton != null)
            {
                lockedPivot = GameManager.Singleton.lockedPivot;
            }
        }

        bool groundIsNonRaft = false;
        bool hasGround = groundHit.collider != null;
        if (hasGround)
        {
            GameObject currentGroundObject = groundHit.transform.gameObject;
            // Any ground outside the non-raft layer mask is treated as raft here.
            groundIsNonRaft = Helper.ObjectIsOnLayer(currentGroundObject, LayerMasks.MASK_GroundMask_NonRaft);

            // Slopes
            if (groundHit.distance < 0.4f && resetVelocityOnGroundedTimer <= 0f && !terrainRaycaster.IsCurrentTerrainIDUsingCustomFriction())
            {
                // Within 0.4 units of ground, with no reset timer and normal friction, the
                // horizontal push is cleared so knockback does not keep sliding after landing.
                externalVelocity.x = externalVelocity.z = 0;
            }

            if (!groundIsNonRaft)
            {
                if (transform.parent == null)
                {
                    transform.SetParent(lockedPivot);
                }
                else if (!HasRaftAsParent)
                {
                    transform.SetParent(lockedPivot);
                }
            }
        }

        // Detaches when the sphere cast found nothing and the controller is airborne, or when the
        // ground is non-raft.
        if ((!hasGround && !controller.isGrounded && transform.parent != null) || (hasGround && groundIsNonRaft))
        {
            transform.SetParent(null);
        }
    }

    public void DetachFromLadders()
    {
        climbing = false;
        ladder = null;
    }

    /// <summary>
    /// Keeps ground movement stuck to slopes: snaps an airborne player down onto close ground, and
    /// on custom-friction terrain adds a downhill push.
    /// </summary>
    private void HandleSlopes()
    {
        if (controllerType == ControllerType.Ground)
        {
            #region Slope rotation
            Debug.DrawRay(groundPoint, groundAngle, Color.magenta);

            if (terrainRaycaster.IsCurrentTerrainIDUsingCustomFriction())
            {
                // Normal plus down keeps only the downhill part, e.g. a flat normal (0,1,0) gives
                // zero, and a 45° normal (0.71,0.71,0) gives (0.71,-0.29,0).
                AddExternalVelocity((groundAngle + Vector3.down) * 1f);
            }

            // Only a descending, not-climbing, not-just-jumped airborne player is snapped, which
            // keeps walking off small steps or down ramps grounded.
            if (!climbing && !controller.isGrounded && !recentlyJumped)
            {
                if (externalVelocity.y <= 0)
                {
                    // The ray starts half the current collider height below the transform, so
                    // crouching shortens the offset.
                    Vector3 rayPos = transform.position - (Vector3.up * (controller.height / 2f));
                    bool hit = Physics.Raycast(rayPos, Vector3.down, out RaycastHit slopeHit, downwardSlopeRayLength, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);
                    Debug.DrawRay(rayPos, Vector3.down * downwardSlopeRayLength, hit ? Color.red : Color.yellow);
                    if (hit)
                    {
                        // Gaps smaller than slopeMinDistance are left to gravity, and a snap skips
                        // the steep-contact push below.
                        if (slopeHit.distance >= slopeMinDistance)
                        {
                            controller.Move(Vector3.down * slopeHit.distance);
                            return;
                        }
                    }
                }
            }
            else if (terrainRaycaster.IsCurrentTerrainIDUsingCustomFriction() || transform.position.y > 2)
            {
                // Reached when grounded, climbing or just jumped, on custom friction or above y 2;
                // with the default threshold of 0, it fires for contacts whose normal y is at or
                // below 0.
                if (currentGroundAngle <= minValidGroundAngle && !climbing && !recentlyJumped)
                {
                    if (groundAngle != Vector3.zero)
                    {
                        // Moves one unit down plus the normal scaled by deltaTime, then clears the
                        // stored normal so the push runs once per new contact.
                        controller.Move(Vector3.down + groundAngle * Time.deltaTime);
                        groundAngle = Vector3.zero;
                    }
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// Accumulates airborne time, resets it when the player is not really falling, and applies
    /// damage on landing.
    /// </summary>
    private void HandleFalling()
    {
        // The increment comes first so a frame spent swimming or climbing still ends at zero.
        _currentFallDuration += Time.deltaTime;

        if (IsNotFreeFalling)
        {
            ResetFallDuration();
        }

        if (controller.isGrounded)
        {
            OnHitGround();
        }
    }

    private void OnHitGround()
    {
        // Falls shorter than minimumFallDuration land without damage, but the timer is reset
        // either way.
        if (_currentFallDuration >= minimumFallDuration)
        {
            CalculateFallDamage(_currentFallDuration);
        }

        ResetFallDuration();
    }

    private void CalculateFallDamage(float p_fallDuration)
    {
        float damage = baseFallDamage;
        damage += (p_fallDuration * p_fallDuration) * fallDamageMultiplier;

        if (damage > maxFallDamage)
        {
            damage = maxFallDamage;
        }

        playerNetwork.Stats.Damage(damage, transform.position, Vector3.up, EntityType.FallDamage, null);
    }

    /// <summary>
    /// Clamps each horizontal axis on its own, so a diagonal push can reach about 1.41 times the
    /// limit, e.g. 5 on both axes gives about 7.07; y is untouched.
    /// </summary>
    private void ClampExternalVelocity(float value)
    {
        externalVelocity.x = Mathf.Clamp(externalVelocity.x, -value, value);
        externalVelocity.z = Mathf.Clamp(externalVelocity.z, -value, value);
    }

    /// <summary>
    /// Sets the material parameter on the footstep, jump and land sounds: 2 for non-raft ground, 1
    /// for anything else hit; a miss leaves the previous value.
    /// </summary>
    private void SetGroundMaterial()
    {
        bool onGround;
        onGround = Physics.Raycast(transform.position, Vector3.down, out RaycastHit playerRaycastHit, groundRayLength, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);

        if (onGround)
        {
            float surface = Helper.ObjectIsOnLayer(playerRaycastHit.transform.gameObject, LayerMasks.MASK_GroundMask_NonRaft) ? 2f : 1f;

            eventEmitter_footstep.SetParameter("material", surface);
            eventInstance_jump.setParameterValue("material", surface);
            eventInstance_land.setParameterValue("material", surface);
        }
    }

    /// <summary>
    /// Called only through Invoke by name after a jump, so renaming it would silently stop the
    /// cooldown from ending.
    /// </summary>
    private void ResetJump()
    {
        recentlyJumped = false;
    }

    private void HandleFallSound(float velocity)
    {
        // Only downward speed counts: -30 is clamped to -20 and gives 20, while any upward value
        // gives 0.
        float newVelocity = Math.Abs(Mathf.Clamp(velocity, -fallSoundMaxValue, 0));

        if (playerNetwork.IsLocalPlayer)
        {
            eventEmitter_fall2D.SetParameter("velocity", newVelocity);
        }
        else
        {
            eventEmitter_fall3D.SetParameter("velocity", newVelocity);
        }
    }

    #region Sound

    /// <summary>
    /// Plays a footstep each time the player has covered a step distance horizontally on the
    /// ground.
    /// </summary>
    private void HandleFootstepSound()
    {
        if (controllerType == ControllerType.Water)
        {
            return;
        }

        // Remote players also accept the network grounded flag, since their controller is moved by
        // interpolation rather than Move.
        if (playerNetwork.IsLocalPlayer)
        {
            if (!controller.isGrounded)
            {
                return;
            }
        }
        else
        {
            bool cond_OnGround = controller.isGrounded || networkGrounded;
            if (!cond_OnGround)
            {
                return;
            }
        }

        // On the raft, distances are measured in raft-local space so the raft's own motion does
        // not trigger steps.
        bool hasRaftAsParent = HasRaftAsParent;

        if (!moving)
        {
            lastPlayedFootstepPos = hasRaftAsParent ? transform.localPosition : transform.position;
            return;
        }

        Vector3 current = hasRaftAsParent ? transform.localPosition : transform.position;
        // Copying the stored y makes the distance horizontal only.
        current.y = lastPlayedFootstepPos.y;

        float currentMag = Vector3.Distance(lastPlayedFootstepPos, current);
        float stepSize = sprinting ? stepDistance * 1.5f : stepDistance;

        if (currentMag >= stepSize)
        {
            lastPlayedFootstepPos = hasRaftAsParent ? transform.localPosition : transform.position;

            // Without a detected terrain type the Terrain parameter falls back to 0.
            if (terrainRaycaster.CurrentTerrainType != null)
            {
                eventEmitter_footstep.SetParameter("Terrain", terrainRaycaster.CurrentTerrainType.terrainWalkSoundID);
            }
            else
            {
                eventEmitter_footstep.SetParameter("Terrain", 0f);
            }

            eventEmitter_footstep.Play();
        }
    }

    /// <summary>
    /// Plays a swim stroke per swimStepDistance travelled in water, measured in world space and
    /// sharing the footstep anchor.
    /// </summary>
    private void HandleSwimSound()
    {
        if (controllerType != ControllerType.Water)
        {
            return;
        }

        if (!moving)
        {
            lastPlayedFootstepPos = transform.position;
            return;
        }

        Vector3 current = transform.position;

        float currentMag = Vector3.Distance(lastPlayedFootstepPos, current);

        if (currentMag >= swimStepDistance)
        {
            lastPlayedFootstepPos = transform.position;

            eventEmitter_swim.Play();
        }
    }

    #endregion

    /// <summary>
    /// Toggles auto-run and, while active, replaces input with full forward movement and forces
    /// sprinting.
    /// </summary>
    private void HandleAutoRun(ref Vector3 input)
    {
        if (MyInput.GetButtonDown("AutoRun"))
        {
            autoRun = !autoRun;
        }

        // Any strafe or walk input cancels auto-run, including in the frame it was toggled on if a
        // key is already held.
        if (input.x != 0 || input.z != 0)
        {
            autoRun = false;
        }

        if (autoRun)
        {
            input.x = input.y = 0;
            input.z = 1;
            sprinting = true;
        }
    }

    /// <summary>
    /// Jumping needs free movement and no blocking carried item, plus either a contact normal y at
    /// or above minValidGroundAngle or a height below world y 2.
    /// </summary>
    private bool AllowJump()
    {
        if (!playerNetwork.CarryingComponent.CanJumpWithCarriedItem)
        {
            return false;
        }

        if (IsMovementFree)
        {
            if (currentGroundAngle >= minValidGroundAngle || transform.position.y < 2)
            {
                return true;
            }
        }

        return false;
    }

    #region Control
    /// <summary>
    /// Builds the local ground move for one frame: parenting and material, ladder checks, sprint,
    /// input, crouch, direction, gravity, jump, animator, speed, climbing, camera bob and sounds,
    /// in that order.
    /// </summary>
    private void GroundControll(RaycastHit groundHit)
    {
        SetCorrectGroundParent(groundHit);

        SetGroundMaterial();

        //Check ladder parent
        if (climbing)
        {
            // Climbing ends when the ladder reference is gone or the carried item forbids jumping.
            if (ladder == null || !playerNetwork.CarryingComponent.CanJumpWithCarriedItem)
            {
                DetachFromLadders();
            }
        }

        // With run toggle enabled, a press flips sprint; otherwise sprint is held. Both ignore
        // input while a menu is open.
        if (settings.controls.RunToggle)
        {
            if (MyInput.GetButtonDown("Sprint") && CanvasHelper.ActiveMenu == MenuType.None)
            {
                runToggled = !runToggled;
            }

            sprinting = runToggled;
        }
        else
        {
            sprinting = MyInput.GetButton("Sprint") && CanvasHelper.ActiveMenu == MenuType.None;
        }

        Vector3 input = new Vector3(MyInput.GetAxis("Strafe"), 0, MyInput.GetAxis("Walk"));
        // Auto-run can override both the input and the sprint decision above.
        HandleAutoRun(ref input);

        // Move masks

        moving = input != Vector3.zero;
        // Applied after auto-run so a locked player cannot walk through auto-run.
        if (!IsMovementFree)
        {
            sprinting = false;
            input = Vector3.zero;
            moving = false;
            moveDirection = Vector3.zero;
        }

        // Holding Crouch sets crouching; releasing it only stands up when the box cast finds no
        // ceiling within half the standing height.
        bool noobOne = MyInput.GetButton("Crouch");
        if (noobOne)
        {
            crouching = true;
        }

        bool underSomething = false;

        if (crouching)
        {
            // The box has half-extents of 0.125 and starts 0.25 below the transform.
            underSomething = Physics.BoxCast(transform.position - Vector3.up * 0.25f, Vector3.one / 8, Vector3.up, out RaycastHit hit, Quaternion.identity, originalControllerColliderHeight / 2f, LayerMasks.MASK_GroundMask, QueryTriggerInteraction.Ignore);
            Debug.DrawLine(transform.position, transform.position + Vector3.up * (originalControllerColliderHeight / 2f), underSomething ? Color.red : Color.green, 1);

            if (!underSomething && !noobOne)
            {
                crouching = false;
            }
        }

        // Third-person uses the camera's axes, walking uses the body's axes, and climbing uses the
        // camera's axes so looking up the ladder climbs.
        if (playerNetwork.currentModel.thirdPersonSettings.ThirdPersonState)
        {
            moveDirection = (camTransform.forward * input.z) + (camTransform.right * input.x);
        }
        else if (!climbing)
        {
            moveDirection = transform.right * input.x + transform.forward * input.z;
        }
        else
        {
            moveDirection = (camTransform.forward.normalized * input.z) + camTransform.right * input.x;
        }

        //Handle gravity
        if (controller.isGrounded && !climbing)
        {
            // Grounded: a landing faster than 4 downward plays the land sound, and unless a reset
            // timer is running the vertical speed settles at the small grounded value.
            usedCoyoteJump = false;

            if (externalVelocity.y < -4)
            {
                eventInstance_land.start();
                justLanded = true;
            }

            if (resetVelocityOnGroundedTimer == 0f)
            {
                externalVelocity.y = defaultCharacterGroundedFallSpeed;
            }
        }
        else
        {
            // Gravity accumulates in externalVelocity.y, which later becomes moveDirection.y.
            externalVelocity.y -= gravity * Time.deltaTime;
        }

        //Handle jumping
        if (!underSomething && !climbing && AllowJump() && MyInput.GetButton("Jump"))
        {
            // A coyote jump needs the player airborne, inside the window, not already used and not
            // just jumped; a normal jump needs real grounding.
            bool doJump = false;

            if (CanCoyoteJump && !usedCoyoteJump && !controller.isGrounded && !recentlyJumped)
            {
                usedCoyoteJump = true;
                doJump = true;
            }
            else if (controller.isGrounded) // Normal jump
            {
                doJump = true;
            }

            if (doJump)
            {
                recentlyJumped = true;
                playerNetwork.Animator.SetAnimation(PlayerAnimation.Trigger_Jump, false);
                // Cancelling first restarts the cooldown rather than letting an earlier ResetJump
                // end it early.
                CancelInvoke("ResetJump");
                Invoke("ResetJump", jumpCooldown);
                externalVelocity.y = jumpSpeed;
                eventInstance_jump.start();
            }
        }

        // Ladders and noclip ignore gravity and pushes.
        if (climbing || playerNetwork.UsingNoclip)
        {
            externalVelocity = Vector3.zero;
        }

        // Maps the camera pitch from 0..360 to a signed angle, e.g. 350 becomes -10.
        float minMaxY = camTransform.eulerAngles.x > 180 ? -(360 - camTransform.eulerAngles.x) : camTransform.eulerAngles.x;

        // Animator velocity: strafe is mirrored when walking backward, y carries the vertical
        // speed, and w is the look pitch mapped to -1..1 or a fixed 0.2 in third person.
        Vector4 velocity = Vector4.zero;
        velocity.x = input.z < 0 ? -input.x : input.x;
        velocity.y = externalVelocity.y;
        velocity.z = input.z;
        velocity.w = playerNetwork.currentModel.thirdPersonSettings.ThirdPersonModel ? .2f : Helper.MapValue(playerNetwork.PlayerScript.mouseLookYScript.minimumY, playerNetwork.PlayerScript.mouseLookYScript.maximumY, minMaxY, -1, 1);

        // Sprinting adds 0.5 on each active axis, e.g. forward becomes 1.5.
        if (sprinting)
        {
            if (input.x != 0)
            {
                velocity.x += input.x < 0 ? -0.5f : 0.5f;
            }
            if (input.z != 0)
            {
                velocity.z += input.z < 0 ? -0.5f : 0.5f;
            }
        }

        // Scales all four components, including the vertical speed and the look value.
        if (GroundVelocityModifier != 0) velocity *= GroundVelocityModifier;

        // Bad well-being caps the animation at a walk.
        if (Stat_WellBeing.Factor == WellBeing.Bad)
        {
            velocity.x = Mathf.Clamp(velocity.x, -.5f, .5f);
            velocity.z = Mathf.Clamp(velocity.z, -.5f, .5f);
        }

        playerNetwork.Animator.SetAnimVelocity(velocity);
        playerNetwork.Animator.anim.SetBool("InAir", !controller.isGrounded);
        playerNetwork.Animator.anim.SetFloat("MoveSpeed", input.x != 0 || input.z != 0 ? 1 : 0);
        playerNetwork.Animator.anim.SetBool("Crouching", crouching);

        // Bad well-being or crouching uses normalSpeed times the well-being ground multiplier,
        // replacing sprint speed.
        float normalizedMoveTime = sprinting ? sprintSpeed : normalSpeed;
        if (Stat_WellBeing.Factor == WellBeing.Bad || crouching)
        {
            normalizedMoveTime = normalSpeed * Stat_WellBeing.groundSpeedMultiplier;
        }

        normalizedMoveTime *= GroundVelocityModifier;

        if (sprinting && cheatSprinting)
        {
            normalizedMoveTime *= 4;
        }

        // On a ladder, pushing walk while the direction is mostly along the ladder's z axis (over
        // 0.75 once normalized) climbs, and holding Jump also climbs.
        if (climbing)
        {
            if (Mathf.Abs(ladder.InverseTransformDirection(moveDirection).normalized.z) > .75f && moving && moveDirection.y >= -0.5f && input.z != 0f)
            {
                moveDirection.y = 1;
            }
            if (MyInput.GetButton("Jump"))
            {
                moveDirection.y = 1;
            }
        }

        // Normalizing makes diagonal and partial analog input move at full speed; zero input stays
        // zero.
        moveDirection.Normalize();
        moveDirection *= normalizedMoveTime;

        // Camera bob speed: 0.15 idle, 1 walking, or the sprint ratio, e.g. 2 with the default
        // speeds.
        float v = 0;
        if (input == Vector3.zero)
        {
            v = 0.15f;
        }
        else
        {
            v = sprinting ? sprintSpeed / normalSpeed : 1;
            if (Stat_WellBeing.Factor == WellBeing.Bad)
            {
                v *= Stat_WellBeing.groundSpeedMultiplier;
            }
            if (GroundVelocityModifier != 0) v *= GroundVelocityModifier;
        }

        playerNetwork.cameraBobAnimator.SetFloat("Speed", v);

        // The vertical part is replaced by the unscaled gravity or jump speed after the horizontal
        // part was scaled.
        if (!climbing && !playerNetwork.UsingNoclip)
        {
            moveDirection.y = externalVelocity.y;
        }

        // The +5 offset means resting, or falling slower than 5, produces no fall sound.
        HandleFootstepSound();
        HandleFallSound(externalVelocity.y + 5);
    }

    /// <summary>
    /// Builds the local swim move for one frame; a ladder hands control back to ground.
    /// </summary>
    private void WaterControll()
    {
        if (climbing && ladder != null)
        {
            SwitchControllerType(ControllerType.Ground);
            return;
        }

        // Sprinting set by auto-run has no effect on swim speed.
        Vector3 input = new Vector3(MyInput.GetAxis("Strafe"), 0, MyInput.GetAxis("Walk"));
        HandleAutoRun(ref input);

        // Move mask
        moving = input != Vector3.zero;
        // Camera-relative, so looking down while pressing walk swims down.
        moveDirection = camTransform.forward.normalized * input.z + camTransform.right * input.x;

        if (!IsMovementFree)
        {
            sprinting = false;
            input = Vector3.zero;
            moving = false;
            moveDirection = Vector3.zero;
        }

        // Gravity
        if (externalVelocity.y != 0)
        {
            // Example: y -10, deltaTime 0.02 and stopGravitySpeed 5 give a lerp fraction of 0.1,
            // so y becomes -9.
            externalVelocity.y = Mathf.Lerp(externalVelocity.y, 0, Time.deltaTime * stopGravitySpeed);

            if (Mathf.Abs(externalVelocity.y) <= 0.1f)
            {
                externalVelocity.y = 0;
            }
        }
        else
        {
            // Swimming up with Jump only works once the vertical push has decayed to zero and the
            // camera is submerged.
            if (MyInput.GetButton("Jump") && submersionState != SubmersionState.None && IsMovementFree)
            {
                moveDirection.y = 1;
                moving = true;
            }
        }

        if (MyInput.GetButton("LeftControl") && IsMovementFree)
        {
            moveDirection.y = -1;
            moving = true;
        }

        // At the surface
        if (submersionState == SubmersionState.None)
        {
            // At the surface, touching ground or pressing Jump leaves water; the jump starts at
            // 1.25 times jumpSpeed, and the rest of this method still runs this frame.
            if (controller.isGrounded)
            {
                SwitchControllerType(ControllerType.Ground);
            }
            else if (MyInput.GetButtonDown("Jump") && IsMovementFree)
            {
                SwitchControllerType(ControllerType.Ground);
                externalVelocity.y = jumpSpeed * 1.25f;
            }

            // Removes upward and slight downward drift at the surface but keeps a deliberate dive
            // of -1.
            if (moveDirection.y > -0.5f)
            {
                moveDirection.y = 0;
            }
        }

        // The float component holds the player at the surface only while in water, not submerged,
        // not diving and with no vertical push.
        waterFloat.setToSurface = controllerType == ControllerType.Water && submersionState == SubmersionState.None && moveDirection.y >= 0f && externalVelocity.y == 0f;

        // Animator

        playerNetwork.Animator.SetAnimVelocity(new Vector3(input.x, 0, input.z));

        // Movement

        float normalizedMoveTime = swimSpeed;
        if (Stat_WellBeing.Factor == WellBeing.Bad)
        {
            normalizedMoveTime = swimSpeed * Stat_WellBeing.swimSpeedMultiplier;
        }

        // Cheat swim reads the raw Sprint button rather than the sprinting flag.
        if (MyInput.GetButton("Sprint") && cheatSprinting)
        {
            normalizedMoveTime = swimSpeed * 5;
        }

        normalizedMoveTime *= WaterVelocityModifier;

        // Normalizing before scaling gives every swim direction the same speed.
        moveDirection.Normalize();
        moveDirection *= normalizedMoveTime;

        // Camera bob speed: 0.5 idle, otherwise 1 scaled by the well-being swim multiplier.
        float v = 0;
        if (!moving)
        {
            v = 0.5f;
        }
        else
        {
            v = 1;
            if (Stat_WellBeing.Factor == WellBeing.Bad)
            {
                v *= Stat_WellBeing.swimSpeedMultiplier;
            }
        }

        playerNetwork.cameraBobAnimator.SetFloat("Speed", v);

        // Any remaining vertical push overrides swim input vertically, e.g. right after diving in
        // from a fall.
        if (externalVelocity.y != 0f)
        {
            moveDirection.y = externalVelocity.y;
        }

        HandleSwimSound();
    }
    #endregion
}
