/*
 * Start of the pipe chain, which re-traces itself each time its timer fires. The last surge list
 * is moved into previousSurgeLine, and a new surge is traced from whatever overlaps point a. Then
 * every connector that was reached last time but not this time is disconnected. Comparing against
 * the new list lets connectors that are still reached keep their state instead of being cleared.
 */
using System.Collections.Generic;
using UnityEngine;

//No buttons to connect, connects on colliding with right layermask (2nd time connects again)
public class Puzzle_Connector_Auto : Puzzle_Connector
{
    List<Puzzle_Connector> surgeLine = new List<Puzzle_Connector>();
    List<Puzzle_Connector> previousSurgeLine = new List<Puzzle_Connector>();

    [SerializeField] TimerEventer checkGizmoCollisionTimer;

    protected override void Awake()
    {
        base.Awake();
        checkGizmoCollisionTimer.OnTimerReached += StartSurge;
    }
    private void Update()
    {
        checkGizmoCollisionTimer.DoUpdate(Time.deltaTime);
    }
    public void StartSurge()
    {
        if (surgeLine != null && surgeLine.Count > 0)
        {
            foreach (Puzzle_Connector connector in surgeLine)
            {
                previousSurgeLine.Add(connector);
            }
            surgeLine.Clear();
        }

        // a is dereferenced here, before the null checks below.
        Puzzle_ConnectionPoint firstOverlappingPoint = a.GetOverlappingPoint();
        if (firstOverlappingPoint != null)
        {
            if (a != null) a.IsConnected = true;
            if (b != null) b.IsConnected = true;
            firstOverlappingPoint.connector.NewConnection(surgeLine, firstOverlappingPoint);
        }
        else //Dead End, only the start point stays connected
        {
            if (a != null)
                a.IsConnected = true;
            if (b != null)
                b.IsConnected = false;
        }

        // The start connector is always marked connected, even with nothing attached. Its
        // direction is not changed here.
        _isConnected = true;
        RefreshVisualState();

        foreach (var oldConnection in previousSurgeLine)
        {
            if (!surgeLine.Contains(oldConnection))
            {
                oldConnection.RemoteDisconnect();
            }
        }

        previousSurgeLine.Clear();
    }
}
