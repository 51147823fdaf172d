/*
 * Drives a networked seagull. On the host, Update runs a state machine (Hover, Dive, Peck, Ruva,
 * FlyAway, Dead) that moves the bird and picks targets. Other peers only ease toward the position,
 * direction, animator flags, parent and state that Deserialize copies from host updates. While
 * hovering at altitude, the host scans crop plots and nests through FindCropplotAndNest, which
 * sets targetPoint and a crop, scarecrow or nest target and then switches to Dive; Dive hands over
 * to Peck or Ruva depending on whether currentNest is set. SwitchState clears targets on entering
 * Hover, reparents the transform and cancels pending Invoke calls, so callers assign targets
 * before switching to Dive.
 */
using System;
using System.Collections;
using FMODUnity;
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(Network_Entity))]
public class Seagull : MonoBehaviour_NetworkTick
{
    /// <summary>
    /// When true, Hover calls FindCropplotAndNest every host frame instead of waiting for
    /// findNestTimer to fire.
    /// </summary>
    public bool searchConstantly;
    [SerializeField]
    private TimerEventer searchPlayerTimer;
    [SerializeField]
    private Interval_Float flyAwayTimeInterval;
    [SerializeField]
    private LayerMask itemSearchMask;
    [SerializeField]
    private LayerMask playerSearchMask;
    [SerializeField]
    private LayerMask hookSearchMask;
    [SerializeField]
    private bool dropEggInNest;
    #region Settings
    [Header("Settings")]
    [SerializeField]
    private float turnSpeed = 10.0f;
    [SerializeField]
    private float flightSpeed = 5.0f;

    [SerializeField]
    private float diveSpeed = 10.0f;
    [SerializeField]
    private float stopDiveDistance = 3.0f;
    /// <summary>
    /// Dive ends at this distance from targetPoint; Peck and Ruva then creep the rest of the way at
    /// low speed.
    /// </summary>
    [SerializeField]
    private float reachPointDistance = 0.75f;
    /// <summary>
    /// Used around a target before diving to it and around targetPoint while sitting, so a player
    /// in this radius both prevents and ends a landing.
    /// </summary>
    [SerializeField]
    private float searchPlayerRadius = 2.0f;
    [SerializeField]
    private float searchScarecrowRadius = 6f;
    [SerializeField]
    private float raycastRadius = 0.2f;
    [SerializeField]
    private float broodTime = 320f;
    [SerializeField]
    private float removeDeadTime = 300f;
    [SerializeField]
    private float timeUntilEatCrop = 10f;
    public float hitForce = 100f;
    [SerializeField]
    private float searchCropInterval = 5f;
    #endregion
    #region Components
    [Header("Components")]
    public Network_Entity entityComponent;
    public Animator anim;
    [SerializeField]
    private Rigidbody rigidBody;
    [SerializeField]
    private Collider[] deadColliders;
    public PickupItem pickupItem;
    public PickupChanneling pickupItemChanneling;
    /// <summary>
    /// Enabled by Update_Dead when nothing solid is below the body; forced off on non-host peers.
    /// </summary>
    public WaterFloatDravelin_Rigidbody waterFloat;
    #endregion


    /// <summary>
    /// SwitchState writes this on the host, while Deserialize copies it straight from host messages
    /// on other peers without running SwitchState's side effects.
    /// </summary>
    public SeagullState currentState;
    private float currentSpeed = 0f;
    /// <summary>
    /// Set in Hover when within 2 units vertically of pointToFollow; FindCropplotAndNest does
    /// nothing until it is true.
    /// </summary>
    private bool reachedAltitude;
    private float animFlySpeed;
    /// <summary>
    /// SetFlySpeed picks a new random value in 0 to 1 every 5 seconds, and Update eases
    /// animFlySpeed toward it.
    /// </summary>
    private float animFlySpeedTarget;
    private float flyAwayTimer;
    private float flyAwayTime;
    [HideInInspector]
    public float broodTimer;
    private bool sitting;
    public bool Sitting { get { return sitting; } set { sitting = value; } }
    /// <summary>
    /// A point 200 units ahead along the bird's horizontal forward, set on entering FlyAway.
    /// </summary>
    private Vector3 flyAwayPoint;

