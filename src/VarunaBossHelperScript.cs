/*
 * Holds per-floor data for a boss area: a waypoint handler and a list of quest-event pillars for
 * each of three floors.
 */
using System.Collections.Generic;
using UnityEngine;

public class VarunaBossHelperScript : MonoBehaviour
{
	public WaypointHandler waypointHandlerFloorOne;

	public WaypointHandler waypointHandlerFloorTwo;

	public WaypointHandler waypointHandlerFloorThree;

	public List<QuestEventBase> floorOnePillars = new List<QuestEventBase>();

	public List<QuestEventBase> floorTwoPillars = new List<QuestEventBase>();

	public List<QuestEventBase> floorThreePillars = new List<QuestEventBase>();
}
