/*
 * Adds particle and sound effects to the animal state machine. Awake subscribes to the animator's
 * animation events so that a LandJump event plays landing particles and an attached sound. Damage
 * from any source other than a player plays hit particles even when the rat is dead, while base
 * damage handling runs only outside the dead and decay states.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using FMODUnity;


public class AI_StateMachine_Rat : AI_StateMachine_Animal
{
	public ParticleSystem landJumpParticles;
	public ParticleSystem takeDamageParticles;

    #region Serialized Fields
    [SerializeField]
    [EventRef]
    private string eventRef_landJump;
    #endregion

    public override void Awake()
    {
        base.Awake();
        animController.OnAnimationEvent += OnAnimationEvent;
    }

    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
	{
		if(damageType != EntityType.Player)
		{
			takeDamageParticles.Play();
		}

		if (currentState != deadState && currentState != decayState)
		{
			base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
		}
	}

	private void OnAnimationEvent(string animationEventName)
    {
        if(animationEventName == "LandJump")
        {
            landJumpParticles.Play();
            RuntimeManager.PlayOneShotAttachedSafe(eventRef_landJump, gameObject);
		}
	}
}
