/*
 * When the swarm dies, its particles are detached from the body, played, and destroyed two seconds
 * later.
 */
using UnityEngine;
public class AI_StateMachine_BugSwarm : AI_StateMachine_Animal
{
    public ParticleController particleController;
    protected override void OnDeath(EntityType damageType)
    {
        base.OnDeath(damageType);
        particleController.particleParent.transform.SetParentSafe(null);
        particleController.PlayParticles();
        Destroy(particleController.particleParent.gameObject, 2);
    }
}
