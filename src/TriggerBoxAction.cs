/*
 * A base for trigger relays. It checks a collider's layer against triggeredLayer and hands
 * matching colliders to the OnTriggerAction subscribers.
 */
using UnityEngine;

public class TriggerBoxAction : MonoBehaviour
{
    public System.Action<Collider> OnTriggerAction;

    public LayerMask triggeredLayer;
    
    protected void SendOnTriggerAction(Collider other)
    {
        OnTriggerAction?.Invoke(other);
    }

    protected bool IsCollisionOnCorrectLayer(Collider collision)
    {
        // Example: layer 5 gives mask bit 32, and the result is true only if that bit is set in
        // triggeredLayer.
        if((triggeredLayer & (1 << collision.gameObject.layer)) == (1 << collision.gameObject.layer))
            return true;
        
        return false;
    } 
}
