/*
 * Defines the shared base for networked animal AI and the two messages it uses. The state machine
 * reacts to damage events from the network entity by spawning hit or deflect particles, playing
 * sounds and triggering the damage animation. It also moves to the dead or damage-taken state, and
 * the host alone changes state or sets the trigger. Message_Animal_Update packs position,
 * rotation, state index and animation speed into small fields, and OnDeserialize applies them on
 * the receiving side. Start and OnDestroy pair up the damage event and pickup network ID
 * subscriptions.
 */
using UnityEngine;
using FMODUnity;


[System.Serializable]
public class Message_Animal_AnimTriggers : Message_NetworkBehaviour_ID
{
    public string[] anim_triggers;


    public Message_Animal_AnimTriggers(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, string[] p_anim_triggers) : base(type, behaviour, networkID_ObjectIndex)
    {
        anim_triggers = p_anim_triggers;
    }
}
[System.Serializable]
public class Message_Animal_Update : Message_NetworkBehaviour_ID
{
    /// <summary>
    /// Position and rotation are stored in hundredths of a unit or degree and truncated by the int
    /// cast: a position x of 12.345 becomes 1234 and reads back as 12.34, and -1.237 becomes -123.
    /// </summary>
    public int x;      // 4 bytes
    public int y;      // 4 bytes
    public int z;      // 4 bytes
    public int q;
    public int w;
    public int v;
    /// <summary>
    /// State index squeezed into an sbyte, so it holds -128 to 127; -1 means the animal had no
    /// current state.
    /// </summary>
    public sbyte s;
    /// <summary>
    /// Animator Speed value, or -1 when the animal has no Speed parameter, which OnDeserialize
    /// treats as nothing to apply.
    /// </summary>
    public float _s;
    public Vector3 Position { get { return new Vector3(x / 100f, y / 100f, z / 100f); } set { x = (int)(value.x * 100f); y = (int)(value.y * 100f); z = (int)(value.z * 100f); } }
    public Vector3 Euler { get { return new Vector3(q / 100f, w / 100f, v / 100f); } set { q = (int)(value.x * 100f); w = (int)(value.y * 100f); v = (int)(value.z * 100f); } }
    public int StateMachineStateIndex { get { return s; } set { s = (sbyte)value; } }

    public float Anim_Speed { get { return _s; } set { _s = value; } }

    public Message_Animal_Update(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, AI_StateMachine_Animal stateMachineAnimal) : base(type, behaviour, networkID_ObjectIndex)
    {
        // A dead animal or one without a movement model reports its root rotation; otherwise the
        // movement model's rotation is sent instead of the root's.
        if (stateMachineAnimal.networkBehaviour.networkEntity.IsDead || stateMachineAnimal.movement.model == null)
            Euler = stateMachineAnimal.transform.eulerAngles;
        else
            Euler = stateMachineAnimal.movement.model.eulerAngles;

        Position = stateMachineAnimal.transform.position;
        StateMachineStateIndex = (stateMachineAnimal.currentState != null) ? (int)stateMachineAnimal.currentState.stateIndex : -1;
        Anim_Speed = (stateMachineAnimal.animController != null && stateMachineAnimal.animController.hasSpeedParameter) ? stateMachineAnimal.animController.GetFloat("Speed") : -1;
    }

    public virtual void OnDeserialize(AI_StateMachine_Animal stateMachineAnimal)
    {
        if (stateMachineAnimal == null)
            return;

        // ChangeState is called only when the received index differs from the current state's, so
        // repeated updates for the same state do not call it again.
        if (StateMachineStateIndex != -1)
        {
            if (stateMachineAnimal.currentState == null || stateMachineAnimal.currentState.stateIndex != (uint)StateMachineStateIndex)
            {
                stateMachineAnimal.ChangeState((uint)StateMachineStateIndex);
            }
        }
        // Negative speed is the sender's marker for no Speed parameter, so the animator is left
        // untouched.
        if (Anim_Speed >= 0)
            stateMachineAnimal.animController.SetFloat("Speed", Anim_Speed);
    }
}



