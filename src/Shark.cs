/*
 * Runs a shark's behaviour as a state machine, with the host as the only peer that makes
 * decisions. Each host frame, Update picks the nearest living player as the target, with swimmers
 * preferred. It then runs the handler for the current state, and those handlers steer toward the
 * shared targetPoint through MoveTowards and switch states through ChangeState, which does each
 * state's entry setup. Attacking the raft goes through three phases: searching for a block or
 * bait, swimming to it, then parenting to it and biting on a fixed interval until a damage
 * threshold sends the shark into a dive. Other peers run no AI: they interpolate toward the
 * position and facing sent in Shark_Update messages, mirror the biting flag with its effects, and
 * replay the animation triggers the host records. Damage events lead to fleeing, diving or death,
 * and a dead shark sinks until it passes the ocean bottom, where it is marked dead on the network.
 */
using System.Collections;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using UnityEngine.AI;
using FMODUnity;
using FMOD.Studio;

[RequireComponent(typeof(WaterPointGetter))]
public class Shark : MonoBehaviour_NetworkTick, SceneEventInterface
{
    #region Variables

    /// <summary>
    /// Minimum and maximum radius of the ring in which random wander points are picked, around the
    /// buoyancy pivot or around the target player.
    /// </summary>
    [SerializeField]
    private float newPointMinRadius = 10f;
    [SerializeField]
    private float newPointMaxRadius = 15f;
    /// <summary>
    /// Period in seconds of the swimSpeedCurve cycle. The timer wraps at this value, so with 30 a
    /// timer of 15 evaluates the curve at t = 0.5.
    /// </summary>
    [SerializeField]
    private float animationCurveTime = 30f;
    /// <summary>
    /// Seconds spent in the Dead state before the body starts to sink.
    /// </summary>
    [SerializeField]
    private float timeUntilSink = 60f;
    /// <summary>
    /// Base value for RespawnTime, which divides it by the game mode's spawn rate multiplier.
    /// </summary>
    [SerializeField]
    private float sharkRespawnTime = 180f;

    /// <summary>
    /// Distance to the target block at which MoveTowards counts it as reached and biting begins.
    /// </summary>
    [SerializeField]
    private float biteRaftRange = 2f;
    /// <summary>
    /// Damage dealt to the target block on each bite. Bites happen once every biteRaftInterval
    /// seconds.
    /// </summary>
    [SerializeField]
    private int biteRaftDamage = 5;
    [SerializeField]
    private float biteRaftInterval = 1f;
    /// <summary>
    /// Base number of seconds the shark stays in PassiveSurface before it goes after the raft. It
    /// is scaled by SearchBlockInterval.
    /// </summary>
    [SerializeField]
    private float searchBlockInterval = 10f;
    /// <summary>
    /// The y part is added to the block's height while biting. The z part pulls the holding point
    /// back from the block along the approach direction.
    /// </summary>
    [SerializeField]
    private Vector3 biteRaftOffset = Vector3.zero;
    /// <summary>
    /// Damage the shark can take while biting a non-bait block before it breaks off and dives. The
    /// total is reset on each dive.
    /// </summary>
    [SerializeField]
    private float damageTakenUntilDive = 15f;

    /// <summary>
    /// Range within which a swimming target that can be seen triggers AttackPlayer.
    /// </summary>
    [SerializeField]
    private float playerVisionRange = 10f;
    [SerializeField]
    private float bitePlayerRange = 2f;
    [Tooltip("Distance from player where attack animation begins")]
    [SerializeField]
    private float triggerAttackRange = 2f;
    /// <summary>
    /// Passed as both the minimum and the maximum radius when picking the point the shark swims to
    /// after a bite.
    /// </summary>
    [SerializeField]
    private float driveByDistance = 5f;
    [SerializeField]
    private int attackPlayerDamage = 10;
    [SerializeField]
    private float attackSwimSpeedMultiplier = 2f;

    /// <summary>
    /// Cleared after a bite or after being hit during a player attack, and set again on entering
    /// AttackPlayer.
    /// </summary>
    private bool canAttack = true;

    /// <summary>
    /// Range within which bait that can be seen pulls the shark into AttackRaft.
    /// </summary>
    [SerializeField]
    private float baitVisionRange = 20f;
    /// <summary>
    /// Seconds that bait searching stays blocked after the shark finishes off bait or is hit while
    /// eating it. biteBaitTimer counts this down.
    /// </summary>
    [SerializeField]
    private float biteBaitCooldown = 30f;

    /// <summary>
    /// Layers that block line of sight in the vision checks. The raycast that picks the dive point
    /// uses them too.
    /// </summary>
    [SerializeField]
    private LayerMask obstructionMask = 0;

    [SerializeField]
    [EventRef]
    private string eventRef_biteRaft = string.Empty;

    /// <summary>
    /// Lerp rates used only on non-host peers to follow networkPosition and networkRotation.
    /// </summary>
    [Space(10)]
    [SerializeField]
    private float networkMovementLerpSpeed = 10f;
    [SerializeField]
    private float networkRotationLerpSpeed = 5f;
    /// <summary>
    /// Turn thresholds in degrees on non-host peers: x applies to pitch, y to yaw. The host uses
    /// the fixed values 2.25 and 3 instead.
    /// </summary>
    [SerializeField]
    private Vector2 networkTurnAngleLimit = new Vector2(2.25f, 3f);
    /// <summary>
    /// Each distinct trigger name fired through TriggerAnimation, with no duplicates. Deserialize
    /// clears it when a Dead trigger arrives.
    /// </summary>
    [HideInInspector]
    public List<string> networkAnimTriggers = new List<string>();

    #endregion

    #region Fields

    public Network_Entity entityComponent;

    /// <summary>
    /// Static, so every shark shares one list. It is cleared when players start loading, and
    /// destroyed entries are pruned in GetBaitInRange.
    /// </summary>
    public static List<SharkBait> sharkBaitInWorld = new List<SharkBait>();

    /// <summary>
    /// Items that can be harvested from the corpse, taken from the front. Emptying the list starts
    /// the sink.
    /// </summary>
    public List<Item_Base> yield = new List<Item_Base>();
    public SharkState state = SharkState.None;
    /// <summary>
    /// Forward speed in units per second inside MoveTowards, also used as the lerp rate while
    /// holding a bite position. When raised above the original value, Update eases it back down.
    /// </summary>
    public float swimSpeed;

