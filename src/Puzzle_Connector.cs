/*
 * A pipe segment between points a and b. NewConnection adds it to the shared surge list and sets
 * the flow direction from the entry point. It then follows any point overlapping the far end into
 * the next connector recursively, so one call walks the whole chain. RemoteDisconnect clears the
 * state. RefreshVisualState pushes the state to both points and to the pipe shader through a
 * property block.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class Puzzle_Connector : MonoBehaviour
{
    public enum Direction { NONE, ATOB, BTOA}

    Direction _direction;

    [SerializeField] private float vertexOffsetMultiplier;

    [FormerlySerializedAs("from")]
    public Puzzle_ConnectionPoint a;
    [FormerlySerializedAs("to")]
    public Puzzle_ConnectionPoint b;

    public Direction _Direction { get { return _direction; } }

    protected bool _isConnected;
    public bool IsConnected { get { return _isConnected; } }

    [SerializeField] Renderer renderer;
    [SerializeField] bool reverse;

    MaterialPropertyBlock mpb;

    //-------------------------------------------------------------------------------------------------

    protected virtual void Awake()
    {
        // Registers this connector on both points so that each point can find its partner through
        // connector.
        if (a != null)
        {
            a.connector = this;
        }
        if (b != null)
        {
            b.connector = this;
        }
        if (renderer != null)
        {
            if(mpb == null) mpb = new MaterialPropertyBlock();
            renderer.GetPropertyBlock(mpb);
            // The shader starts with no vertex offset until a connection triggers a refresh.
            mpb.SetFloat("_VertexOffsetMultiplier", 0);
            renderer.SetPropertyBlock(mpb);
        }
    }
    public void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Picks the first direct child that has a Renderer. Grandchildren are not searched.
    /// </summary>
    private void Button_FindFeedbackRenderer()
    {
        foreach (Transform child in transform)
        {
            Renderer childRend = child.GetComponent<Renderer>();
            if (childRend != null)
            {
                renderer = childRend;
                return;
            }
        }
    }

    public virtual void NewConnection(List<Puzzle_Connector> surgeLine, Puzzle_ConnectionPoint connectedPoint)
    {
        _isConnected = true;
        surgeLine.Add(this);

        // Direction is ATOB when the surge enters through a. Any other entry point, including one
        // that is neither a nor b, gives BTOA.
        if (connectedPoint == a)
        {
            _direction = Direction.ATOB;
        }
        else
        {
            _direction = Direction.BTOA;
        }

        if (a != null && b != null)
        {
            Puzzle_ConnectionPoint from = connectedPoint;
            Puzzle_ConnectionPoint to = (connectedPoint == a) ? b : a;

            Puzzle_ConnectionPoint overlapTransferPipe = to.GetOverlappingPoint();


            from.IsConnected = true;

            if (overlapTransferPipe != null)
            {
                // Checking the surge list stops the recursion when the chain loops back to a
                // connector already reached in this surge.
                if (!surgeLine.Contains(overlapTransferPipe.connector))
                    overlapTransferPipe.connector.NewConnection(surgeLine, overlapTransferPipe);
                // The far end counts as connected whenever something overlaps it, even if that
                // connector was already in the list.
                to.IsConnected = true;
            }
            else
            {
                to.IsConnected = false;
            }

            RefreshVisualState();
        }
        
    }
    public virtual void RemoteDisconnect()
    {
        _direction = Direction.NONE;
        _isConnected = false;
        if (a != null)
            a.IsConnected = false;
        if (b != null)
            b.IsConnected = false;

        RefreshVisualState();
    }
    protected void RefreshVisualState()
    {
        if (a != null) a.RefreshVisualState();
        if (b != null) b.RefreshVisualState();

        if (renderer != null)
        {
            if (mpb == null) mpb = new MaterialPropertyBlock();

            renderer.GetPropertyBlock(mpb);

            // ATOB maps to 1, while BTOA and NONE both map to 0. reverse swaps 0 and 1.
            float waveDirState = (_direction == Direction.ATOB) ? 1 : 0;
            if (reverse)
                waveDirState = (waveDirState == 0) ? 1 : 0;

            mpb.SetFloat("_WaveDirection", waveDirState);
            // The vertex offset applies only while connected, so disconnected pipes stay still.
            mpb.SetFloat("_VertexOffsetMultiplier", (IsConnected) ? vertexOffsetMultiplier : 0);
            renderer.SetPropertyBlock(mpb);
        }
    }
}