    /// <summary>
    /// Assigned by LateStart two seconds after Start; until then Update_Hover returns without
    /// moving.
    /// </summary>
    private Transform pointToFollow;
    /// <summary>
    /// Parent while flying; lockedPivotTransform is the parent while sitting, and also while dead
    /// on a solid surface.
    /// </summary>
    private Transform raftFollowParent;
    private Transform lockedPivotTransform;
    [HideInInspector]
    public Transform targetPoint;
    [HideInInspector]
    public Cropplot targetCropplot;
    [HideInInspector]
    public Scarecrow targetScarecrow;
    [HideInInspector]
    public BirdsNest currentNest;

    private Raft_Network network;
    private PlantManager localPlantManager;
    private Network_Host_Entities host_Entities;

    /// <summary>
    /// Created only on the host; other peers never reach the code that uses it because Update
    /// returns early for them.
    /// </summary>
    private TimerEventer findNestTimer;

    #region Sound
    [SerializeField]
    private StudioEventEmitter eventEmitter_Damaged;
    [SerializeField]
    private StudioEventEmitter eventEmitter_Wingflap;
    [SerializeField]
    private StudioEventEmitter eventEmitter_Peck;
    [SerializeField]
    private StudioEventEmitter eventEmitter_Scream;
    [SerializeField]
    private Interval_Float screamInterval;
    #endregion
    #region Networking
    [SerializeField]
    private float netPosLerpSpeed;
    [SerializeField]
    private float netRotLerpSpeed;

    /// <summary>
    /// Read as a local position when the bird has a parent and as a world position otherwise, so it
    /// must match the parent that Deserialize applies.
    /// </summary>
    private Vector3 networkPosition;
    private Vector3 networkForwardDirection;
    #endregion

    private void SearchInstant()
    {
        FindCropplotAndNest();
    }

    private void Awake()
    {
        // raftFollowParent is still unassigned here, so Hover's SetParent passes null; the target
        // fields are cleared and the first scream is scheduled.
        SwitchState(SeagullState.Hover);
    }

    private void Start()
    {
        network = ComponentManager<Raft_Network>.Value;
        raftFollowParent = SingletonGeneric<GameManager>.Singleton.raftFollowParent;
        lockedPivotTransform = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        host_Entities = ComponentManager<Network_Host_Entities>.Value;
        // Balanced by the decrement in OnDestroy.
        host_Entities.SeagullCount++;

        flyAwayTime = flyAwayTimeInterval.GetRandomValue();

        entityComponent.OnDamageTakenEvent += OnDamageTaken;
        StartCoroutine(SetFlySpeed());

        WorldShiftManager.OnWorldShift += OnWorldShift;

        if (pickupItem != null && pickupItem.networkID != null)
        {
            // Gives the carried pickup item the same ObjectIndex as this bird before registering
            // it as a PickupItem_Networked.
            pickupItem.networkID.ObjectIndex = ObjectIndex;
            NetworkIDManager.AddNetworkID(pickupItem.networkID, typeof(PickupItem_Networked));
        }

        // Only the host reacts to pickups and runs the timed nest search.
        if (Raft_Network.IsHost)
        {
            this.findNestTimer = new TimerEventer(this.searchCropInterval * 60f, 0f);

            pickupItem.networkID.OnPickedUp += OnPickedUp;
            this.findNestTimer.OnTimerReached += this.FindCropplotAndNest;
        }

        searchPlayerTimer.Initialize();

        // Any SwitchState call within these two seconds runs CancelInvoke, which also drops this
        // pending call.
        Invoke("LateStart", 2f);
    }

    private void LateStart()
    {
        transform.SetParent(raftFollowParent);
        // Each seagull claims its own follow point from SeagullParent for Hover to steer toward.
        pointToFollow = ComponentManager<SeagullParent>.Value.AddSeagullPoint();
    }

