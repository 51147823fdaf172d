/*
 * Runs the base dead-state entry, then sets the assigned light to the configured intensity and
 * range.
 */
using UnityEngine;

public class AI_State_AnglerFish_Dead : AI_State_Dead
{
    public Light light;
    public float deadLightRange = 1;
    public float deadLightIntensity = 2;

    public override void EnterState()
    {
        base.EnterState();

        light.intensity = deadLightIntensity;
        light.range = deadLightRange;
    }
}
