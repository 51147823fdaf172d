/*
 * On the host, completes the boss-started quest on entry, then backs the boss straight away from
 * its facing for reverseTime seconds before switching to nextState.
 */
using UnityEngine;

public class AI_State_VarunaBoss_Intro : AI_State
{
	[SerializeField]
	private float reverseSpeed = 1f;

	[SerializeField]
	private float reverseTime = 1f;

	[SerializeField]
	private AI_State nextState;
	private float reverseTimer;

	public override void EnterState()
	{
		base.EnterState();

		if (Raft_Network.IsHost)
		{
			reverseTimer = 0f;
			QuestProgressTracker.FinishQuestRPC(QuestType.Varuna_Boss_Started);
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();

		if (Raft_Network.IsHost)
        {
			if (reverseTimer < reverseTime)
            {
				reverseTimer += Time.deltaTime;
				// The transform is moved directly, not through the movement component. Example:
				// speed 1 for 1 second backs the boss about 1 unit.
				stateMachine.transform.position += -stateMachine.transform.forward * Time.deltaTime * reverseSpeed;
			}
            else
            {
				stateMachine.ChangeState(nextState);
			}
		}
	}
}