    [SerializeField]
    private float rotationSpeed;
    [SerializeField]
    private AnimationCurve swimSpeedCurve;
    /// <summary>
    /// The point the current state steers toward. ChangeState sets it on entry and the state
    /// handlers refresh it.
    /// </summary>
    [HideInInspector]
    public Vector3 targetPoint;
    private float originalSwimSpeed;
    private float deadTimer;
    private float hitByPlayerDamage;
    private float biteRaftTimer;
    private float searchBlockTimer;
    /// <summary>
    /// While true, the shark is parented to the raft pivot or to bait, so Update skips the surface
    /// height clamp and OnWorldShift leaves the shark untouched.
    /// </summary>
    [HideInInspector]
    public bool bitingRaft;
    [HideInInspector]
    public Block targetBlock;
    [HideInInspector]
    public bool foundBlockToAttack;
    /// <summary>
    /// Snapshot of the target block's max health and health, taken when the block is chosen. The
    /// dive threshold is measured from it.
    /// </summary>
    private int initialRaftMaxHealth;
    private int initialRaftHealth;
    private Vector3 lastKnownPlayerPosition;
    private float biteBaitTimer;
    /// <summary>
    /// Set when the shark is hit while biting bait, so that the following dive ends in AttackPlayer
    /// instead of a passive state.
    /// </summary>
    private bool damagedDuringBait;
    /// <summary>
    /// The bait currently targeted. It stays flagged isAttacked until a dive releases it.
    /// </summary>
    private SharkBait currentSharkBait;
    [Space(10)]
    public Animator animator;
    [SerializeField]
    private ParticleController woodParticles;
    [SerializeField]
    private ParticleController waterSplash;
    public Material sharkMaterial;
    private EventInstance eventInstance_biteRaft;
    [SerializeField]
    private StudioEventEmitter soundemitter_bitePlayer;
    [SerializeField]
    private StudioEventEmitter soundemitter_takeDamage;
    [SerializeField]
    private StudioEventEmitter soundemitter_idle;
    [SerializeField]
    private StudioEventEmitter soundemitter_splash;
    /// <summary>
    /// Last position and forward direction received from the host. A zero direction means none has
    /// arrived yet, so rotation is not interpolated.
    /// </summary>
    private Vector3 networkPosition;
    private Vector3 networkRotation;
    /// <summary>
    /// Host flag saying the bite target is bait. Non-host peers then interpolate in world space,
    /// because the shark is unparented there.
    /// </summary>
    private bool bitingBait;
    /// <summary>
    /// Stays true for 20 seconds after a hit in PassiveWater. During that time surface points are
    /// placed 8 units lower.
    /// </summary>
    private bool hitWhileSwimming;

    /// <summary>
    /// Scaled by the game mode multiplier and truncated. For example, 10 × 1.25 = 12.5 becomes 12.
    /// </summary>
    public int AttackPlayerDamage => (int)(attackPlayerDamage * GameModeValueManager.GetCurrentGameModeValue().sharkVariables.damageMultiplier);

    /// <summary>
    /// Divided by the attack rate multiplier, so a base of 10 with a multiplier of 2 gives 5
    /// seconds between raft attacks.
    /// </summary>
    public float SearchBlockInterval => searchBlockInterval / GameModeValueManager.GetCurrentGameModeValue().sharkVariables.attackRateMultiplier;

    /// <summary>
    /// A base of 180 with a spawn rate multiplier of 1.5 gives 120 seconds.
    /// </summary>
    public float RespawnTime => sharkRespawnTime / GameModeValueManager.GetCurrentGameModeValue().sharkVariables.spawnRateMultiplier;


    private Network_Player targetToAttack;
    private WaterPointGetter waterPoint;
    [HideInInspector]
    public Transform globalBuoyancyParent;
    private float swimcurveTimer;
    private Raft_Network network;
    /// <summary>
    /// Set after a bite, or after the first hit during an attack run, so Attack deals damage at
    /// most once per run. Entering AttackPlayer resets it.
    /// </summary>
    public bool hasBitten;

    #endregion

    #region Unity Functions

    /// <summary>
    /// The buoyancy pivot is cached before the first ChangeState because the PassiveWater entry
    /// picks its point around that pivot. The WorldShift subscription is removed again in
    /// OnDestroy.
    /// </summary>
    private void Awake()
    {
        globalBuoyancyParent = SingletonGeneric<GameManager>.Singleton.buoyancyPivot;
        waterPoint = GetComponent<WaterPointGetter>();
        originalSwimSpeed = swimSpeed;

        WorldShiftManager.OnWorldShift += OnWorldShift;
		ChangeState(SharkState.PassiveWater);
    }

    /// <summary>
    /// Subscribes to damage events and creates the raft bite sound instance, which is reused for
    /// every bite and released in OnDestroy. The shader HP starts at full, and the search timer
    /// gets a random head start.
    /// </summary>
    void Start()
    {
        entityComponent.OnDamageTakenEvent += OnDamageTaken;

        network = ComponentManager<Raft_Network>.Value;
        eventInstance_biteRaft = RuntimeManager.CreateInstance(eventRef_biteRaft);

        soundemitter_idle.Play();

        sharkMaterial.SetFloat("_SharkHP", 1);

        RandomizeStartingValues();
    }