public class AI_StateMachine_Animal : AI_StateMachine
{
    public AI_NetworkBehaviour_Animal networkBehaviour;
    public AnimatorController animController;

    public AI_State deadState;
    public AI_State decayState;
    public AI_State damageTakenState;

    public PickupItem pickupItem;

    [SerializeField]
    private string takeDamageParticleName = "Blood_Spear";
    [SerializeField]
    private string deflectDamageParticleName = "Particle_DamageDeflect";

    [SerializeField]
    private Transform takeDamageParticleParent;

    [SerializeField, FMODUnity.EventRef]
    protected string eventRef_idle = string.Empty;
    [SerializeField, FMODUnity.EventRef]
    protected string eventRef_die = string.Empty;
    [SerializeField, FMODUnity.EventRef]
    protected string eventRef_takeDamage = string.Empty;
    [SerializeField, FMODUnity.EventRef]
    protected string eventRef_deflectDamage = string.Empty;
    [SerializeField]
    public FMODUnity.StudioEventEmitter eventRef_footStep;

    [Tooltip("Will animation be played from animation event or just immedietly when taking damage"), SerializeField]
    protected bool playDamageFromAnimation = false;

    /// <summary>
    /// Holds animator parameters between OnDisable and the next OnEnable, so a disabled and
    /// re-enabled animal resumes with the same values.
    /// </summary>
    AnimatorStorage animatorStorage;

    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        // The pickup takes the animal's object index before being registered, and only the host
        // listens for pick-ups, since OnPickedUp sends the death message.
        if (pickupItem != null && pickupItem.networkID != null)
        {
            pickupItem.networkID.ObjectIndex = networkBehaviour.ObjectIndex;
            NetworkIDManager.AddNetworkID(pickupItem.networkID, typeof(PickupItem_Networked));
            if (Raft_Network.IsHost)
                pickupItem.networkID.OnPickedUp += OnPickedUp;
        }

        networkBehaviour.networkEntity.OnDamageTakenEvent += OnDamageTaken;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (pickupItem != null && pickupItem.networkID != null)
        {
            NetworkIDManager.RemoveNetworkID(pickupItem.networkID);
            if (Raft_Network.IsHost)
                pickupItem.networkID.OnPickedUp -= OnPickedUp;
        }

