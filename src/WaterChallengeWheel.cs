/*
 * Plays the flow sound each frame while point a of the onward connector is marked connected, and
 * stops it otherwise.
 */
using FMODUnity;
using UnityEngine;

public class WaterChallengeWheel : MonoBehaviour
{
    [SerializeField] private Puzzle_Connector onwardsConnection;
    [SerializeField] StudioEventEmitter emitter_waterFlow;

    private void Update()
    {
        if (onwardsConnection.a.IsConnected)
        {
            emitter_waterFlow.PlaySafe();
        }
        else
        {
            emitter_waterFlow.StopSafe();
        }
    }
}
