/*
 * Runs a networked snowmobile. Update processes a seated local player's leave input, chooses which
 * peer simulates physics while the others lerp toward the last received pose, checks the ground,
 * and drives particles, gauges and engine audio. On the host, it also raises a reset when the
 * vehicle falls below the water line. Looking at the snowmobile shows prompts to take a seat or to
 * hold Remove to send it back to the shed. Seat changes follow one pattern throughout: the host
 * applies the change and then RPCs it to the others, while a client only sends the request to the
 * host.
 */
using UnityEngine;

public partial class Snowmobile : MonoBehaviour_NetworkTick, IRaycastable {

    [SerializeField] private Vector3 cutomCenterOfMass = Vector3.zero;

    [SerializeField] private float lightLerpSpeed = 2f;

    [SerializeField] private float maxRotationSpeed = 25f;

    [SerializeField] private float exitYDistance = 2f;

    /// <summary>
    /// This range is on the 0–1 normalized velocity scale that velocityCalc reports.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float impactSoundVelocityThreshold = 0.6f;
    /// <summary>
    /// Measured in seconds of air time: after 0.15 s airborne, 0.15 &gt; 0.1, so touching down
    /// plays an impact sound.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float impactSoundNotGroundedThreshold = 0.1f;

    private float resetToShedTimer;
    /// <summary>
    /// The setter also moves the load circle to the fraction of resetToShedTime held so far; for
    /// example, 1.5 s of a 3 s time shows 0.5.
    /// </summary>
    public float ResetToShedTimer {
        get => resetToShedTimer;
        set {
            resetToShedTimer = value;
            canvas.SetLoadCircle(resetToShedTimer / resetToShedTime);
        }
    }

    /// <summary>
    /// The bool is true when the host raises the reset for water and false when a player finishes
    /// holding Remove.
    /// </summary>
    public System.Action<Snowmobile, bool> OnSnowmobileReset;

    private Raft_Network _network;
    [SerializeField] private AttachPlayer[] attachPlayerScripts;
    [SerializeField] private Collider[] colliders;

    [SerializeField] private Rigidbody body;
    [SerializeField] private Renderer snowmobileRenderer;
    [SerializeField] private Light light;
    [SerializeField] private Transform groundCheckPoint;
    [SerializeField] private VelocityCalculator velocityCalc;

    [SerializeField] private AnimationCurve turnVsSpeedCurve;
    [SerializeField] private Animator animator;
    [SerializeField] private TriggerBoxEnterAction triggerBoxEnter;
    [SerializeField] private ParticleSystem particles;
    [SerializeField] private Gauge speedGauge;
    [SerializeField] private Gauge tankGauge;

    [SerializeField] private float acceleration;
    [SerializeField] private float airControlSpeed;
    [SerializeField] private float maxSpeed;
    [SerializeField] private float maxReverseSpeed;

    [SerializeField] private float groundRayLength;
    [SerializeField] private float simulatedInputSpeed;
    [SerializeField] private float animationSpeed;
    [SerializeField] private float resetToShedTime;

    [SerializeField] private float positionLerpSpeed;
    [SerializeField] private float rotationLerpSpeed;
    private Vector3 networkPosition;
    private Vector3 networkEuler;
    private Network_Player localPlayer;

    [SerializeField] private FMODUnity.StudioEventEmitter emitter_engine;
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_impact;
    [SerializeField] private float impactCooldown;
    [SerializeField] private float impactTimer;

    [SerializeField] private Vector3 simulatedInput;
    [SerializeField] private bool grounded;
    [SerializeField] private bool prevGrounded;
    [SerializeField] private float notGroundedTimer;

    [SerializeField] private bool detroyedByWater;

    public bool IsGrounded => grounded;
    /// <summary>
    /// Seat 0 is treated as the driver seat.
    /// </summary>
    public Network_Player DrivingPlayer => attachPlayerScripts[0].carriedPlayer;

    /// <summary>
    /// A local driver sends the pose; with no driver the host sends it; a remote driver's pose
    /// arrives through Deserialize instead.
    /// </summary>
    public bool ShouldSendNetworkInfo =>
        (DrivingPlayer != null && DrivingPlayer.IsLocalPlayer) ||
        (DrivingPlayer == null && Raft_Network.IsHost);

    /// <summary>
    /// Static, so every snowmobile shares the helper found by the first Start.
    /// </summary>
    private static CanvasHelper canvas;

    /// <summary>
    /// Looked up lazily and cached on first access.
    /// </summary>
    private Raft_Network Network
    {
        get
        {
            if (_network == null) { _network = ComponentManager<Raft_Network>.Value; }
            return _network;
        }
    }

    private MaterialPropertyBlock matPropBlock;
    private bool canLeave;

    private void Start() {
        localPlayer = ComponentManager<Network_Player>.Value;
        if (canvas == null) {
            canvas = ComponentManager<CanvasHelper>.Value;
        }

        triggerBoxEnter.OnTriggerAction += OnTriggerBoxEnter;
    }

