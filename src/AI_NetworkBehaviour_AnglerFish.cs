/*
 * Uses the shared animal network behaviour unchanged.
 */
using UnityEngine;
using SoundPair = Sound_DepthSelector.SoundPair;

public class AI_NetworkBehaviour_AnglerFish : AI_NetworkBehaviour_Animal
{
}
