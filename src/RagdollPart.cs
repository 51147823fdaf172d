/*
 * Pairs one ragdoll bone's Rigidbody and Collider and switches them between animated and physical
 * modes for RagdollManager. Components missing from the fields are looked up on the same
 * GameObject, and FindComponents also falls back to a child collider. AddChildCollider instead
 * creates a child with a small BoxCollider and makes it the part's collider.
 */
using UnityEngine;

public class RagdollPart : MonoBehaviour
{
    public Rigidbody body;

    public Collider collider;

    public bool IsValid
    {
        get { return body != null && collider != null; }
    }

    public void FindComponents()
    {
        if (body == null) body = GetComponent<Rigidbody>();
        if (collider == null) collider = GetComponent<Collider>();
        // GetComponentInChildren also checks this object, so the fallback in effect adds only the
        // children.
        if (collider == null) collider = GetComponentInChildren<Collider>();
    }

    public void AddChildCollider()
    {
        GameObject go = new GameObject(transform.name + "_Ragdoll");
        go.transform.SetParent(transform);
        // The new child is moved to the first sibling position under this part.
        go.transform.SetAsFirstSibling();
        go.transform.localPosition = Vector3.zero;
        go.transform.localEulerAngles = Vector3.zero;
        var boxCollider = go.AddComponent<BoxCollider>();
        // A quarter-unit cube in the child's local space, centred on the parent's origin with no
        // rotation.
        boxCollider.size = Vector3.one / 4;
        collider = boxCollider;
    }
    private void OnEnable()
    {
        if (body == null) body = GetComponent<Rigidbody>();
        if (collider == null) collider = GetComponent<Collider>();
    }

    public void SetRagdollState(bool state)
    {
        // Ragdolled means a dynamic body with its collider on. Otherwise the body is kinematic
        // with its collider off.
        if (body != null)
        {
            body.isKinematic = !state;
        }
        if (collider != null)
        {
            collider.enabled = state;
        }
    }

    public void SetGravity(bool state)
    {
        if (body != null)
        {
            body.velocity = Vector3.zero;
        }
    }

}
