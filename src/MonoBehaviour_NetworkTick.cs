using System;
using UnityEngine;
using Steamworks;

public class MonoBehaviour_NetworkTick : MonoBehaviour_Network
{
    [Range(0, 50)]
    public int   ticksPerSecond = 10;        // How many ticks per second should run at most
    private float tickTimer;            // Keeps track of the elapsed time

    public virtual void UpdateNetworkTick()
    {
        if (ticksPerSecond <= 0)
            return;

        if (IsDirty)
            return;

        tickTimer += Time.deltaTime;
        if (tickTimer >= 1f / ticksPerSecond)
        {
            tickTimer -= 1f / ticksPerSecond;
            Tick();
        }
    }

    public virtual void Tick()
    {
        // Set this behaviour as dirty every tick to ensure it's always synced at key times
        SetDirty();
    }
}