    /// <summary>
    /// Clearing at LoadPlayers_Start keeps the static bait list from carrying bait across loads.
    /// </summary>
    void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.LoadPlayers_Start)
        {
            sharkBaitInWorld.Clear();
        }
    }

    /// <summary>
    /// The order matters: first the network tick and the height clamp, then either client
    /// interpolation or host AI, then retargeting before the state handler runs.
    /// </summary>
    void Update()
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }

        // None is the state after sinking past the ocean bottom, where the shark does nothing
        // more.
        if (state == SharkState.None)
        {
            return;
        }
        if (Raft_Network.IsHost)
        {
            UpdateNetworkTick();
        }
        // Keeps a free-swimming shark at or below y = -0.15. A biting shark is exempt because it
        // follows its parent.
        if (!bitingRaft)
        {
            if (transform.position.y > -0.15f)
            {
                transform.position = new Vector3(transform.position.x, -0.15f, transform.position.z);
            }
        }

        // Non-host path. Position is interpolated in world space when free or biting bait (the
        // shark is unparented then), and in local space when parented to the raft pivot. The yaw
        // and pitch before and after the lerp feed the turn animations, and the return skips all
        // AI.
        if (!Raft_Network.IsHost)
        {
            float y = transform.eulerAngles.y;
            float x = transform.eulerAngles.x;



            if (!bitingRaft || bitingBait)
            {
                transform.position = Vector3.Lerp(transform.position, networkPosition, networkMovementLerpSpeed * Time.deltaTime);
            }
            else
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, networkMovementLerpSpeed * Time.deltaTime);
            }

            if (networkRotation != Vector3.zero)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(networkRotation), networkRotationLerpSpeed * Time.deltaTime);
            }

            CalculateTurning(y, transform.eulerAngles.y, x, transform.eulerAngles.x);

            return;
        }

        // Loops the swim animation curve over animationCurveTime.
        swimcurveTimer += Time.deltaTime;
        if (swimcurveTimer > animationCurveTime)
        {
            swimcurveTimer = 0;
        }
        float t = swimcurveTimer / animationCurveTime;
        float value = swimSpeedCurve.Evaluate(t);
        animator.SetFloat("SwimSpeed", value);
        // Eases a raised swimSpeed back toward the original at a rate set by deltaTime.
        if (swimSpeed > originalSwimSpeed)
        {
            swimSpeed = Mathf.Lerp(swimSpeed, originalSwimSpeed, Time.deltaTime);
        }

        // While DebugTransform is set, the shark only follows it and normal AI is skipped.
        if (DebugTransform != null)
        {
            DebugUpdate();
            return;
        }

        SetTargetToAttack();

        if (!entityComponent.IsDead)
        {
            // In tame mode, any state other than PassiveWater collapses to PassiveSurface while a
            // target exists. PassiveSurfaceUpdate then does no raft or bait logic.
            if (GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame && targetToAttack != null && state != SharkState.PassiveWater && state != SharkState.None)
            {
                ChangeState(SharkState.PassiveSurface);
            }

            // With no living player left, the shark falls back to wandering around the raft pivot.
            if (targetToAttack == null && state != SharkState.NoTarget)
            {
                ChangeState(SharkState.NoTarget);
            }
        }

        switch (state)
        {
            case SharkState.NoTarget:
                NoTargetUpdate();
                break;
            case SharkState.PassiveSurface:
                PassiveSurfaceUpdate();
                break;
            case SharkState.PassiveWater:
                PassiveWaterUpdate();
                break;
            case SharkState.Dive:
                DiveUpdate();
                break;
            case SharkState.AttackRaft:
                AttackRaftUpdate();
                break;
            case SharkState.DeadSink:
                DeadSinkUpdate();
                break;
            case SharkState.Dead:
                DeadUpdate();
                break;
        }

        // Runs after the state handler in every state, so the bait cooldown keeps counting down
        // during dives and attacks.
        BaitUpdate();
    }

    /// <summary>
    /// Releases the network ID and the world shift handler, and stops the bite instance and all
    /// emitters so no sound outlives the shark.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        NetworkIDManager.RemoveNetworkID(entityComponent);
        WorldShiftManager.OnWorldShift -= OnWorldShift;

        if (eventInstance_biteRaft.isValid())
        {
            eventInstance_biteRaft.stopReleaseClear();
        }

        soundemitter_idle.Stop();
        soundemitter_bitePlayer.Stop();
        soundemitter_splash.Stop();
        soundemitter_takeDamage.Stop();
    }

    #endregion

    #region Debugging

    public Transform DebugTransform;
    private void OnDrawGizmos()
    {
    }

    #endregion

    #region Events

    /// <summary>
    /// Runs on every peer that raises the entity's damage event. Blood, the shader HP (normalised
    /// health) and the hurt sound come first, and then the damage decides the state change.
    /// </summary>
    public void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        ParticleManager.PlaySystem("Blood_Spear", hitPoint, Quaternion.LookRotation(hitNormal), true);

        sharkMaterial.SetFloat("_SharkHP", entityComponent.stat_health.NormalValue);

        if (soundemitter_takeDamage != null)
        {
            soundemitter_takeDamage.Play();
        }

        // A sinking corpse still shows hit effects but changes no state.
        if (state == SharkState.DeadSink) return;

        // Death enters Dead exactly once. Analytics are reported only by the host, while the
        // achievement counts on every peer.
        if (entityComponent.stat_health.IsDead() && state != SharkState.Dead)
        {
            if (Raft_Network.IsHost)
            {
                AnalyticsHelper.CustomEvent(AnalyticsEvent.SHARK_DEATH);
            }
            AchievementHandler.AddEntityKillByType(AI_NetworkBehaviourType.Shark);

            ChangeState(SharkState.Dead);
        }
        else if (state != SharkState.Dead)
		{
			TriggerAnimation("Damaged");

			// A hit during a player attack ends the run: the shark turns away to a drive-by point
			// around the player and cannot bite on this pass.
			if(state == SharkState.AttackPlayer && canAttack && !hasBitten)
			{				
				canAttack = false;
				hasBitten = true;
				targetPoint = GetRandomWaterPointInVision(driveByDistance, driveByDistance, targetToAttack.transform);
			}
            if (state == SharkState.AttackRaft)
            {
                // A hit while eating bait sends the shark into a dive with the bait cooldown
                // restarted, and damagedDuringBait makes it come back at the player.
                if (targetBlock is SharkBait)
                {
                    damagedDuringBait = true;
                    biteBaitTimer = biteBaitCooldown;
                    lastKnownPlayerPosition = targetToAttack.transform.position;
                    ChangeState(SharkState.Dive);
                    return;
                }

                // Damage adds up while biting a block. With a threshold of 15 and hits of 5, the
                // third hit triggers the dive.
                hitByPlayerDamage += damage;
                if (hitByPlayerDamage >= damageTakenUntilDive)
                {
                    ChangeState(SharkState.Dive);
                }
            }
            else if (state == SharkState.PassiveWater)
            {
                // The first hit while swimming sends the shark to a new point and starts a
                // 20-second window. Further hits during that window don't redirect it.
                if (!hitWhileSwimming)
                {
                    hitWhileSwimming = true;
                    StopCoroutine("ResetHitWhileSwimming");
                    StartCoroutine(ResetHitWhileSwimming(20f));
                    targetPoint = GetRandomWaterPointInVision(newPointMinRadius, newPointMaxRadius, globalBuoyancyParent);
                }
            }
        }
    }

    #endregion

    #region States

    /// <summary>
    /// Entry actions for each state. `state` is assigned only at the end, so during the switch it
    /// still holds the old state. Asking for the current state does nothing, which keeps
    /// targetPoint from being picked again.
    /// </summary>
    public void ChangeState(SharkState newState)
    {
        if (newState == state) return;

        switch (newState)
        {
            case SharkState.NoTarget:
                targetPoint = GetRandomWaterPointInVision(newPointMinRadius, newPointMaxRadius, globalBuoyancyParent);
                break;
            case SharkState.PassiveSurface:
                targetPoint = GetRandomSurfacePointInVision(newPointMinRadius, newPointMaxRadius);
                break;
            case SharkState.PassiveWater:
                targetPoint = GetRandomWaterPointInVision(newPointMinRadius, newPointMaxRadius, globalBuoyancyParent);
                break;
            case SharkState.AttackPlayer:
				// Each entry into AttackPlayer allows one fresh bite.
				canAttack = true;
				hasBitten = false;
                break;
            case SharkState.AttackRaft:
                // Resets the search and bite progress but keeps targetBlock, so a bait assigned
                // just before this call is the block searched for. The shark first heads to a
                // surface point near the raft.
                initialRaftMaxHealth = initialRaftHealth = 0;
                foundBlockToAttack = false;
                biteRaftTimer = 0;
                bitingRaft = false;
                animator.SetBool("BitingRaft", false);
                targetPoint = GetRandomSurfacePointInVision(newPointMinRadius, newPointMaxRadius);
                break;
            // Detaches from any raft or bait, fires the Dead trigger (recorded for the network),
            // and stops the wood particles, splash and bite sound.
            case SharkState.Dead:
                bitingRaft = false;

                transform.SetParent(null);

                TriggerAnimation("Dead");
                deadTimer = 0;
                if (waterSplash != null)
                {
                    waterSplash.StopParticles();
                }
                CancelInvoke("WoodParticles");

                soundemitter_idle.Stop();
                eventInstance_biteRaft.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

                break;
            case SharkState.Dive:
                // Releases the bait so it is no longer flagged as being attacked.
                if (currentSharkBait != null)
                {
                    currentSharkBait.isAttacked = false;
                    currentSharkBait = null;
                }

                targetBlock = null;
                transform.SetParent(null);
                biteRaftTimer = 0;
                hitByPlayerDamage = 0;
                bitingRaft = false;
                animator.SetBool("BitingRaft", false);

                // Re-attaches the bite sound to the raft pivot at the spot where it is currently
                // playing, so the closing cue stays at the bite location after the shark leaves.
                FMOD.ATTRIBUTES_3D attributes;
                eventInstance_biteRaft.get3DAttributes(out attributes);
                Vector3 rafterPosition = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z) - globalBuoyancyParent.position;
                RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, globalBuoyancyParent, rafterPosition, false);
                eventInstance_biteRaft.triggerCue();

                soundemitter_idle.Play();

                if (waterSplash != null)
                {
                    waterSplash.StopParticles();
                }

                // Dives to the first obstruction straight below. If there is none, it aims 10
                // units down and 5 ahead.
                RaycastHit hit;
                if (Physics.Raycast(transform.position, Vector3.down, out hit, float.PositiveInfinity, obstructionMask))
                {
                    targetPoint = hit.point;
                }
                else
                {
                    targetPoint = transform.position + Vector3.down * 10 + transform.forward * 5;
                }
                break;
            case SharkState.DeadSink:
                TriggerAnimation("Dead");
                break;
        }

		state = newState;
    }

    #endregion

    #region Functions

    /// <summary>
    /// Spreads out when sharks first attack the raft. With an interval of 10, the timer starts
    /// somewhere between 0 and 2.5 seconds.
    /// </summary>
    private void RandomizeStartingValues()
    {
        searchBlockTimer += UnityEngine.Random.Range(0, searchBlockInterval / 4f);
    }

    /// <summary>
    /// Fails on a missing player, an empty yield or a null first item. Only the local player's
    /// inventory receives the item, but every peer removes it, which keeps the yield lists in step.
    /// </summary>
    public bool CollectYield(Network_Player yieldingPlayer)
    {
        if (yieldingPlayer == null || yield == null || yield.Count <= 0) return false;

        Item_Base yieldItem = yield[0];

        if (yieldItem == null) return false;

        if (yieldingPlayer.IsLocalPlayer)
        {
            yieldingPlayer.Inventory.AddItem(yieldItem.UniqueName, 1);
        }

        RemoveYield();

        return true;
    }
    /// <summary>
    /// Removing the last item makes a fully harvested corpse sink at once instead of waiting for
    /// timeUntilSink.
    /// </summary>
    public void RemoveYield()
    {
        if (yield.Count > 0)
        {
            yield.RemoveAt(0);
        }

        if (yield.Count <= 0 && state != SharkState.DeadSink)
        {
            ChangeState(SharkState.DeadSink);
        }
    }

    private void DebugUpdate()
    {
        if (DebugTransform != null)
        {
            MoveTowards(DebugTransform.position, 1f);
        }
    }

    /// <summary>
    /// A parented, biting shark moves with its parent, so only a free shark is shifted.
    /// networkPosition is reset too, so clients don't lerp back across the shift.
    /// </summary>
    private void OnWorldShift(Vector3 shift)
    {
        if (!bitingRaft)
        {
            transform.position -= shift;
            networkPosition = transform.position;

            targetPoint -= shift;
            lastKnownPlayerPosition -= shift;
        }
    }

    /// <summary>
    /// Wanders between surface points around the raft pivot until a target appears.
    /// </summary>
    private void NoTargetUpdate()
    {
        if (MoveTowards(targetPoint))
        {
            targetPoint = GetRandomSurfacePointInVision(newPointMinRadius, newPointMaxRadius);
        }

        if (targetToAttack != null)
        {
            ChangeState(SharkState.PassiveSurface);
        }
    }

    /// <summary>
    /// Used while the target is on the raft. Visible bait takes priority over the timed raft
    /// attack, and neither happens in tame mode. A target in the water switches the shark to
    /// PassiveWater.
    /// </summary>
    private void PassiveSurfaceUpdate()
    {
        if (targetToAttack.PersonController.controllerType == ControllerType.Ground)
        {
            if (MoveTowards(targetPoint))
            {
                targetPoint = GetRandomSurfacePointInVision(newPointMinRadius, newPointMaxRadius);
            }

            if (!GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame)
            {
                if (CanSearchForBait())
                {
                    SharkBait bait = GetBaitInRange();
                    if (bait != null)
                    {
                        targetBlock = bait;
                        ChangeState(SharkState.AttackRaft);
                        return;
                    }
                }

                // Once the (scaled) interval passes, the timer restarts and the shark goes after
                // the raft.
                searchBlockTimer += Time.deltaTime;
                if (searchBlockTimer >= SearchBlockInterval)
                {
                    searchBlockTimer = 0;
                    ChangeState(SharkState.AttackRaft);
                }
            }
        }
        else if (targetToAttack.PersonController.controllerType == ControllerType.Water)
        {
            ChangeState(SharkState.PassiveWater);
        }
    }

    /// <summary>
    /// Circles random underwater points around the swimming target. It attacks once the target is
    /// visible within range, alive and not sleeping; otherwise visible bait may pull it to the
    /// raft.
    /// </summary>
    private void PassiveWaterUpdate()
    {
        if (targetToAttack.PersonController.controllerType == ControllerType.Water)
        {
            if (MoveTowards(targetPoint))
            {
                targetPoint = GetRandomWaterPointInVision(newPointMinRadius, newPointMaxRadius, targetToAttack.transform);
            }

            if (!GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame)
            {
                if (Helper.HasClearVisionAndWithinRange(transform.position, targetToAttack.transform.position, obstructionMask, playerVisionRange)
                    && !targetToAttack.PlayerScript.IsDead
                    && !targetToAttack.BedComponent.Sleeping)
                {
                    ChangeState(SharkState.AttackPlayer);
                    return;
                }

                if (CanSearchForBait())
                {
                    SharkBait bait = GetBaitInRange();
                    if (bait != null)
                    {
                        targetBlock = bait;
                        ChangeState(SharkState.AttackRaft);
                    }
                }
            }
        }
        else if (targetToAttack.PersonController.controllerType == ControllerType.Ground)
        {
            ChangeState(SharkState.PassiveSurface);
        }
    }

    /// <summary>
    /// Three phases: searching while foundBlockToAttack is false, approaching while not biting, and
    /// biting. A missing, destroyed or reinforced target ends the attack with a dive.
    /// </summary>
    private void AttackRaftUpdate()
    {
        Debug.DrawLine(transform.position, targetPoint, Color.red);
        if (foundBlockToAttack)
        {

            if (targetBlock == null || targetBlock.Health <= 0 || (targetBlock is SharkBait && targetBlock.Health <= 0) || targetBlock.Reinforced)
            {
                bitingRaft = false;
                animator.SetBool("BitingRaft", bitingRaft);
                if (waterSplash != null)
                {
                    waterSplash.StopParticles();
                }
                ChangeState(SharkState.Dive);
                return;
            }
        }

        PLAYBACK_STATE state;

        if (!bitingRaft)
        {
            if (!foundBlockToAttack)
            {
                // Each time the shark reaches a point, the next one lies further out (between max
                // and twice max radius). A block is searched for only when the shark is within 3
                // units of the water surface.
                if (MoveTowards(targetPoint))
                {
                    targetPoint = GetRandomSurfacePointInVision(newPointMaxRadius, newPointMaxRadius * 2);

                    if (Mathf.Abs(waterPoint.GetWaterPoint(transform.position) - transform.position.y) < 3)
                    {
                        if (targetBlock == null)
                        {
                            targetBlock = FindBlockToAttack();
                        }

                        if (targetBlock != null)
                        {
                            if (targetBlock.Reinforced)
                            {
                                targetBlock = null;
                            }
                            else
                            {
                                foundBlockToAttack = true;
                            }
                        }

                        // Snapshots health for the dive threshold and marks bait as taken so it is
                        // not shared.
                        if (foundBlockToAttack)
                        {
                            initialRaftMaxHealth = targetBlock.MaxHealth;
                            initialRaftHealth = targetBlock.Health;

                            if (targetBlock is SharkBait)
                            {
                                currentSharkBait = targetBlock as SharkBait;
                                currentSharkBait.isAttacked = true;
                            }
                        }
                    }
                }

                // A valid swimming player in sight interrupts the raft search.
                if (!GameModeValueManager.GetCurrentGameModeValue().sharkVariables.isTame)
                {
                    if (Helper.HasClearVisionAndWithinRange(transform.position, targetToAttack.transform.position, obstructionMask, playerVisionRange) && Helper.IsValidWaterTarget(targetToAttack))
                    {
                        ChangeState(SharkState.AttackPlayer);
                        return;
                    }
                }
            }
            else
            {
                // Homes in on the block itself, counting it reached at biteRaftRange. The shark is
                // then parented to the bait, or to the raft pivot, so it moves with the raft or
                // bait.
                targetPoint = targetBlock.transform.position;
                if (MoveTowards(targetPoint, biteRaftRange))
                {
                    if (targetBlock is SharkBait)
                    {
                        transform.SetParent(targetBlock.transform);
                    }
                    else
                    {
                        transform.SetParent(globalBuoyancyParent);
                    }

                    bitingRaft = true;

                    // Starts the bite sound on the block unless it is already playing.
                    eventInstance_biteRaft.getPlaybackState(out state);
                    if (state != PLAYBACK_STATE.PLAYING)
                    {
                        RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, targetBlock.transform);
                        eventInstance_biteRaft.start();
                        soundemitter_idle.Stop();
                    }
                }
            }
        }
        else
        {
            // Holding position: the block position raised by biteRaftOffset.y and pulled back by
            // biteRaftOffset.z along the flattened direction from shark to block. For triangular
            // foundations, zMod comes from Helper.MapValue applied to the distance (clamped to
            // 0–0.75) from the block centre to the collider's closest point.
            Vector3 blockPos = targetBlock.transform.position;
            Vector3 currentPos = transform.position;
            currentPos.y = blockPos.y;
            Vector3 dir = (blockPos - currentPos).normalized;
            targetPoint = targetBlock.transform.position + new Vector3(0, biteRaftOffset.y, 0);

            float zMod = 1;
            if (Block.IsBlockIndexFoundationTriangular(targetBlock.buildableItem.UniqueIndex))
            {
                Collider triCollider = targetBlock.GetComponentInChildren<MeshCollider>();
                Vector3 point = Physics.ClosestPoint(currentPos + transform.forward, triCollider, triCollider.bounds.center, triCollider.transform.rotation);
                point.y = blockPos.y;
                float magnitude = Mathf.Clamp(Vector3.Distance(point, blockPos), 0, .75f);
                zMod = Helper.MapValue(0, .75f, magnitude, 0, biteRaftOffset.z);
            }

            targetPoint -= (dir * (biteRaftOffset.z * zMod));

            // Eases into the holding position and levels the pitch. Once within 0.05 units it
            // starts the splash.
            if (Vector3.Distance(transform.position, targetPoint) > 0.05f)
            {
                transform.position = Vector3.Lerp(transform.position, targetPoint, Time.deltaTime * swimSpeed);
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, transform.eulerAngles.y, 0), Time.deltaTime * swimSpeed);
            }
            else
            {
                if (waterSplash != null && !waterSplash.IsPlaying)
                {
                    waterSplash.PlayParticles();
                }
            }

            // Subtracting the interval keeps the leftover time. With an interval of 1, frames of
            // 0.6 and 0.6 give 1.2, so one bite happens and 0.2 carries over.
            biteRaftTimer += Time.deltaTime;

            if (biteRaftTimer >= biteRaftInterval)
            {
                biteRaftTimer -= biteRaftInterval;
				WoodParticles();

                // Whether this bite will empty the block is checked before the damage is applied.
                bool bitingBait = targetBlock is SharkBait;
                bool killBlock = (targetBlock.Health - biteRaftDamage) <= 0;

				if (bitingBait)
				{
					targetBlock.Damage(biteRaftDamage);
					if (killBlock)
					{
						// Bait eaten: the cooldown blocks bait searching and the shark dives.
						biteBaitTimer = biteBaitCooldown;
                        ChangeState(SharkState.Dive);
					}
				}
				else
				{
					targetBlock.Damage(biteRaftDamage);

					// A regular block makes the shark dive after it has lost 100 health since the
					// snapshot. Starting at 200 health with 5 damage per bite, the shark dives at
					// 100, after 20 bites. If the max health rises above the snapshot, the
					// snapshot is retaken and the 100 is counted from the new health.
					int damageNeededToDive = initialRaftHealth - 100;

					if (targetBlock.MaxHealth > initialRaftMaxHealth)
					{
						initialRaftMaxHealth = targetBlock.MaxHealth;
						initialRaftHealth = targetBlock.Health;
						damageNeededToDive = initialRaftHealth - 100;
					}

					if (targetBlock.Health <= damageNeededToDive)
					{
						ChangeState(SharkState.Dive);
						if (targetBlock != null && targetBlock.Health > 0 && !bitingBait)
						{
							BlockCreator.UpdateHealthNetwork(targetBlock);
						}
						return;
					}
				}
                // Sends the block's new health to the network after a bite that leaves it
                // standing. Bait is excluded.
                if (targetBlock != null && targetBlock.Health > 0 && !bitingBait)
                {
                    BlockCreator.UpdateHealthNetwork(targetBlock);
                }
            }
        }

        animator.SetBool("BitingRaft", bitingRaft);
    }

    private void BaitUpdate()
    {
        if (biteBaitTimer > 0)
        {
            biteBaitTimer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Heads to the dive point. On arrival, a hit taken during bait means the shark goes for the
    /// player; otherwise it takes the passive state matching where the target is.
    /// </summary>
    private void DiveUpdate()
    {
        Debug.DrawLine(transform.position, targetPoint, Color.magenta);
        if (MoveTowards(targetPoint, 1.5f))
        {
            if (damagedDuringBait)
            {
                damagedDuringBait = false;
                ChangeState(SharkState.AttackPlayer);
                return;
            }

            if(targetToAttack == null)
            {
                SetTargetToAttack();
            }

            if (targetToAttack.PersonController.controllerType == ControllerType.Water)
            {
                ChangeState(SharkState.PassiveWater);
            }
            else
            {
                ChangeState(SharkState.PassiveSurface);
            }
        }
    }

    private void DeadUpdate()
    {
        deadTimer += Time.deltaTime;
        if (deadTimer >= timeUntilSink)
        {
            ChangeState(SharkState.DeadSink);
        }
    }

    /// <summary>
    /// Sinks at one unit per second. Below the ocean bottom the shark goes inert, the host's shark
    /// count drops by one, and the behaviour is marked dead on the network.
    /// </summary>
    private void DeadSinkUpdate()
    {
        transform.position += Vector3.down * Time.deltaTime;

        if (transform.position.y < GameManager.OceanBottom)
        {
            ChangeState(SharkState.None);

            Network_Host_Entities network_Host_Entities = ComponentManager<Network_Host_Entities>.Value;
            int sharkCount = network_Host_Entities.SharkCount;

            SpawnAdditionalShark(sharkCount);

            network_Host_Entities.SharkCount -= 1;
            NetworkUpdateManager.SetBehaviourDead(this);
        }
    }

	/// <summary>
	/// Only in Hardcore mode. Random.Range(0, 10) yields 0–9, so with 3 sharks the check passes on
	/// 0–2 (3 in 10), with 5 sharks only on 0 (1 in 10), and with 6 or more never.
	/// </summary>
	public bool SpawnAdditionalShark(int sharkCount)
	{
		if(GameModeValueManager.GetCurrentGameModeValue().gameMode == GameMode.Hardcore)
		{
			int maxSharkCount = 5;

			if(Random.Range(0, 10) <= (maxSharkCount - sharkCount))
			{
				return true;
			}
			return false;
		}
		return false;
	}

    /// <summary>
    /// Returns true without moving once within reachedPointDistance (3 by default). Otherwise the
    /// shark moves along its current facing while turning toward the point, so it swims in arcs
    /// rather than straight lines. The host also drives the turn animations from the angle change.
    /// </summary>
    private bool MoveTowards(Vector3 point, float reachedPointDistance = 3f)
    {
        if (Vector3.Distance(point, transform.position) <= reachedPointDistance)
        {
            return true;
        }

        Quaternion wishRotation = Quaternion.LookRotation(point - transform.position);

        float y = transform.eulerAngles.y;
        float x = transform.eulerAngles.x;

        transform.position += transform.forward * swimSpeed * Time.deltaTime;
        transform.rotation = Quaternion.Lerp(transform.rotation, wishRotation, Time.deltaTime * rotationSpeed);

        if (Raft_Network.IsHost)
        {
            CalculateTurning(y, transform.eulerAngles.y, x, transform.eulerAngles.x);
        }

        return false;
    }

    /// <summary>
    /// Returns the closest eligible block by horizontal distance (heights flattened to the
    /// shark's). Blocks that are null, reinforced, within 5 units, or whose unique index isn't in
    /// the listed cases are skipped. Returns null when nothing qualifies.
    /// </summary>
    private Block FindBlockToAttack()
    {
        float distance = float.MaxValue;
        Block bestBlock = null;

        List<Block> placedBlocks = BlockCreator.GetPlacedBlocks();
        for (int i = 0; i < placedBlocks.Count; i++)
        {
            Block block = placedBlocks[i];

            if (block == null || block.Reinforced) continue;

            switch (block.buildableItem.UniqueIndex)
            {
                case 2:
                case 8:
                case 189:
                    break;
                default:
                    continue;
            }

            Vector3 blockPos = block.transform.position;
            blockPos.y = transform.position.y;

            float newDistance = Vector3.Distance(blockPos, transform.position);

            if (newDistance <= 5)
            {
                continue;
            }

            if (newDistance < distance || bestBlock == null)
            {
                distance = newDistance;
                bestBlock = block;
            }
        }

        return bestBlock;
    }

    /// <summary>
    /// Picks a visible point around the raft pivot and limits its height using the water height at
    /// the shark's position. With a water height of 0, the result ends up between -2 and 0. A
    /// recent hit lowers the band by 8, and rough water by 3.
    /// </summary>
    private Vector3 GetRandomSurfacePointInVision(float minRadius, float maxRadius)
    {
        if(waterPoint == null)
        {
            waterPoint = GetComponent<WaterPointGetter>();
        }
        float waterHeight = waterPoint.GetWaterPoint(transform.position);


        Vector3 p = GetRandomPointInVisionAroundTarget(globalBuoyancyParent.position, minRadius, maxRadius);

		if (hitWhileSwimming)
		{
			waterHeight -= 8;
		}
		else if (WaterRoughnessManager.RoughForAnimals)
		{
            waterHeight -= 3;
        }

        if (p.y > waterHeight)
        {
            p.y = waterHeight - 1;
        }
        else if (p.y < (waterHeight - 2))
        {
            p.y = waterHeight - 2;
        }

        return p;
    }

    /// <summary>
    /// Resamples until the point lies below the water height, for up to 100 tries, after which the
    /// last sample is kept. The point is then raised to at least 10 units above the ocean bottom.
    /// </summary>
    private Vector3 GetRandomWaterPointInVision(float minRadius, float maxRadius, Transform originTarget)
    {
        if (waterPoint == null)
        {
            waterPoint = GetComponent<WaterPointGetter>();
        }
        float waterHeight = waterPoint.GetWaterPoint(transform.position);
        Vector3 point = new Vector3(0, waterHeight, 0);

        int count = 0;
        do
        {
            count++;
            point = GetRandomPointInVisionAroundTarget(originTarget.position, minRadius, maxRadius);

            if (count >= 100)
            {
                Debug.Log("SAFETY BREAK, SHARK GetRandomWaterPointInVision");
                break;
            }

        } while (point.y >= waterHeight);

        if (point.y < GameManager.OceanBottom + 10)
        {
            point.y = GameManager.OceanBottom + 10;
        }

        return point;
    }

    /// <summary>
    /// Up to 100 samples are drawn until one has a clear line from the shark. If none does, the
    /// last sample is returned anyway.
    /// </summary>
    private Vector3 GetRandomPointInVisionAroundTarget(Vector3 target, float minRadius, float maxRadius)
    {
        Vector3 point = Vector3.zero;

        int count = 0;
        do
        {
            count++;
            point = Helper.GetRandomPointAroundOrigin(target, minRadius, maxRadius);
        } while (count < 100 && !Helper.HasClearVision(transform.position, point, obstructionMask, QueryTriggerInteraction.Ignore));

        return point;
    }

    /// <summary>
    /// Returns the first bait in list order that is visible within baitVisionRange, not the nearest
    /// one. Destroyed entries are removed on the way, and the index steps back after each removal.
    /// </summary>
    private SharkBait GetBaitInRange()
    {
        for (int i = 0; i < sharkBaitInWorld.Count; i++)
        {
            SharkBait bait = sharkBaitInWorld[i];
            if (bait == null)
            {
                sharkBaitInWorld.RemoveAt(i);
                i--;
            }
            else if (Helper.HasClearVisionAndWithinRange(transform.position, bait.transform.position, obstructionMask, baitVisionRange))
            {
                return bait;
            }
        }

        return null;
    }

    private bool CanSearchForBait()
    {
        return biteBaitTimer <= 0;
    }

    /// <summary>
    /// Skips dead players. A swimmer replaces a ground player that is currently chosen, whatever
    /// the distance; otherwise the nearer player wins. For example, ground at 5, then water at 20,
    /// then ground at 3 ends with the ground player at 3. With no living players the target is
    /// null.
    /// </summary>
    private void SetTargetToAttack()
    {
        float distance = float.MaxValue;
        Network_Player chosenPlayer = null;

        foreach (KeyValuePair<CSteamID, Network_Player> pair in network.remoteUsers)
        {
            PersonController personController = pair.Value.PersonController;
            if (pair.Value.PlayerScript.IsDead)
            {
                continue;
            }

            if (chosenPlayer == null)
            {
                chosenPlayer = pair.Value;
                distance = Vector3.Distance(transform.position, chosenPlayer.transform.position);
            }
            else
            {
                float newDistance = Vector3.Distance(transform.position, personController.transform.position);
                if (personController.controllerType == ControllerType.Water && chosenPlayer.PersonController.controllerType == ControllerType.Ground)
                {
                    chosenPlayer = pair.Value;
                    distance = newDistance;
                }
                else if (newDistance < distance)
                {
                    chosenPlayer = pair.Value;
                    distance = newDistance;
                }
            }
        }

        targetToAttack = chosenPlayer;
    }

    /// <summary>
    /// Fires the trigger locally and records it once so peers can replay it.
    /// </summary>
    private void TriggerAnimation(string name)
    {
        animator.SetTrigger(name);

        if (!networkAnimTriggers.Contains(name))
        {
            networkAnimTriggers.Add(name);
        }
    }

    /// <summary>
    /// Maps the change in yaw and pitch to values from -1 to 1, eased into the animator. A change
    /// of 180° or more counts as wrapping, so the sign flips: yaw going from 359 to 1 reads as +1.
    /// Pitch signs are inverted compared with yaw.
    /// </summary>
    private void CalculateTurning(float previousY, float currentY, float previousX, float currentX)
    {
        int val = 0;

        float angleChange = Mathf.Abs(currentY - previousY);
        if (angleChange < (Raft_Network.IsHost ? 3f : networkTurnAngleLimit.y))
        {
            val = 0;
        }
        else
        {
            if (currentY > previousY)
            {
                val = 1;
            }
            else
            {
                val = -1;
            }

            if (angleChange >= 180f)
            {
                val *= -1;
            }
        }

        float lastValue = animator.GetFloat("TurnRightLeft");
        animator.SetFloat("TurnRightLeft", Mathf.Lerp(lastValue, val, Time.deltaTime * rotationSpeed));

        // Turning is set from the value before this frame's lerp. The pitch check below can only
        // switch it on, never off.
        animator.SetBool("Turning", lastValue > 0.05f || lastValue < -0.05f);

        angleChange = Mathf.Abs(currentX - previousX);
        if (angleChange < (Raft_Network.IsHost ? 2.25f : networkTurnAngleLimit.x))
        {
            val = 0;
        }
        else
        {
            if (currentX > previousX)
            {
                val = -1;
            }
            else
            {
                val = 1;
            }

            if (angleChange >= 180f)
            {
                val *= -1;
            }
        }

        lastValue = animator.GetFloat("TurnUpDown");
        animator.SetFloat("TurnUpDown", Mathf.Lerp(lastValue, val, Time.deltaTime * rotationSpeed * 1.5f));

        if (!animator.GetBool("Turning"))
        {
            animator.SetBool("Turning", lastValue > 0.05f || lastValue < -0.05f);
        }
    }

    /// <summary>
    /// Called directly on each host bite, and by name through InvokeRepeating on other peers.
    /// </summary>
    private void WoodParticles()
    {
        if (woodParticles != null)
        {
            woodParticles.PlayParticles();
        }
    }

    private IEnumerator ResetHitWhileSwimming(float timeDelay)
    {
        yield return new WaitForSeconds(timeDelay);
        hitWhileSwimming = false;
    }

    /// <summary>
    /// The bite sound plays on every peer, but only the host applies damage. It does so once per
    /// run, and only if the target isn't on the raft and is within bitePlayerRange. Afterwards the
    /// shark heads to a drive-by point and cannot bite again until AttackPlayer is re-entered.
    /// </summary>
    public void Attack()
    {
        if (soundemitter_bitePlayer != null)
        {
            soundemitter_bitePlayer.Play();
        }

        if (targetToAttack == null) return;
        if (!Raft_Network.IsHost) return;

        if (!hasBitten && !targetToAttack.PersonController.HasRaftAsParent && Vector3.Distance(transform.position, targetToAttack.transform.position) <= bitePlayerRange)
        {
            Network_Entity entity = targetToAttack.GetComponent<Network_Entity>();
            network.hostNetwork.DamageEntity(entity, null, AttackPlayerDamage, Vector3.zero, Vector3.zero, EntityType.Enemy, null);

            if (entity.IsDead)
            {
                AnalyticsHelper.CustomEvent(AnalyticsEvent.SHARK_KILLPLAYER);
            }
        }

        targetPoint = GetRandomWaterPointInVision(driveByDistance, driveByDistance, targetToAttack.transform);
        animator.ResetTrigger("Attack");
        hasBitten = true;
        canAttack = false;
    }

    public void Animation_Splash()
    {
        soundemitter_splash.Play();

        Debug.Log("SPLASH");
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Shark(RGDType.Entity_Shark, this);
    }

    /// <summary>
    /// Queues the per-tick update that non-host peers read in Deserialize.
    /// </summary>
    public override void Serialize_Update()
    {
        AddMessage(new Message_Shark(Messages.Shark_Update, this, this));
    }

    /// <summary>
    /// Shark_Update: the targets are always stored, but everything else is ignored once the shark
    /// is Dead. Changes in the biting flag start or stop the splash, wood particles and sound. A
    /// Dead trigger ends processing; other triggers are replayed. Parenting is then set to match
    /// the host: unparented for bait, the raft pivot for the raft, none otherwise.
    /// </summary>
    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        Messages type = msg.Type;
        switch (type)
        {
            case Messages.Shark_Update:
                Message_Shark message = (Message_Shark)msg;

                if (this != null)
                {
                    networkPosition = message.Position;
                    networkRotation = message.ForwardDirection;

                    if (state == SharkState.Dead)
                    {
                        return false;
                    }

                    bitingBait = message.bitingBait;

                    if (!bitingRaft && message.anim_BitingRaft)
                    {
                        if (waterSplash != null)
                        {
                            waterSplash.PlayParticles();
                        }

                        if (!IsInvoking("WoodParticles"))
                        {
                            InvokeRepeating("WoodParticles", biteRaftInterval, biteRaftInterval);
                        }

                        soundemitter_idle.Stop();

                        PLAYBACK_STATE state;
                        eventInstance_biteRaft.getPlaybackState(out state);
                        if (state != PLAYBACK_STATE.PLAYING)
                        {
                            RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, transform);
                            eventInstance_biteRaft.start();
                        }
                    }
                    else if (bitingRaft && !message.anim_BitingRaft)
                    {
                        if (waterSplash != null)
                        {
                            waterSplash.StopParticles();
                        }

                        CancelInvoke("WoodParticles");

                        soundemitter_idle.Play();

                        // Leaving a raft keeps the bite sound at its spot relative to the pivot.
                        // Leaving bait pins it at the shark's current world position.
                        if (!message.bitingBait)
                        {
                            FMOD.ATTRIBUTES_3D attributes;
                            eventInstance_biteRaft.get3DAttributes(out attributes);
                            Vector3 rafterPosition = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z) - globalBuoyancyParent.position;
                            RuntimeManager.AttachInstanceToGameObject(eventInstance_biteRaft, globalBuoyancyParent, rafterPosition, false);
                        }
                        else
                        {
                            eventInstance_biteRaft.set3DAttributes(transform.position.To3DAttributes());
                        }

                        eventInstance_biteRaft.triggerCue();
                    }

                    bitingRaft = message.anim_BitingRaft;
                    animator.SetBool("BitingRaft", message.anim_BitingRaft);

                    foreach (string trigger in message.anim_triggers)
                    {
                        if (trigger == "Dead")
                        {
                            ChangeState(SharkState.Dead);

                            networkAnimTriggers.Clear();
                            return false;
                        }
                        else
                        {
                            animator.SetTrigger(trigger);
                        }
                    }

                    if (message.bitingBait)
                    {
                        transform.SetParent(null);
                    }
                    else if (bitingRaft && transform.parent != globalBuoyancyParent)
                    {
                        transform.SetParent(globalBuoyancyParent);
                    }
                    else if (!bitingRaft && transform.parent != null)
                    {
                        transform.SetParent(null);
                    }
                }
                return false;

            case Messages.RemoveNetworkBehaviour:
                Destroy(this.gameObject);
                return true;
            // A yield request from another player is resolved to that player and handled by
            // CollectYield. Unknown IDs are ignored.
            case Messages.Shark_Yield:
                Message_NetworkBehaviour_SteamID steamMessage = (Message_NetworkBehaviour_SteamID)msg;
                Network_Player player = network.GetPlayerFromID(steamMessage.SteamID);

                if (player == null) return false;

                return CollectYield(player);
        }
        return false;
    }

    #endregion
}