        networkBehaviour.networkEntity.OnDamageTakenEvent -= OnDamageTaken;
    }
    void OnEnable()
    {
        if (animController != null && animController.animator != null)
            animController.animator.LoadAnimatorParameters(animatorStorage);
    }
    void OnDisable()
    {
        if (animController != null && animController.animator != null)
            animController.animator.SaveAnimatorParameters(ref animatorStorage);
    }
    protected override void UpdateStateMachine()
    {
        base.UpdateStateMachine();

        if (eventRef_footStep != null)
        {
            float anim_speed = animController.GetFloat("Speed");

            // The footstep emitter gets half the animator speed, so a Speed of 4 sets its speed
            // parameter to 2.
            eventRef_footStep.SetParameter("speed", anim_speed / 2);
        }
    }
    protected virtual void OnPickedUp()
    {
        // Only the host announces the behaviour dead after its pickup item is taken.
        if (Raft_Network.IsHost)
        {
            NetworkIDManager.SendIDBehaviourDead(networkBehaviour.ObjectIndex, typeof(AI_NetworkBehaviour), false);
        }
    }
    protected virtual void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // Particles are skipped for EntityType.Other; positive damage spawns the hit effect facing
        // along the hit normal, while zero or negative damage on an invulnerable entity spawns the
        // deflect effect instead.
        if (damageType != EntityType.Other)
        {
            if(damage > 0 && !string.IsNullOrEmpty(takeDamageParticleName))
            {
                GameObject particle = ParticleManager.PlaySystem(takeDamageParticleName, hitPoint, Quaternion.LookRotation(hitNormal), true);
                if(takeDamageParticleParent != null)
                {
                    particle.transform.SetParentSafe(takeDamageParticleParent);
                }
            }
            else if(networkBehaviour.networkEntity != null && networkBehaviour.networkEntity.IsInvurnerable && !string.IsNullOrEmpty(deflectDamageParticleName))
            {
                ParticleManager.PlaySystem(deflectDamageParticleName, hitPoint, Quaternion.LookRotation(hitNormal), true);
            }
        }

        if (currentState != deadState)
        {
            // Only the host sets the TakeDamage trigger, and only for positive damage from a
            // source other than EntityType.Other.
            if (Raft_Network.IsHost && damageType != EntityType.Other && damage > 0 && animController != null)
            {
                animController.SetTrigger("TakeDamage");
            }
            // When playDamageFromAnimation is set, the damage sound is not played here and
            // Animation_Damage has to be called from elsewhere.
            if (!playDamageFromAnimation)
                Animation_Damage(damage);

            if (networkBehaviour.networkEntity.IsDead)
            {
                // Death handling and enabling the pickup run on every peer, but only the host
                // switches to deadState.
                OnDeath(damageType);
                EnablePickup();
                if (Raft_Network.IsHost)
                {
                    ChangeState(deadState);
                }
            }
            else if (Raft_Network.IsHost && currentState != null && !currentState.IsFearlessInState)
            {
                OnSwitchDamageTakenState();
            }
        }
    }

    /// <summary>
    /// Only deaths caused by EntityType.Player count toward kill achievements; subclasses can widen
    /// this.
    /// </summary>
    protected virtual bool ShouldAddAchievementProgressOnDeath(EntityType dmgDealerEntityType)
    {
        if (dmgDealerEntityType == EntityType.Player)
            return true;

        return false;
    }
    protected virtual void EnablePickup()
    {
        if (networkBehaviour.pickupItemChanneling != null)
        {
            networkBehaviour.pickupItemChanneling.SetPickupColliderState(true);
        }
    }
    protected virtual void Animation_Footstep()
    {
        eventRef_footStep.SetParameter("material", (float)movement.GroundMaterial);
        eventRef_footStep.Play();
    }
    protected virtual void Animation_Damage(float damage)
    {
        if (damage > 0)
        {
            RuntimeManager.PlayOneShotAttachedSafe(eventRef_takeDamage, base.gameObject);
        }
        else if(networkBehaviour.networkEntity != null && networkBehaviour.networkEntity.IsInvurnerable)
        {
            RuntimeManager.PlayOneShotAttachedSafe(eventRef_deflectDamage, base.gameObject);
        }
    }
    protected virtual void Animation_IdleSound(float chance)
    {
        // chance is a probability from 0 to 1: 0.25 plays the idle sound on about a quarter of
        // calls, and 0 never plays it.
        if (UnityEngine.Random.Range(0f, 1f) < chance)
        {
            RuntimeManager.PlayOneShotAttachedSafe(eventRef_idle, base.gameObject);
        }
    }
    protected virtual void OnDeath(EntityType damageType)
    {
        if (ShouldAddAchievementProgressOnDeath(damageType))
        {
            AchievementHandler.AddEntityKillByType(networkBehaviour.behaviourType);
        }

        // The death sound plays at the current position rather than attached to the body.
        RuntimeManager.PlayOneShotSafe(eventRef_die, base.transform.position);
    }
    protected virtual void OnSwitchDamageTakenState()
    {
        if (damageTakenState != null && currentState != damageTakenState && currentState != deadState)
        {
            ChangeState(damageTakenState);
        }
    }

    protected override void OnWorldShift(Vector3 shift)
    {
        base.OnWorldShift(shift);
        if (networkBehaviour != null)
        {
            // After a world shift the stored network position is reset to the shifted transform
            // position, so it matches the new coordinates.
            networkBehaviour.networkPosition = networkBehaviour.transform.position;
        }
    }
}
