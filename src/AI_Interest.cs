/*
 * Tracks which InterestPoints, on colliders tagged "Interest", are currently inside a trigger box.
 * It does this by listening to the enter and exit actions on the same object. GetValidInterest
 * returns the first unoccupied point in the order points entered, or null when every listed point
 * is occupied or none is listed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AI_Interest : MonoBehaviour
{
    public TriggerBoxEnterAction enterAction;
    public TriggerBoxExitAction exitAction;

    /// <summary>
    /// True while at least one point is inside the trigger.
    /// </summary>
    public bool HasInterest { get { return (InterestPoints.Count > 0); } }

    public List<InterestPoint> InterestPoints { get { return _interestPoints; } }

    private List<InterestPoint> _interestPoints = new List<InterestPoint>();

    private void OnValidate()
    {
        if (enterAction == null)
        {
            enterAction = GetComponent<TriggerBoxEnterAction>();
        }

        if(exitAction == null)
        {
            exitAction = GetComponent<TriggerBoxExitAction>();
        }
    }

    private void Start()
    {
        // Subscribing in Start requires both actions to be assigned or found by OnValidate.
        enterAction.OnTriggerAction += OnEnter;
        exitAction.OnTriggerAction += OnExit;
    }

    public InterestPoint GetValidInterest()
    {
        foreach (InterestPoint i in InterestPoints)
        {
            if (!i.Occupied())
            {
                return i;
            }
        }

        return null;
    }

    void OnEnter(Collider other)
    {
        if (other.transform.CompareTag("Interest"))
        {
            // The point is searched for on the collider's GameObject and its children.
            InterestPoint point = other.GetComponentInChildren<InterestPoint>();

            if (point != null)
            {
                // The duplicate check keeps each point listed once, even when several of its
                // colliders enter.
                if (!InterestPoints.Contains(point))
                {
                    InterestPoints.Add(point);
                }
            }
        }
    }

    void OnExit(Collider other)
    {
        if (other.transform.CompareTag("Interest"))
        {
            InterestPoint point = other.GetComponentInChildren<InterestPoint>();

            if (point != null)
            {
                // Only a listed point is removed; exits for unknown points are ignored.
                if(InterestPoints.Contains(point))
                {
                    InterestPoints.Remove(point);
                }
            }
        }
    }
}
