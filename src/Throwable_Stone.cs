/*
 * A stone projectile: only the thrower's own client applies damage to a hit entity, and on a hit
 * the stone spawns a break effect and destroys itself.
 */
using UnityEngine;

public class Throwable_Stone : Throwable_Object
{
    [SerializeField] float damage;
    [SerializeField] ParticleSystem particlesBreak;

    protected override void OnCollisionEvent(Collision collision, Network_Entity entity)
    {
        base.OnCollisionEvent(collision, entity);
        // Other players' copies skip damage, so each hit is sent from one client only.
        if (!throwableComponent.playerNetwork.IsLocalPlayer)
        {
            return;
        }

        if (entity != null)
        {
            // Uses the first contact's point and normal.
            ComponentManager<Network_Host>.Value.DamageEntity(entity, collision.transform, damage, collision.contacts[0].point, collision.contacts[0].normal, EntityType.Player);
        }
    }
    public override void HandleCollision(Vector3 collisionPosition, Vector3 normal, ParentType parentType, Network_Entity entity)
    {
        base.HandleCollision(collisionPosition, normal, parentType, entity);

        // The effect is parented according to parentType and removed after 10 seconds; the stone
        // itself is destroyed at once.
        var instance = Instantiate(particlesBreak, collisionPosition, Quaternion.LookRotation(normal));
        Helper.SetParentFromParentType(instance.transform, parentType);

        Destroy(instance.gameObject, 10f);
        Destroy(gameObject);
    }
}
