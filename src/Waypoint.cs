/*
 * A point in a chain of waypoints with previous and next links, plus an optional gateway link to a
 * waypoint in another set, identified by WayPointID. The gateway link can be made two-way, and a
 * gateway counts as valid only when its target carries the requested ID. Gizmos draw the links
 * while the object is selected.
 */
using UnityEngine;

public class Waypoint : MonoBehaviour
{
    public Waypoint previous;

    public Waypoint next;

    public Waypoint gateway;

    public WaypointHandler waypointHandler;

    public WayPointID waypointID;

    public void ConnectOtherWaypointAsGateway()
    {
        // Points the gateway back at this waypoint so the link works in both directions.
        if (gateway != null)
            gateway.gateway = this;
    }

    public bool IsValidGateway(WayPointID ID)
    {
        // A missing gateway, or one with a different ID, both return false.
        if (gateway != null && gateway.waypointID == ID)
            return true;

        return false;
    }

    public enum WayPointID
    {
        UNDEFINED,
        VARUNA_BOSS_INNER,
        VARUNA_BOSS_OUTER
    }

    public void OnDrawGizmosSelected()
    {
        // The cube is drawn in whatever gizmo colour is set when this method is called, before any
        // line colour here is applied.
        Gizmos.DrawCube(this.transform.position, new Vector3(0.5f, 0.5f, 0.5f));

        if (next != null)
        {
            Gizmos.color = Color.green;
            // Green marks the link to next, red the link to previous and magenta the gateway.
            Gizmos.DrawLine(this.transform.position, next.transform.position);
        }

        if (previous != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(this.transform.position, previous.transform.position);
        }

        if (gateway != null)
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawLine(this.transform.position, gateway.transform.position);
        }
    }
}