    private void Update()
    {
        // A lerp factor of deltaTime makes the animator speed drift slowly rather than jump.
        animFlySpeed = Mathf.Lerp(animFlySpeed, animFlySpeedTarget, Time.deltaTime);
        anim.SetFloat("FlySpeed", animFlySpeed);

        // Non-host peers turn off floating and physics and only ease toward the host's reported
        // position and facing, then skip the state machine.
        if (Raft_Network.IsHost == false)
        {
            if(waterFloat.enabled || waterFloat.setToSurface)
            {
                waterFloat.enabled = false;
                waterFloat.setToSurface = false;
            }
            if(rigidBody.isKinematic == false)
            {
                rigidBody.isKinematic = true;
                rigidBody.useGravity = false;
            }
            if (transform.parent == null)
            {
                transform.position = Vector3.Lerp(transform.position, networkPosition, Time.deltaTime * netPosLerpSpeed);
            }
            else
            {
                transform.localPosition = Vector3.Lerp(transform.localPosition, networkPosition, Time.deltaTime * netPosLerpSpeed);
            }
            RotateTowards(networkForwardDirection, netRotLerpSpeed);

            return;
        }
        // The host sends its tick before this frame's state update.
        UpdateNetworkTick();

        switch (currentState)
        {
            case SeagullState.Hover:
                Update_Hover();
                break;
            case SeagullState.Dive:
                Update_Dive();
                break;
            case SeagullState.Peck:
                Update_Pick();
                break;
            case SeagullState.FlyAway:
                Update_FlyAway();
                break;
            case SeagullState.Dead:
                Update_Dead();
                break;
            case SeagullState.Ruva:
                Update_Ruva();
                break;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Undoes the registrations made in Start and by the network layer.
        host_Entities.SeagullCount--;
        NetworkIDManager.RemoveNetworkTickID(this);
        NetworkIDManager.RemoveNetworkID(this);
        NetworkIDManager.RemoveNetworkID(entityComponent);

        WorldShiftManager.OnWorldShift -= OnWorldShift;

        if (pickupItem != null && pickupItem.networkID != null)
        {
            NetworkIDManager.RemoveNetworkID(pickupItem.networkID);
        }

        // Mirrors the host-only subscriptions made in Start.
        if (Raft_Network.IsHost)
        {
            pickupItem.networkID.OnPickedUp -= OnPickedUp;
            this.findNestTimer.OnTimerReached -= this.FindCropplotAndNest;
            this.findNestTimer = null;
        }
    }

    private void OnDrawGizmosSelected()
    {
        // Draws the player search radius around the bird while hovering and around the landing
        // point while pecking.
        if (currentState == SeagullState.Hover)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(transform.position, searchPlayerRadius);
        }
        else if (currentState == SeagullState.Peck)
        {
            if (targetPoint != null)
            {
                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(targetPoint.position, searchPlayerRadius);
            }
        }
    }

    private void OnWorldShift(Vector3 shift)
    {
        // Only a dead bird with no recognised parent is moved by hand; parented birds move with
        // their parent. networkPosition is shifted in every case.
        if (currentState == SeagullState.Dead && GetParent() == SeagullParentEnum.None)
            transform.position = transform.position - shift;
        networkPosition -= shift;
    }

    private void Update_Hover()
    {
        if (pointToFollow == null)
            return;

        Debug.DrawLine(transform.position, pointToFollow.position, Color.green);

        // Eases toward flightSpeed at a rate of 4 per second.
        currentSpeed = Mathf.Lerp(currentSpeed, flightSpeed, Time.deltaTime * 4f);
        MoveAndRotateTowardsPoint(pointToFollow.position, currentSpeed, 0.1f);

        float altitudeDif = Mathf.Abs(transform.position.y - pointToFollow.position.y);
        // For example, a bird 1.5 units above its follow point counts as at altitude, and one 2.5
        // units above does not.
        reachedAltitude = altitudeDif <= 2f;

        anim.SetBool("FlyingAltitude", reachedAltitude);
        anim.SetBool("Peck_Cropplot", false);

        if (Raft_Network.IsHost)
        {
            if (this.searchConstantly)
            {
                this.FindCropplotAndNest();
            }
            else
            {
                // When the timer fires, its OnTimerReached event runs FindCropplotAndNest.
                this.findNestTimer.DoUpdate(Time.deltaTime, true);
            }
        }
    }

    private void Update_FlyAway()
    {
        Debug.DrawLine(transform.position, flyAwayPoint, Color.red);

        // The bird must come within 1 unit of flyAwayPoint. State None has no case in Update, so
        // the bird then idles while the network layer retires it.
        if (MoveAndRotateTowardsPoint(flyAwayPoint, flightSpeed, 1f))
        {
            NetworkUpdateManager.SetBehaviourDead(this);
            SwitchState(SeagullState.None);
        }
    }

    private void Update_Dive()
    {
        // The target can vanish mid-dive, which returns the bird to Hover.
        if (targetPoint == null)
        {
            if (currentState != SeagullState.Hover)
                SwitchState(SeagullState.Hover);
            return;
        }

        Debug.DrawLine(transform.position, targetPoint.position, Color.green);
        // SmoothStep with t equal to deltaTime moves the speed only a small step per frame;
        // SwitchState has already set it to diveSpeed.
        currentSpeed = Mathf.SmoothStep(currentSpeed, diveSpeed, Time.deltaTime);

        if (MoveAndRotateTowardsPoint(targetPoint.position, currentSpeed, stopDiveDistance))
        {
            // A nest target leads to brooding; a crop plot or scarecrow leads to pecking.
            if (currentNest == null)
                SwitchState(SeagullState.Peck);
            else
                SwitchState(SeagullState.Ruva);
        }
    }

