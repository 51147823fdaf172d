/*
 * Points to a RaycastInteractable set in the inspector or at runtime; subclasses can override the
 * property to return another target or null.
 */
using UnityEngine;

public class RaycastInteractable_Redirect : MonoBehaviour {
    [SerializeField]
    protected RaycastInteractable raycastInteractable;

    public virtual RaycastInteractable RaycastInteractable => raycastInteractable;

    public void SetRaycastInteractableTarget(RaycastInteractable target) {
        raycastInteractable = target;
    }
}
