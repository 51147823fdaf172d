/*
 * Bear animal that adds optional dust particle bursts to footsteps and to jump, leap and
 * heavy-attack animation events, each skipped when its particle system is unassigned.
 */
using UnityEngine;


public class AI_StateMachine_Bear : AI_StateMachine_Animal
{
    public Network_Player closestTargetPlayer;

    public ParticleSystem dustJumpLand;
    public ParticleSystem dustFoot;
    public ParticleSystem dustJumpLeap;
    public ParticleSystem dustHeavyAttack;

    protected override void Animation_Footstep()
    {
        base.Animation_Footstep();
        if (dustFoot != null)
            dustFoot.Play();
    }

    public void Animation_JumpLand()
    {
        if (dustJumpLand != null)
            dustJumpLand.Play();
    }

    public void Animation_Leap()
    {
        if (dustJumpLeap != null)
            dustJumpLeap.Play();
    }


    public void Animation_HeavyAttack()
    {
        if (dustHeavyAttack != null)
            dustHeavyAttack.Play();
    }

    protected override void OnDamageTaken(float damage, Vector3 hitPoint, Vector3 hitNormal, EntityType damageType)
    {
        // Hits during the dead or decay state are ignored entirely, so no particles, sounds or
        // state changes follow.
        if (currentState != deadState && currentState != decayState)
            base.OnDamageTaken(damage, hitPoint, hitNormal, damageType);
    }
}
