/*
 * The hand-held treasure detector. While its use button is held it reveals every buried, unrevealed
 * treasure within its range of the player's feet; the reveal goes through the host (TreasurePoint_Reveal),
 * after which the shovel can find and dig the treasure.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasureDetector : UsableTool
{
	[SerializeField]
	private float detectRange = 5f;

	private TreasurePointManager treasurePointManager;

	protected override void Start()
	{
		base.Start();
		treasurePointManager = ComponentManager<TreasurePointManager>.Value;
	}

	protected override bool Update()
	{
		if (!base.Update() || !MyInput.GetButton("LMB"))
		{
			return false;
		}
		List<TreasurePoint> treasurePoints = treasurePointManager.GetTreasurePointsInAreaTo(playerNetwork.FeetPosition, detectRange, false, true);
		foreach (TreasurePoint treasurePoint in treasurePoints)
		{
			if (!treasurePoint.isRevealedViaDetector)
			{
				treasurePoint.SendNetworkReveal();
			}
		}
		return true;
	}
}