    protected override void OnDestroy() {
        base.OnDestroy();

        NetworkIDManager.RemoveNetworkID(this, typeof(Snowmobile));
        NetworkIDManager.RemoveNetworkTickID(this);
    }

    private void Update() {
        this.SetCustomPivot();

        // canLeave stays false until the first Update completes, so that frame's Interact press
        // cannot trigger a leave.
        if (canLeave) {
            for (int i = 0; i < attachPlayerScripts.Length; i++) {
                AttachPlayer seat = attachPlayerScripts[i];
                // Only the first seat holding the local player is handled, because the loop breaks
                // after it.
                if (seat == null || !seat.HasPlayerAttached || !seat.carriedPlayer.IsLocalPlayer) { continue; }

                if (MyInput.GetButtonDown("Interact")) {
                    Message_NetworkBehaviour_ID_SteamID msgLeave = new Message_NetworkBehaviour_ID_SteamID(
                        Messages.Snowmobile_LeaveSeat,
                        Network.NetworkIDManager,
                        ObjectIndex, seat.carriedPlayer.steamID);

                    // The host broadcasts the leave only when LeaveSeat succeeds; a client waits
                    // for the host to decide.
                    if (Raft_Network.IsHost) {
                        if (LeaveSeat(seat.carriedPlayer)) {
                            Network.RPC(msgLeave, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        }
                    }
                    else {
                        Network.SendP2P(Network.HostID, msgLeave, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }

                break;
            }
        }

        if (ShouldSendNetworkInfo) {
            this.UpdateNetworkTick();
        }

        Network_Player driver = DrivingPlayer;


        // On the host, physics runs unless a remote player drives. On a client, it runs only when
        // the local player drives. So a client with no driver stays kinematic and follows the
        // host's pose.
        if (Raft_Network.IsHost) {
            body.isKinematic = (driver != null && !driver.IsLocalPlayer);
        }
        else {
            body.isKinematic = !(driver != null && driver.IsLocalPlayer);
        }

        if (body.isKinematic) {
            // The lerp factor is deltaTime times speed; for example, a speed of 10 at 60 fps
            // closes about 17% of the gap each frame.
            body.transform.position = Vector3.Lerp(body.transform.position, networkPosition,
                Time.deltaTime * this.positionLerpSpeed);
            body.transform.rotation = Quaternion.Lerp(body.transform.rotation, Quaternion.Euler(networkEuler),
                Time.deltaTime * rotationLerpSpeed);
        }

        if (tankGauge != null) {
            // The tank gauge reads full while someone drives and empty otherwise.
            tankGauge.MapToGaugeTargetAngle(driver != null ? 1f : 0f);
        }

        SetEmissionAndLights(driver != null);

        // The ground check only runs while driven, so grounded keeps its last value when the
        // snowmobile is empty.
        if (driver != null) {
            prevGrounded = grounded;
            grounded = false;
            if (Physics.Raycast(groundCheckPoint.position, -groundCheckPoint.up, out RaycastHit hit, groundRayLength,
                    (int)LayerMasks.MASK_Obstruction)) {
                grounded = true;
            }

            if (!grounded) {
                notGroundedTimer += Time.deltaTime;
            }
            else {
                // A landing after enough air time plays an impact locally, because terrain hits
                // are excluded in OnCollisionEnter.
                if (notGroundedTimer > impactSoundNotGroundedThreshold) {
                    // fire manual impact, as the collision might not trigger
                    PlayImpactSound(velocityCalc.NormalizedVelocity, false);
                }

                notGroundedTimer = 0f;
            }

            if (grounded) {
                particles.PlaySafe();
            }
            else {
                particles.StopSafe();
            }

            // The local driver simulates input; other peers animate from the driver's VelocityX
            // animator value.
            if (driver.IsLocalPlayer) {
                HandleDrivingUpdate();
            }
            else {
                HandleAnimation(driver.Animator.anim.GetFloat("VelocityX"));
            }
        }

        if (emitter_engine != null) {
            float normalizedVelocity = velocityCalc.NormalizedVelocity;
            emitter_engine.SetParameter("onground", grounded ? 1 : 0);
            // Velocity is scaled from 0–1 up to 0–10 for the sound event.
            emitter_engine.SetParameter("velocity", normalizedVelocity * 10);
            if (DrivingPlayer != null && DrivingPlayer.IsLocalPlayer) {
                // Locally, RPM follows throttle input z times speed; remote peers only have speed
                // to go on.
                emitter_engine.SetParameter("RPM_snowmobile", simulatedInput.z * normalizedVelocity);
            }
            else {
                emitter_engine.SetParameter("RPM_snowmobile", normalizedVelocity);
            }

            // A dead driver silences the engine and zeroes both parameters.
            if (DrivingPlayer != null && DrivingPlayer.PlayerScript.IsDead) {
                emitter_engine.SetParameter("velocity", 0);
                emitter_engine.SetParameter("RPM_snowmobile", 0);
                if (emitter_engine != null) {
                    emitter_engine.StopSafe();
                }
            }
        }

        // This counts up to impactCooldown and then stops, which is what OnCollisionEnter checks.
        if (impactTimer < impactCooldown) {
            impactTimer += Time.deltaTime;
        }

        if (Raft_Network.IsHost) {
            // This is host-only and fires once: the flag blocks repeats while the snowmobile stays
            // below y = -1.5.
            if (!detroyedByWater && transform.position.y < -1.5f) {
                detroyedByWater = true;
                OnSnowmobileReset?.Invoke(this, true);
            }
        }

        this.canLeave = true;
    }

    private void OnDrawGizmosSelected() {
        if (groundCheckPoint != null) {
            Gizmos.DrawLine(groundCheckPoint.position, groundCheckPoint.position - groundCheckPoint.up * groundRayLength);
        }

        if (body != null) {
            // Called here as well because Update does not run in edit mode, where gizmos are
            // drawn.
            SetCustomPivot();
            Gizmos.color = Color.magenta;
            Gizmos.DrawSphere(body.worldCenterOfMass, .1f);
        }
    }

    private void OnCollisionEnter(Collision collision) {
        if (emitter_impact != null && impactTimer >= impactCooldown) {
            float normalizedVelocity = velocityCalc.NormalizedVelocity;
            // Terrain contacts are ignored, and only hits above 0.6 normalized velocity count; the
            // timer then restarts the cooldown.
            if (!(collision.collider is TerrainCollider) && normalizedVelocity > 0.6f) {
                impactTimer = 0;
                // networks the impact sound
                this.PlayImpactSound(normalizedVelocity, true);
            }
        }
    }

    private void OnTriggerBoxEnter(Collider other) {
        if (other == null) {
            return;
        }

        Network_Player otherRNB = other.GetComponent<Network_Player>();
        // Remote players stop colliding with every snowmobile collider, covering both the trigger
        // collider and their model's colliders; the local player keeps colliding.
        if (otherRNB != null && !otherRNB.IsLocalPlayer) {
            foreach (var myCol in colliders) {
                if (myCol != null) {
                    Physics.IgnoreCollision(myCol, other);
                    foreach (var playerCol in otherRNB.currentModel.entityColliders) {
                        Physics.IgnoreCollision(myCol, playerCol, true);
                    }
                }
            }
        }
    }

    void IRaycastable.OnIsRayed() {
        // isCargo stays true only if no seat has a rider, and isOccupied stays true only if every
        // seat does. For example, with two seats and one remote rider, both end up false, so the
        // use prompt appears.
        bool isCargo = true, isLocalInSeats = false, isOccupied = true;
        foreach (var seat in attachPlayerScripts) {
            if (seat.HasPlayerAttached) {
                if (seat.carriedPlayer.IsLocalPlayer) {
                    isLocalInSeats = true;
                }

                isCargo = false;
            }
            else { isOccupied = false; }
        }

        if (!PlayerItemManager.IsBusy &&
            CanvasHelper.ActiveMenu == MenuType.None &&
            !this.localPlayer.PlayerScript.IsDead) {

            if (!isLocalInSeats && !isOccupied) {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Use", false),
                    MyInput.Keybinds["Interact"].MainKey, 0, 0, true);

                if (MyInput.GetButtonDown("Interact")) {
                    canvas.displayTextManager.HideDisplayTexts();
                    // The seat index starts at -1 and is passed by ref, so the RPC carries
                    // whatever index TryTakingSeat leaves in msg.
                    var msg = new Message_Snowmobile_TakeSeat(
                        Messages.Snowmobile_TakeSeat,
                        Network.NetworkIDManager,
                        ObjectIndex, localPlayer.steamID.m_SteamID, -1);

                    if (Raft_Network.IsHost) {
                        if (TryTakingSeat(this.localPlayer, ref msg.seatIndex)) {
                            Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                        }
                    }
                    else {
                        Network.SendP2P(Network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    }
                }
            }

            // Remove is only offered when the snowmobile is empty; holding it accumulates the
            // timer, and reaching resetToShedTime raises a reset and clears the progress.
            if (isCargo) {
                canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Remove", false),
                    MyInput.Keybinds["Remove"].MainKey, 1, 0, false);

                if (MyInput.GetButton("Remove")) {
                    this.ResetToShedTimer += Time.deltaTime;
                    if (this.ResetToShedTimer >= resetToShedTime) {
                        this.OnSnowmobileReset?.Invoke(this, false);
                        this.ResetToShedTimer = 0;
                    }
                }
            }
        }

        // Releasing Remove drops any partial progress, even when no prompt was shown.
        if (MyInput.GetButtonUp("Remove")) {
            this.ResetToShedTimer = 0f;
        }
    }

    void IRaycastable.OnRayEnter() {
    }

    /// <summary>
    /// Looking away hides the prompts and cancels reset progress.
    /// </summary>
    void IRaycastable.OnRayExit() {
        canvas.displayTextManager.HideDisplayTexts();
        canvas.SetLoadCircle(false);
        this.ResetToShedTimer = 0f;
    }
}
