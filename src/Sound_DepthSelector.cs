using System;
using UnityEngine;

/*
 * Picks a creature's sounds by depth. src/ names only its SoundPair type, in the
 * `using SoundPair = Sound_DepthSelector.SoundPair;` aliases of the AI_NetworkBehaviour_* files.
 */
public class Sound_DepthSelector : MonoBehaviour
{
	[Serializable]
	public class SoundPair
	{
	}
}
