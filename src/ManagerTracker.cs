/*
 * Adds each UpdateTracker delta to a running total and fires OnTrackerTrigger once the total
 * reaches trackerTriggerRate; the base trigger resets progress to zero, so any overshoot is lost.
 */
using UnityEngine;

public class ManagerTracker<T>
{
    public float trackerTriggerRate, currentTrackerProgress;

    public ManagerTracker(float updateRate)
    {
        trackerTriggerRate = updateRate;
    }

    public void UpdateTracker(float deltaTime)
    {
        currentTrackerProgress += deltaTime;
        if (currentTrackerProgress >= trackerTriggerRate)
        {
            OnTrackerTrigger();
        }
    }

    protected virtual void OnTrackerTrigger()
    {
        currentTrackerProgress = 0;
    }
}
