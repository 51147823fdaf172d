/*
 * End point of a pipe connector. It looks for another point overlapping its gizmo box on the
 * connection layer and shows a leak when its own side is open but the partner point on the same
 * connector is connected. Puzzle_Connector.Awake fills in connector, and the connector logic
 * writes IsConnected before calling RefreshVisualState.
 */
using System.Collections.Generic;
using UnityEngine;

public class Puzzle_ConnectionPoint : MonoBehaviour
{
    bool _isConnected;

    [HideInInspector] public Puzzle_Connector connector;

    [SerializeField] private GizmoBox gizmoBox;

    [SerializeField] private ParticleSystem ps_leaking;

    [SerializeField] private LayerMask connectionLayer;

    [SerializeField] StudioEventEmitterSustain emitter_waterLeak;

    public bool IsConnected { get { return _isConnected; } set { _isConnected = value; } }

    public void OnValidate()
    {
        if (gizmoBox == null)
            gizmoBox = GetComponent<GizmoBox>();
    }

    public Puzzle_ConnectionPoint GetOverlappingPoint()
    {
        // The query includes trigger colliders and can return this point itself, which is skipped
        // below.
        List<Puzzle_ConnectionPoint> overlaps = gizmoBox.GetOverlaps<Puzzle_ConnectionPoint>((int)connectionLayer, QueryTriggerInteraction.Collide);

        if (overlaps != null && overlaps.Count > 0)
        {
            foreach (Puzzle_ConnectionPoint puzzlePoint in overlaps)
            {
                if (puzzlePoint != this)
                    return puzzlePoint;
            }
        }
        return null;
    } // Looks for overlapping connectionpoints, returns the first one that isn't this point
    public void RefreshVisualState()
    {
        if (ps_leaking == null)
            return;


        bool shouldPlay = false;

        Puzzle_ConnectionPoint mePoint = this;
        // The partner is the other end of the same connector. connector is dereferenced before any
        // null check, so it has to be set by then.
        Puzzle_ConnectionPoint otherPoint = (mePoint == connector.a) ? connector.b : connector.a;

        // Show overflow(VFX) for point when adjacent point is connected and this is disconnected 
        if (mePoint != null && otherPoint != null && !mePoint.IsConnected && otherPoint.IsConnected)
        {
            shouldPlay = true;
        }

        if (shouldPlay)
        {
            ps_leaking.Play();
        }
        else
        {
            ps_leaking.Stop();
        }

        if (emitter_waterLeak != null && emitter_waterLeak.eventEmitter != null)
        {
            // The leak sound follows the same rule as the particles: it plays only when this point
            // is open and the partner is connected.
            if (IsConnected || otherPoint == null || !otherPoint.IsConnected)
                emitter_waterLeak.Stop();
            else
                emitter_waterLeak.PlaySafe();
        }
    }
}