    private void Update_Pick()
    {
        if (targetPoint == null)
        {
            SwitchState(SeagullState.Hover);
            return;
        }

        Debug.DrawLine(transform.position, targetPoint.position, Color.green);

        // Damps speed toward 0.5, so the bird creeps the last stopDiveDistance.
        currentSpeed = Helper.Damp(currentSpeed, 0.5f, 0.15f, Time.deltaTime);

        // The flag flips once speed falls to 0.55, just above the 0.5 target, so it does not wait
        // for the damping to finish.
        if (currentSpeed <= 0.55f)
            Sitting = true;

        // Inside reachPointDistance the bird snaps exactly onto the landing point.
        if (MoveTowardsPoint(targetPoint.position, currentSpeed, reachPointDistance))
            transform.position = targetPoint.position;
        RotateTowards(targetPoint.forward, turnSpeed / 2f);

        // A player is only checked on frames where the timer fires, and the bird takes off only if
        // one is found.
        if (this.searchPlayerTimer.DoUpdate(Time.deltaTime, true) && PlayerIsWithinVicinity(targetPoint.position, searchPlayerRadius))
            SwitchState(SeagullState.Hover);
    }

    private void Update_Dead()
    {
        // A short 0.5-unit ray decides whether the body rests on a block: if so it falls with
        // gravity under the locked pivot, otherwise it floats unparented on the water.
        if (Physics.Raycast(transform.position, Vector3.down, 0.5f, LayerMasks.MASK_Block))
        {
            if (waterFloat.enabled)
            {
                waterFloat.enabled = false;
                rigidBody.isKinematic = false;
                rigidBody.useGravity = true;
            }
            if (transform.parent != lockedPivotTransform)
            {
                transform.SetParent(lockedPivotTransform);
            }
        }
        else
        {
            waterFloat.enabled = true;
            if (transform.parent != null)
            {
                transform.SetParent(null);
            }
        }
    }
    private void Update_Ruva()
    {

        if (targetPoint == null)
        {
            SwitchState(SeagullState.Hover);
            return;
        }

        Debug.DrawLine(transform.position, targetPoint.position, Color.green);

        currentSpeed = Helper.Damp(currentSpeed, 0.3f, 0.15f, Time.deltaTime);

        // The bird counts as sitting only once it is parented to the locked pivot.
        Sitting = transform.parent == lockedPivotTransform;

        if (MoveTowardsPoint(targetPoint.position, currentSpeed, reachPointDistance))
            transform.position = targetPoint.position;

        // Crossing up with the right axis and negating gives the level forward; for right (1,0,0)
        // the result is (0,0,1), so pitch is removed while yaw is kept.
        Vector3 fwd = -Vector3.Cross(Vector3.up, transform.right).normalized;        
        RotateTowards(fwd, turnSpeed / 2f);

        // A frame where the timer fires does not advance brooding, even if no player is found.
        if (this.searchPlayerTimer.DoUpdate(Time.deltaTime, true))
        {
            if (PlayerIsWithinVicinity(targetPoint.position, searchPlayerRadius))
                LeaveNest(false);
        }
        else
        {
            this.broodTimer += Time.deltaTime;

            if (this.broodTimer >= this.broodTime)
                LeaveNest(true);
        }
    }
    /// <summary>
    /// Applies the entry actions of newState, such as parenting, animator flags, timers and
    /// invokes, and then records it.
    /// </summary>
    public void SwitchState(SeagullState newState)
    {
        switch (newState)
        {
            case SeagullState.Hover:
                // Releases the scarecrow claimed in FindCropplotAndNest so other birds can target
                // it.
                if (targetScarecrow != null)
                {
                    targetScarecrow.Occupied = false;
                }
                targetScarecrow = null;
                targetCropplot = null;
                currentNest = null;
                Sitting = false;
                anim.SetBool("Peck_Cropplot", false);
                anim.SetBool("Peck_Scarecrow", false);
                anim.SetBool("Nest", false);
                // Clears any pending Peck, LateStart or Scream invoke before starting a new scream
                // cycle.
                CancelInvoke();
                Invoke("Scream", screamInterval.GetRandomValue());
                transform.SetParent(raftFollowParent);
                break;
            case SeagullState.Dive:
                transform.SetParent(raftFollowParent);
                // The animator flag follows whichever target FindCropplotAndNest set, checking the
                // crop plot first, then the scarecrow, then the nest.
                if (targetCropplot != null)
                    anim.SetBool("Peck_Cropplot", true);
                else if (targetScarecrow != null)
                    anim.SetBool("Peck_Scarecrow", true);
                else if (currentNest != null)
                    anim.SetBool("Nest", true);
                CancelInvoke();
                // The dive starts at full speed.
                currentSpeed = diveSpeed;
                break;
            case SeagullState.Peck:
                searchPlayerTimer.ResetTimer();
                anim.SetTrigger("Sit");
                transform.SetParent(lockedPivotTransform);
                CancelInvoke();
                // Eats after the delay unless a later SwitchState cancels it.
                Invoke("Peck", timeUntilEatCrop);
                break;
            case SeagullState.FlyAway:
                CancelInvoke();
                Vector3 fwd = -Vector3.Cross(Vector3.up, transform.right).normalized;
                // Sets a point 200 units ahead on the level forward, computed as in Update_Ruva.
                flyAwayPoint = transform.position + fwd * 200f;
                break;
            case SeagullState.Dead:
                anim.SetBool("Dead", true);
                pickupItemChanneling.SetPickupColliderState(true);
                Sitting = false;
                // Frees the nest so other birds can use it again.
                if(currentNest != null)
                    currentNest.Occuppied = false;
                CancelInvoke();
                StopAllCoroutines();
                rigidBody.isKinematic = false;
                foreach (Collider coll in deadColliders)
                    coll.enabled = false;
                // This test runs before currentState is updated, so a repeated Dead switch does
                // not start a second removal.
                if (Raft_Network.IsHost && currentState != SeagullState.Dead)
                    StartCoroutine(RemoveFromGame(removeDeadTime));
                break;
            case SeagullState.Ruva:
                searchPlayerTimer.ResetTimer();
                anim.SetTrigger("Sit");
                broodTimer = 0f;
                transform.SetParent(lockedPivotTransform);
                CancelInvoke();
                // Also stops SetFlySpeed, so the animator speed target stays fixed while brooding.
                StopAllCoroutines();
                break;
        }

        // Set after the switch so that the cases above can still read the previous state.
        currentState = newState;
    }

