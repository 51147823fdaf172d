/*
 * Drives the water puzzle each frame. The start connector's object is active only while the pump
 * has power or the bypass flag is set. The flow sound follows whether the end connector is
 * connected. On the host, the tank counter rises by fillAmoount each time the fill timer fires
 * while both conditions hold.
 */
using UnityEngine;

public class WaterChallenge : MonoBehaviour
{
    [SerializeField] WaterpumpChallenge pump;
    [SerializeField] Puzzle_Connector_Auto startConnection;
    [SerializeField] Puzzle_Connector endConnection;

    [SerializeField] FillCounter waterTankFill; // Blue Water Tank
    [SerializeField] TimerEventer fillTimer; // Blue Water Tank
    [SerializeField] float fillAmoount; // Blue Water Tank

    [SerializeField] FMODUnity.StudioEventEmitter emitter_waterFlow;

    [SerializeField] private bool byPassPump;


    private void Update()
    {
        bool pumpActive = pump.Active || byPassPump;

        // Deactivating the start connector's object also stops its Update, so no new surges are
        // traced while the pump is off.
        startConnection.gameObject.SetActiveSafe(pumpActive);

        if (endConnection.IsConnected)
        {
            emitter_waterFlow.PlaySafe();
        }
        else
        {
            emitter_waterFlow.StopSafe();
        }

        //Fill Water Counter (Blue Room Key)
        if (Raft_Network.IsHost)
        {
            if (pumpActive && endConnection.IsConnected)
            {
                if (fillTimer.DoUpdate(Time.deltaTime))
                {
                    waterTankFill.IncrementNetworked(fillAmoount);
                }
            }
        }
    }
}
