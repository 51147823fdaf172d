/*
 * On Awake, appends this object's IRaycastable components to the list of the assigned
 * RaycastInteractable.
 */
using UnityEngine;

public class RaycastInteractable_Extension : MonoBehaviour {
    [SerializeField]
    private RaycastInteractable raycastInteractable;

    private void Awake() {
        var raycastables = GetComponents<IRaycastable>();
        raycastInteractable.AddRaycastables(raycastables);
    }
}