    /// <summary>
    /// Returns the first direct child tagged BirdLanding, or the root itself, so the result is
    /// non-null whenever root is.
    /// </summary>
    public Transform GetBirdlandingPos(Transform root)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform tr = root.GetChild(i);

            if (tr.tag == "BirdLanding")
                return tr;
        }

        return root;
    }

    /// <summary>
    /// Classifies the current parent for networking, fetching the locked pivot again if it was
    /// lost. Any other parent, or a missing reference, gives None.
    /// </summary>
    public SeagullParentEnum GetParent()
    {
        if(lockedPivotTransform == null && SingletonGeneric<GameManager>.Singleton != null)
        {
            lockedPivotTransform = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        }

        if (transform == null || lockedPivotTransform == null || raftFollowParent == null)
            return SeagullParentEnum.None;
        else if (lockedPivotTransform != null && transform.parent == lockedPivotTransform)
            return SeagullParentEnum.LockedPivot;
        else if (transform.parent == raftFollowParent)
            return SeagullParentEnum.RaftFollow;
        return SeagullParentEnum.None;
    }

    /// <summary>
    /// Runs wherever the entity reports damage. Death is applied locally, but disturbing a pecking
    /// or brooding bird is left to the host.
    /// </summary>
    private void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        ParticleManager.PlaySystem("Blood_Spear", hitPoint, Quaternion.LookRotation(hitNormal), true);

        if (entityComponent.stat_health.IsDead() && currentState != SeagullState.Dead)
        {
            SwitchState(SeagullState.Dead);
            // The impulse pushes the body away from the hit surface along the reversed normal.
            rigidBody.AddForce(-hitNormal * hitForce, ForceMode.Impulse);
            AchievementHandler.AddPlayerBirdKills(1);
        }
        else if (currentState != SeagullState.Dead)
        {
            eventEmitter_Damaged.Play();

            if (Raft_Network.IsHost)
            {
                if(currentState == SeagullState.Peck)
                {
                    SwitchState(SeagullState.Hover);
                }
                else if (currentState == SeagullState.Ruva)
                {
                    LeaveNest(false);
                }
            }
        }
    }

    private void Peck()
    {
        // Harvests only the first busy slot. The others are told through the RPC and the local
        // harvest follows it; a scarecrow target is damaged instead.
        if (targetCropplot != null)
        {
            foreach (var item in targetCropplot.plantationSlots)
            {
                if (item.busy)
                {
                    if (localPlantManager == null)
                        localPlantManager = ComponentManager<Network_Player>.Value.PlantManager;

                    this.network.RPC(new Message_HarvestPlant(Messages.PlantManager_HarvestPlant, this.localPlantManager, item.plant, false), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                    localPlantManager.Harvest(item.plant, false);

                    break;
                }
            }
        }
        else if (targetScarecrow != null)
        {
            targetScarecrow.DamageScarecrow();
        }

        SwitchState(SeagullState.Hover);
    }

    /// <summary>
    /// When the game mode lets seagulls attack crops, crop plots are tried first, then nests. The
    /// first valid target found wins and triggers Dive.
    /// </summary>
    private void FindCropplotAndNest()
    {
        if (reachedAltitude == false)
            return;

        if (GameModeValueManager.GetCurrentGameModeValue().seagullVariables.attacksCrops)
        {
            foreach (var item in PlantManager.allCropplots)
            {
                if (item.peckable && item.ContainsCrops)
                {
                    // Aims at the world-space centre of the plot's main box collider.
                    Vector3 targetPosrand = item.mainCollider.transform.TransformPoint(item.mainCollider.center);

                    if (CheckVisionToObject(item, targetPosrand, "Cropplot", QueryTriggerInteraction.Ignore) && !PlayerIsWithinVicinity(targetPosrand, searchPlayerRadius))
                    {
                        bool scarecrowNearby = false;
                        Scarecrow scarecrow = GetScarecrowInVicinity(targetPosrand, searchScarecrowRadius, ref scarecrowNearby);
                        if (scarecrow == null)
                        {
                            if (scarecrowNearby)
                            {
                                // no scarecrow nearby that was valid, and a scarecrow that was invalid was nearby. wait for next search.
                                return;
                            }
                            targetCropplot = item;
                            targetPoint = GetBirdlandingPos(targetCropplot.transform);
                            SwitchState(SeagullState.Dive);
                            return;
                        }
                        else
                        {
                            // An invurnerable scarecrow makes the search skip this plot and move
                            // on to the next.
                            if (!scarecrow.invurnerable)
                            {
                                targetScarecrow = scarecrow;
                                targetScarecrow.Occupied = true;
                                targetPoint = GetBirdlandingPos(targetScarecrow.transform);
                                SwitchState(SeagullState.Dive);
                                return;
                            }
                        }
                    }
                }
            }
        }

        foreach (var item in BirdsNest.AllNests)
        {
            // Only nests not already claimed by another bird are considered; claiming happens
            // before the dive starts.
            if (item.Occuppied == false)
            {
                Transform landingPosTrans = GetBirdlandingPos(item.transform);
                Vector3 itemPos = landingPosTrans != null ? landingPosTrans.position : item.transform.position;

                if (CheckVisionToObject(item, itemPos, "BirdsNest", QueryTriggerInteraction.Collide) && !PlayerIsWithinVicinity(itemPos, searchPlayerRadius))
                {
                    currentNest = item;
                    currentNest.Occuppied = true;
                    targetPoint = GetBirdlandingPos(currentNest.transform);
                    SwitchState(SeagullState.Dive);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Returns the first unoccupied scarecrow with health above zero inside the radius. An occupied
    /// one sets the ref flag, while a scarecrow with no health is skipped without setting it.
    /// </summary>
    private Scarecrow GetScarecrowInVicinity(Vector3 point, float radius, ref bool scarecrowWasNearbyButNotValid)
    {
        // Look for scarecrows in the vicinity.
        foreach (Collider collider in Physics.OverlapSphere(point, radius, itemSearchMask))
        {
            // Scarecrow in the vicinity
            if (collider.tag == "Scarecrow")
            {
                Scarecrow scarecrow = collider.GetComponent<Scarecrow>();
                if (scarecrow == null)
                    scarecrow = collider.GetComponentInParent<Scarecrow>();
                if (scarecrow != null)
                {
                    if (scarecrow.Occupied)
                    {
                        scarecrowWasNearbyButNotValid = true;
                        continue;
                    }
                    if (scarecrow.Health > 0)
                        return scarecrow;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Sphere-casts from the bird toward the point and returns true only when the first hit carries
    /// the tag and its component, found on the collider or a parent, is exactly objectToCompare.
    /// </summary>
    private bool CheckVisionToObject<T>(T objectToCompare, Vector3 raycastTargetPoint, string tagToCheck, QueryTriggerInteraction hitTriggers) where T : MonoBehaviour
    {
        bool debugOn = true;
        float duration = 3;
        RaycastHit hit;

        Vector3 originToTarget = raycastTargetPoint - transform.position;
        // we add 1 here, because for cropplots the center might be just above the sealevel middlepoint.
        // this may result in raycast misses on the target, because the ray stopped 0,0001 meters before the target.
        float distance = originToTarget.magnitude + 1f;

        if (Physics.SphereCast(transform.position, this.raycastRadius, originToTarget, out hit, distance, this.itemSearchMask, hitTriggers))
        {
            if (tagToCheck == string.Empty || hit.transform.tag == tagToCheck)
            {
                T script = hit.collider.GetComponent<T>();
                if (script == null)
                    script = hit.collider.GetComponentInParent<T>();
                if (script != null)
                {   // If we hit objectToCompare, return true!
                    if (script == objectToCompare)
                    {
                        if (debugOn)
                            Debug.DrawLine(transform.position, raycastTargetPoint, Color.green, duration);
                        return true;
                    }
                    else if (debugOn)
                    {   // If we hit a wrong tagged one, return false, because then we do not have vision to it
                        Debug.DrawLine(transform.position, raycastTargetPoint, Color.red, duration);
                    }
                }
                else
                {   // If this ray hit hit a NON nest script, we can skip.
                    if (debugOn)
                        Debug.DrawLine(transform.position, raycastTargetPoint, Color.red, duration);
                    return false;
                }
            }
            else if (debugOn)
            {   // If we hit a wrong tagged one, return false, because then we do not have vision to it
                Debug.DrawLine(transform.position, raycastTargetPoint, Color.red, duration);
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if a player collider, or a hook thrown into the area, lies within the radius;
    /// the hook search runs only when no player is found.
    /// </summary>
    private bool PlayerIsWithinVicinity(Vector3 point, float radius)
    {
        bool player = Physics.CheckSphere(point, radius, playerSearchMask);
        bool throwableNearby = false;

        if (player == false)
        {
            foreach (Collider item in Physics.OverlapSphere(point, radius, hookSearchMask))
            {
                ThrowableImpactCheck imp = item.GetComponent<ThrowableImpactCheck>();
                if (imp != null)
                {
                    if (imp.throwable.GetComponent<Hook>() != null)
                    {
                        throwableNearby = true;
                        break;
                    }
                }
            }
        }
        return player | throwableNearby;
    }

    /// <summary>
    /// Runs until stopped by StopAllCoroutines in the Dead or Ruva entry.
    /// </summary>
    IEnumerator SetFlySpeed()
    {
        float timer = 0f;

        while (true)
        {
            timer += Time.deltaTime;

            if(timer >= 5f)
            {
                timer = 0f;
                animFlySpeedTarget = UnityEngine.Random.Range(0f, 1f);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Removes the pickup item over the network after the delay, which is what ends the dead bird.
    /// </summary>
    IEnumerator RemoveFromGame(float secondsDelay)
    {
        yield return new WaitForSeconds(secondsDelay);

        PickupObjectManager.RemovePickupItemNetwork(pickupItem.networkID);
    }

    /// <summary>
    /// Slides straight toward the point without turning. It reports arrival only when already
    /// within reachDistance, so the frame that moves inside returns false.
    /// </summary>
    private bool MoveTowardsPoint(Vector3 point, float speed, float reachDistance = 0.1f)
    {
        if (Vector3.Distance(transform.position, point) <= reachDistance)
        {
            return true;
        }

        Vector3 dir = (point - transform.position).normalized;
        transform.position += dir * Time.deltaTime * speed;

        return false;
    }

    /// <summary>
    /// Moves along the current forward rather than toward the point, then turns toward it, so the
    /// bird flies in arcs.
    /// </summary>
    private bool MoveAndRotateTowardsPoint(Vector3 point, float speed, float reachDistance = 0.1f)
    {
        if (Vector3.Distance(transform.position, point) <= reachDistance)
        {
            return true;
        }

        Vector3 dir = (point - transform.position).normalized;

        MoveForward(speed);
        RotateTowards(dir, turnSpeed);

        return false;
    }

    private void MoveForward(float speed)
    {
        transform.position += transform.forward * speed * Time.deltaTime;
    }

    private void RotateTowards(Vector3 direction, float speed)
    {
        // A zero direction is skipped because LookRotation has no facing to build from it.
        if (direction != Vector3.zero)
        {
            Quaternion turnRot = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Lerp(transform.rotation, turnRot, Time.deltaTime * speed);
        }
    }

    private void LeaveNest(bool layEggs)
    {
        if (layEggs)
        {
            if (this.dropEggInNest)
            {
                // Range with an int upper bound excludes the bound, so with 3 eggs the index is 1,
                // 2 or 3.
                int eggIndex = UnityEngine.Random.Range(1, currentNest.eggs.Length + 1);
                this.network.RPC(new Message_Birdnest_Lay(Messages.BirdsNest_LayEgg, currentNest, eggIndex), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                currentNest.LayEgg(eggIndex);
            }
        }

        // Every departure leaves a feather, whether or not an egg was laid.
        int feather = UnityEngine.Random.Range(1, currentNest.feathers.Length + 1);

        this.network.RPC(new Message_Birdnest_Lay(Messages.BirdsNest_LayFeather, currentNest, feather), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        currentNest.LayFeather(feather);
        currentNest.Occuppied = false;

        // Switching to Hover also clears currentNest, so the nest must be released before this
        // call.
        SwitchState(SeagullState.Hover);
    }

    #region Network
    private void OnPickedUp()
    {
        // The host tells every peer to retire this bird once its pickup item is taken.
        if (Raft_Network.IsHost)
        {
            NetworkIDManager.SendIDBehaviourDead(this.ObjectIndex, typeof(Seagull), false);
        }
    }
    #endregion
    #region Animation
    public void Animation_Peck()
    {
        eventEmitter_Peck.Play();
    }

    public void Animation_Flap()
    {
        eventEmitter_Wingflap.Play();
    }
    #endregion

    private void Scream()
    {
        eventEmitter_Scream.Play();
        // Reschedules itself only while hovering, so screams stop in every other state.
        if (currentState == SeagullState.Hover)
            Invoke("Scream", screamInterval.GetRandomValue());
    }

    public override RGD Serialize_Save()
    {
        return new RGD_Seagull(RGDType.Entity_Seagull, this);
    }

    public override void Serialize_Update()
    {
        AddMessage(new Message_Seagull_Update(Messages.Seagull_Update, this.network.NetworkIDManager, ObjectIndex, this));
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
    {
        // Unity's overloaded equality reports a destroyed object as null, so late messages are
        // ignored.
        if (this == null)
            return false;

        switch (msg.Type)
        {
            case Messages.Seagull_Update:
                var msgTurtleUpdate = msg as Message_Seagull_Update;

                networkPosition = msgTurtleUpdate.Position;
                networkForwardDirection = msgTurtleUpdate.ForwardDirection;
                this.Sitting = msgTurtleUpdate.Sitting;
                this.anim.SetBool("Sit", msgTurtleUpdate.Anim_Sitting);
                this.anim.SetBool("FlyingAltitude", msgTurtleUpdate.Anim_FlyingAltitude);
                this.anim.SetBool("Nest", msgTurtleUpdate.Anim_Nest);
                this.anim.SetBool("Peck_Cropplot", msgTurtleUpdate.Anim_Cropplot);
                this.anim.SetBool("Peck_Scarecrow", msgTurtleUpdate.Anim_Scarecrow);
                // Mirrors the host's parent so that networkPosition is read in the matching space.
                if (msgTurtleUpdate.SeagullParentEnum == SeagullParentEnum.RaftFollow)
                {
                    if (this.transform.parent != raftFollowParent)
                    {
                        transform.SetParent(raftFollowParent);
                    }
                }
                else if (msgTurtleUpdate.SeagullParentEnum == SeagullParentEnum.LockedPivot)
                {
                    if (this.transform.parent != lockedPivotTransform)
                    {
                        this.transform.SetParent(lockedPivotTransform);
                    }
                }
                else
                {
                    if (this.transform.parent != null)
                    {
                        this.transform.SetParent(null);
                    }
                }
                // Assigned directly, without running SwitchState on this peer.
                this.currentState = msgTurtleUpdate.SeagullState;

                return false;

            case Messages.SetIDBehaviourDead:

                GameObject.Destroy(this.gameObject);

                return true;

            case Messages.PickupChannel:

                // Logs a warning and ignores the message when no channeling component is assigned.
                if (this.pickupItemChanneling == null)
                {
                    Debug.Log("Pickup channeling was null, probably something wrong on " + this.transform.name);
                    return false;
                }

                return this.pickupItemChanneling.HandleNetworkMessageDeserialze(msg as Message_PickupChannel);
        }

        return false;
    }
}
