/*
 * Passes this object's collisions on to the throwable, ignoring them while its physics collider is
 * disabled.
 */
using UnityEngine;

public class ThrowableImpactCheck : MonoBehaviour
{
    [SerializeField] public Throwable throwable;

    int lastInstanceIDImpact = 0;
    private void OnCollisionEnter(Collision collision)
    {
        if (!throwable.throwablePhysicsCollider.enabled)
        {
            return;
        }

        throwable.OnThrowablePhysicsImpact(collision);
    }
}
