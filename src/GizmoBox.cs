/*
 * Describes a box by a local size, draws it as a magenta wire cube when selected in the editor,
 * and asks physics for the colliders inside it. The box sits at Center and turns and scales with
 * the transform; subclasses can move Center.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GizmoBox : MonoBehaviour
{
    public Vector3 size = Vector3.one;
    public virtual Vector3 Center => transform.position;

    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(Vector3.zero, size);
    }

    public bool IsColliding(bool includeInactiveObjects, LayerMask mask, float extentsMultiplier, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.Ignore)
    {
        IEnumerable<Collider> _overlaps = GetOverlaps(includeInactiveObjects, mask, extentsMultiplier, queryTriggerInteraction);
        return _overlaps != null && _overlaps.Count() > 0;
    }

    public IEnumerable<Collider> GetOverlaps(bool includeInactiveObjects, LayerMask mask, float extentsMultiplier, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.Ignore)
    {
        // Half extents come from size and world scale: size (2,2,2) at scale 0.5 gives 0.5 on each
        // axis, before extentsMultiplier is applied.
        Vector3 _extents = Vector3.Scale(size, transform.lossyScale) * .5f;
        Collider[] _results = Physics.OverlapBox(Center, _extents * extentsMultiplier, transform.rotation, mask, queryTriggerInteraction);

        // When inactive objects are allowed, the raw physics array is returned without filtering.
        if (includeInactiveObjects)
            return _results;

        List<Collider> _resultsList = _results.ToList();
        for (int i = 0; i < _resultsList.Count; i++)
        {
            Collider _collider = _resultsList[i];
            // Drops disabled colliders and those whose own GameObject is switched off; the i--
            // stops the next entry from being skipped after RemoveAt.
            if (_collider.enabled == false || _collider.gameObject.activeSelf == false)
            {
                _resultsList.RemoveAt(i);
                i--;
            }
        }

        return _resultsList;
    }

    /// <summary>
    /// Unlike the other overload, this uses the box at its exact size, defaults to every layer with
    /// -1, and keeps only colliders whose own GameObject has a T component.
    /// </summary>
    public List<T> GetOverlaps<T>(int layerMask = -1, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.Ignore)
    {
        Vector3 _extents = Vector3.Scale(size, transform.lossyScale) * .5f;
        Collider[] _results = Physics.OverlapBox(Center, _extents, transform.rotation, layerMask, queryTriggerInteraction);
        List<T> _genericComponents = new List<T>();

        for (int i = 0; i < _results.Length; i++)
        {
            Collider _collider = _results[i];
            if (_collider == null)
                continue;

            T _component = _collider.GetComponent<T>();
            if (_component != null)
                _genericComponents.Add(_component);
        }
        return _genericComponents;
    }
}
