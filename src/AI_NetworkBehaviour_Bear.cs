/*
 * Bears always return save data here, whatever their spawner link or health.
 */
using UnityEngine;
using SoundPair = Sound_DepthSelector.SoundPair;
using Steamworks;

public class AI_NetworkBehaviour_Bear : AI_NetworkBehaviour_Animal
{
	public override RGD_AI_NetworkBehaviour Create_SaveData()
	{
		return new RGD_AI_NetworkBehaviour(this);
	}
}
