/*
 * Mama bear travel state. On entry the host points the base MoveToPoint at the lure once the
 * lure-placed quest is finished, and at the cave otherwise, and picks the matching state to enter
 * on arrival.
 */
using UnityEngine;

public class AI_State_MoveToPoint_MamaBear : AI_State_MoveToPoint
{
	[SerializeField]
	private AI_State reachCaveState;
	[SerializeField]
	private AI_State reachLureState;
	private AI_StateMachine_MamaBear stateMachine_MamaBear;

	protected override void Start()
	{
		base.Start();
		stateMachine_MamaBear = stateMachine as AI_StateMachine_MamaBear;
	}

	public override void EnterState()
	{
		base.EnterState();
		if (Raft_Network.IsHost)
		{
			// Fills the cached machine here if Start has not set it yet.
			if (stateMachine_MamaBear == null)
			{
				stateMachine_MamaBear = stateMachine as AI_StateMachine_MamaBear;
			}

			if (QuestProgressTracker.HasFinishedQuest(QuestType.MamaBearLurePlaced))
			{
				reachPointState = reachLureState;
				targetPoint = stateMachine_MamaBear.lureTransform.position;
			}
			else
			{
				reachPointState = reachCaveState;
				targetPoint = stateMachine_MamaBear.caveTransform.position;
			}
		}
	}
}
