/*
 * A Block subtype that holds a reinforce sound reference and passes placement completion straight
 * to the base Block.
 */
using UnityEngine;

public class FoundationArmor : Block
{
    [SerializeField]
    [FMODUnity.EventRef]
    private string eventRef_reinforce;

    public override void OnFinishedPlacement()
    {
        base.OnFinishedPlacement();
    }
}
