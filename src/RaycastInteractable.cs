/*
 * Collects the IRaycastable components that handle ray interaction for an object. The list fills
 * lazily from the object's own components on the first read, and other components can append more
 * without duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaycastInteractable : MonoBehaviour {
    public List<IRaycastable> RaycastableObjects {
        get {
            if (!initialized) {
                InitRaycastables();
            }
            return raycastableObjects;
        }
        private set => raycastableObjects = value;
    }

    private List<IRaycastable> raycastableObjects = new List<IRaycastable>();
    private bool initialized = false;

    public void InitRaycastables() {
        if (initialized) {
            return;
        }

        // This is set before gathering, so later calls, including the property getter, skip
        // collecting again.
        initialized = true;
        var raycastables = GetComponents<IRaycastable>();
        AddRaycastables(raycastables);
    }

    public void AddRaycastables(IRaycastable[] newRaycastables) {
        // This can run before InitRaycastables because it does not set initialized; the later
        // initialisation still appends the object's own components.
        raycastableObjects.AddRangeUniqueOnly(newRaycastables);
    }
}
