/*
 * Controls a shark on top of the animal state machine and defines its network update message. Each
 * update outside the dead and decay states, and outside Creative and Peaceful modes, it
 * periodically looks for bait in clear view. On a separate interval scaled by the game mode's
 * attack rate, it bites the raft when a player is on it and the shark is within 3 units of the
 * water surface. Damage plays effects, may send a surfacing shark to deep circulation, and updates
 * a health shader value. Helpers pick random underwater points in clear view and test dive depth,
 * while a static list tracks bait in the world.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using Sirenix.Serialization;
using FMODUnity;
using System.Collections.Generic;

[RequireComponent(typeof(WaterPointGetter))]
public class AI_StateMachine_Shark : AI_StateMachine_Animal
{
	#region Static and Message Shark Management
	[Serializable]
	public class Message_NewAIShark_Update : Message_NetworkBehaviour
	{
		[SerializeField]
		private float posX;
		[SerializeField]
		private float posY;
		[SerializeField]
		private float posZ;
		[SerializeField]
		private float rotX;
		[SerializeField]
		private float rotY;
		[SerializeField]
		private float rotZ;
		public bool bitingBait;
		public Vector3 Position
		{
			get
			{
				return new Vector3(posX, posY, posZ);
			}
			private set
			{
				posX = value.x;
				posY = value.y;
				posZ = value.z;
			}
		}
		public Vector3 ForwardDirection
		{
			get
			{
				return new Vector3(rotX, rotY, rotZ);
			}
			private set
			{
				rotX = value.x;
				rotY = value.y;
				rotZ = value.z;
			}
		}

		public bool anim_BitingRaft;

		public Message_NewAIShark_Update(Messages type, MonoBehaviour_Network behaviour, AI_StateMachine_Shark stateMachineShark) : base(type, behaviour)
		{
			// The flag is true when the raft-bite state has a target block or the biteBaitState
			// reference converts to true; world position is sent in that case, and parent-local
			// position otherwise.
			bitingBait = stateMachineShark.biteRaftState.currentTargetBlock != null || (bool)stateMachineShark.biteBaitState;
			if(bitingBait)
			{
				Position = stateMachineShark.transform.position;
			}
			else
			{
				Position = stateMachineShark.transform.localPosition;
			}
			
			ForwardDirection = stateMachineShark.transform.forward;
			anim_BitingRaft = stateMachineShark.animController.GetBool("BitingRaft");
		}
	}

	/// <summary>
	/// Shared by all sharks; GetBaitInRange prunes null entries from it as it scans.
	/// </summary>
	public static List<SharkBait> sharkBaitsInWorld = new List<SharkBait>();
	#endregion

	#region Public Action Events
	public Action<float> OnDamageTakenAction;
	public Action<string> OnAnimationEvent;
    #endregion

    #region Public Fields
    public float playerVisionRange = 10;
    public StudioEventEmitterSustain newBiteSound;
    #endregion

    #region Serialized Fields
    [SerializeField]
    [EventRef]
    private string eventRef_biteRaft = string.Empty;
    [SerializeField]
    public FMODUnity.StudioEventEmitter soundemitter_bitePlayer;
    [SerializeField]
    public FMODUnity.StudioEventEmitter soundemitter_takeDamage;
    [SerializeField]
    public FMODUnity.StudioEventEmitter soundemitter_idle;
    [SerializeField]
    public FMODUnity.StudioEventEmitter soundemitter_splash;
    [SerializeField]
    private ParticleController woodParticles;
    [SerializeField]
    private ParticleController waterSplash;

    [SerializeField]
    private float searchBlockInterval = 30f;
    [SerializeField]
    private float searchBaitInterval = 2f;
    [SerializeField]
    private float searchBaitCooldown = 60f;
    [SerializeField]
    private float baitVisionRange = 25f;
	#endregion

	#region Public Variables
	public GameObject trackedRotational;
    public Vector3 targetPoint;
    public LayerMask obstructionMask;
    public Network_Player targetToAttack;

    /// <summary>
    /// Seconds counted toward SearchBlockInterval; SetSearchBlockProgressCooldown rewinds it so the
    /// next raft check comes a chosen time later.
    /// </summary>
    [HideInInspector]
    private float searchBlockProgress;
    [HideInInspector]
    private float searchBaitIntervalProgress;
    /// <summary>
    /// Seconds since the last bait was taken; bait searching starts only once this reaches
    /// searchBaitCooldown.
    /// </summary>
    private float searchBaitCooldownProgress;

    // References
    [HideInInspector]
    public WaterPointGetter waterPoint;
    [HideInInspector]
    public Transform lockedPivot;
    #endregion

    #region Serialized States
    public AI_State circulationSurfaceState;
    public AI_State circulationDeepState;
    public AI_State diveState;
    public AI_State wayPointChaseState;
    public AI_State diveObstructedState;
    public AI_State moveAwayFromRaftState;
    public AI_State_Attack_Block_Shark biteRaftState;
    public AI_State_Attack_Block_Shark biteBaitState;
	#endregion

	#region Serialized Fields
	[SerializeField]
	private Renderer sharkRenderer;
	#endregion

	#region Private Variables
	private MaterialPropertyBlock materialPropertyBlock;
	#endregion

	#region Hidden Variables
	[HideInInspector]
	public Raft_Network network;
	[HideInInspector]
	public RaftBounds raftBounds;
	#endregion

	#region Local Hidden Variables
	private Network_Host_Entities hostEntities;
	#endregion

	#region Variable Interval Getters
	/// <summary>
	/// Example: a 30-second interval with attackRateMultiplier 2 gives 15 seconds between raft
	/// attack checks.
	/// </summary>
	public float SearchBlockInterval => searchBlockInterval / GameModeValueManager.GetCurrentGameModeValue().sharkVariables.attackRateMultiplier;
	#endregion

	public override void Awake()
    {
        lockedPivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
        base.Awake();
        network = ComponentManager<Raft_Network>.Value;
        if (waterPoint == null)
        {
            waterPoint = GetComponent<WaterPointGetter>();
        }
        // Non-host peers make the rigidbody kinematic so physics forces don't move the shark
        // there.
        if (!Raft_Network.IsHost)
        {
            rigid.isKinematic = true;
        }
    }

    public override void Start()
    {
        base.Start();
		raftBounds = ComponentManager<RaftBounds>.Value;

		MeasureRotationDelta measureDelta = GetComponent<MeasureRotationDelta>();
        if (measureDelta == null) Debug.Log("measure delta was not found on", gameObject);

        // The host measures rotation of trackedRotational, while other peers measure the shark's
        // own transform and remove their TransformLerpMover.
        if (Raft_Network.IsHost)
        {
            if (measureDelta != null)
            {
                measureDelta.SetTrackedTransform(trackedRotational.transform);
            }
        }
        else
        {
            if (measureDelta != null)
            {
                measureDelta.SetTrackedTransform(transform);
            }
            Destroy(gameObject.GetComponent<TransformLerpMover>());
        }

        // Starts the shader at full health by passing 1 instead of reading stat_health.
        RefreshHPShader(1f);
        animController.SetFloat("SwimSpeed", 0);

		hostEntities = ComponentManager<Network_Host_Entities>.Value;
		// Incremented here and decremented in OnDestroy, so the count follows live sharks.
		hostEntities.SharkCount++;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();

		hostEntities.SharkCount--;
		newBiteSound.Stop();
		if(soundemitter_takeDamage != null)
		{
			soundemitter_takeDamage.Stop();
		}
	}

	protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // Listeners and the damage sound fire even for a dead or decaying shark; only base
        // handling and the shader refresh are skipped then.
        OnDamageTakenAction?.Invoke(damage);        
        if (soundemitter_takeDamage != null)
        {
            soundemitter_takeDamage.Play();
        }

        if (currentState != decayState && currentState != deadState)
        {
            base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);            
            // Passing -1 makes RefreshHPShader read the current normalized health.
            RefreshHPShader(-1);
        }
    }

	protected override void OnSwitchDamageTakenState()
	{
        // Replaces the base reaction: only a shark circling at the surface reacts, by switching to
        // deep circulation.
        if(currentState == circulationSurfaceState)
        {
            ChangeState(circulationDeepState);
        }
    }

	protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();

        if (currentState == deadState || currentState == decayState)
        {
            return;
        }

		if(GameModeValueManager.GetCurrentGameModeValue().gameMode == GameMode.Creative || GameModeValueManager.GetCurrentGameModeValue().gameMode == GameMode.Peaceful)
        {
			return;
        }

		// Example: with searchBaitCooldown 60 and searchBaitInterval 2, no search happens for 60
		// seconds after the last bait bite, then one runs every 2 seconds outside the chase, dive
		// and bait-bite states until bait is found.
		searchBaitCooldownProgress += Time.deltaTime;
        if (searchBaitCooldownProgress >= searchBaitCooldown)
        {
            // look for new bait
            searchBaitIntervalProgress += Time.deltaTime;
            if (searchBaitIntervalProgress >= searchBaitInterval && currentState != wayPointChaseState && currentState != diveState && currentState != biteBaitState)
            {
                searchBaitIntervalProgress = 0;
                SharkBait bait = GetBaitInRange();
                if (bait != null)
                {
                    ChangeState(biteBaitState, bait);
					// Taking a bait restarts the full cooldown before the next search.
					ResetSearchBaitCooldownProgress();
				}
            }
        }

        // A raft check needs the interval to have passed, the shark outside the chase, dive and
        // both bite states, and its height within 3 units of the water surface at its position.
        searchBlockProgress += Time.deltaTime;
        // look for blocks to attack
        if (searchBlockProgress >= SearchBlockInterval && currentState != wayPointChaseState && currentState != diveState && currentState != biteBaitState && currentState != biteRaftState 
            && Mathf.Abs(waterPoint.GetWaterPoint(transform.position) - transform.position.y) <= 3)
        {
            if (Helper.IsAPlayerOnTheRaft())
            {
                ChangeState(biteRaftState);
                searchBlockProgress = 0;
            }
            else
            {
                // With no player on the raft, the check is retried after 10 seconds instead of a
                // full interval.
                SetSearchBlockProgressCooldown(10f);
            }
        }
    }

    public void ResetSearchBaitCooldownProgress()
	{
        searchBaitCooldownProgress = 0;
	}

    public void SetSearchBlockProgressCooldown(float cooldown)
	{
        // Example: an interval of 30 and a cooldown of 10 set progress to 20, so the next check
        // comes 10 seconds later; a cooldown above the interval makes progress negative and delays
        // the check further.
        searchBlockProgress = SearchBlockInterval - cooldown;
	}

    public void FindAndSetTargetToAttack()
    {
        if (network == null)
        {
            network = ComponentManager<Raft_Network>.Value;
        }

		// Looks for the closest player in the water within 100 units of the shark.
		targetToAttack = Helper.ClosestPlayerInWaterToPoint(transform.position, 100f, false);
    }

    public Vector3 GetRandomWaterPointInVision(float minRadius, float maxRadius, Transform originTarget)
    {
        if (waterPoint == null)
        {
            waterPoint = GetComponent<WaterPointGetter>();
        }

        // The surface height at the shark is the cutoff: candidates are redrawn up to 100 times
        // until one lies below it, and the last one is kept even if none does.
        float waterHeight = waterPoint.GetWaterPoint(transform.position);
        Vector3 randomPoint = new Vector3(0, waterHeight, 0);
        int loopLimit = 0;
        do
        {
            loopLimit++;
            randomPoint = GetRandomPointInVisionAroundTarget(originTarget.position, minRadius, maxRadius);
        } while (loopLimit < 100 && randomPoint.y >= waterHeight);

        // Clamps the point to at least 10 units above the ocean bottom.
        if(randomPoint.y < (GameManager.OceanBottom + 10f))
        {
			randomPoint.y = (GameManager.OceanBottom + 10f);
		}
        return randomPoint;
    }

    public SharkBait GetBaitInRange()
    {
        // Returns the first bait in list order that has clear vision within baitVisionRange, not
        // necessarily the nearest one.
        for(int i = 0; i < sharkBaitsInWorld.Count; i++)
        {
            SharkBait currentBait = sharkBaitsInWorld[i];
            if (currentBait == null)
            {
                // Stepping the index back after removal keeps the next entry from being skipped.
                sharkBaitsInWorld.RemoveAt(i);
                i--;
                continue;
            }

            if (Helper.HasClearVisionAndWithinRange(transform.position, currentBait.transform.position, obstructionMask, baitVisionRange))
            {
                return currentBait;
            }
        }
        return null;
    }

    public bool IsDiveViable(float depthLenghtTest)
    {
        // A hit on obstructionMask within the test length straight down means there is no room to
        // dive.
        if (Physics.Raycast(transform.position, Vector3.down, depthLenghtTest, obstructionMask))
        {
            return false;
        }
        return true;
    }

    public AI_State GetDiveOrRetreatState(float depthLenghtTest)
    {
        if (IsDiveViable(depthLenghtTest))
        {
            return diveState;
        }
        else
        {
            return diveObstructedState;
        }
    }

    public void PlayParticleWood()
    {
		if (woodParticles != null)
		{
			woodParticles.PlayParticles();
		}
	}

	public void StopParticleWood()
	{
		if (woodParticles != null)
		{
			woodParticles.StopParticles();
		}
	}

	public void PlayParticleWaterSplash()
	{
		if (waterSplash != null)
		{
			waterSplash.PlayParticles();
		}
	}

	public void StopParticleWaterSplash()
	{
		if (waterSplash != null)
		{
			waterSplash.StopParticles();
		}
	}

    public void RefreshHPShader(float normalizedHPValue = -1f)
    {
		// The property block is created on first use and reused afterwards.
		if (materialPropertyBlock == null)
		{
			materialPropertyBlock = new MaterialPropertyBlock();
		}
		// -1 means read the current health; any other value, such as the 1 from Start, is used as
		// given.
		float hp = normalizedHPValue == -1f ? networkBehaviour.networkEntity.stat_health.NormalValue : normalizedHPValue;
        // Reading the renderer's block first keeps its other properties while only _SharkHP
        // changes.
        sharkRenderer.GetPropertyBlock(materialPropertyBlock);
        materialPropertyBlock.SetFloat("_SharkHP", hp);
        sharkRenderer.SetPropertyBlock(materialPropertyBlock);
    }

    private Vector3 GetRandomPointInVisionAroundTarget(Vector3 target, float minRadius, float maxRadius)
    {
        Vector3 point = Vector3.zero;
        // Draws up to 100 points around the target until one is in clear view of the shark and not
        // under terrain; after 100 tries, the last point is returned regardless.
        int loopLimit = 0;
        do
        {
            loopLimit++;
            point = Helper.GetRandomPointAroundOrigin(target, minRadius, maxRadius);
        } while (loopLimit < 100 && (!Helper.HasClearVision(transform.position, point, obstructionMask) || IsPointUnderneathTerrain(point)));
        return point;
    }

    private bool IsPointUnderneathTerrain(Vector3 point, float lenghtOffset = 3000f)
    {
        // Casts from 3000 units above the point down to it; any obstruction hit means something
        // lies over the point.
        Vector3 directionStart = point;
        directionStart.y += lenghtOffset;
        if (Physics.Linecast(directionStart, point, obstructionMask))
        {
            return true;
        }
        return false;
	} 
}
