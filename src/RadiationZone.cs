/*
 * A tick-damage area that also sets its radiation sound's "hazmat" parameter each frame. The value
 * is 1 when the local player in the area wears the suit and 0 otherwise.
 */
using UnityEngine;

public class RadiationZone : DamageArea_Tick
{
    [SerializeField] private FMODUnity.StudioEventEmitter emitter_radiation;

    protected override void Update()
    {
        base.Update();
        if (emitter_radiation != null)
        {
            var localPlayer = GetLocalPlayerInArea();
            emitter_radiation.SetParameter("hazmat", localPlayer == null || !localPlayer.HazmatSuit.Equipped ? 0f : 1f);
        }
    }
}
