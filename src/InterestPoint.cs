/*
 * Marks a spot NPCs can visit, giving its approach position and an occupied flag that resets
 * whenever the component is enabled.
 */
using UnityEngine;

public class InterestPoint : MonoBehaviour, IInterestPoint
{
    public SO_NPC_InterestData interestPointData;
    public Transform entryPoint;
    public Transform interactPoint;

    private bool occupied;

    void OnEnable()
    {
        occupied = false;
    }

    public Vector3 GetPoint()
    {
        if (entryPoint != null)
        {
            return entryPoint.position;
        }
        return transform.position;
    }

    public bool IsReachable()
    {
        return true;
    }

    public bool Occupied()
    {
        return occupied;
    }

    /// <summary>
    /// Returns true only when the flag actually changes, so occupying an already occupied point
    /// returns false.
    /// </summary>
    public bool Occupy(bool value)
    {
        if (occupied != value)
        {
            occupied = value;
            return true;
        }
        else
        {
            return false;
        }
    }
}
