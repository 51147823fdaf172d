/*
 * A pass-through state that immediately forwards to one of several next states. On the host it
 * starts from a random entry or the last one, then cycles through the list on each later entry.
 */
using UnityEngine;
public class AI_State_Indexer : AI_State
{
	[SerializeField] private bool randomizeFirstIndex = true;
	[SerializeField] private AI_State[] nextStates;

	private int currentIndex = -1;

	protected override void Start()
	{
		base.Start();
		if (randomizeFirstIndex)
		{
			// An index of -1 makes the first EnterState pick a random entry rather than stepping.
			currentIndex = -1;
		}
		else
		{
			// Starting at the last slot means the first step moves on from there. With three
			// states the index starts at 2.
			currentIndex = nextStates.Length - 1;
		}
	}

	public override void EnterState()
	{
		base.EnterState();
		// Only the host chooses a next state, so clients stay in this state here.
		if (!Raft_Network.IsHost)
		{
			return;
		}
		if (currentIndex < 0)
		{
			currentIndex = Random.Range(0, nextStates.Length);
		}
		else
		{
			ExtensionMethods.IncrementCycle(ref currentIndex, 1, 0, nextStates.Length - 1);
		}
		AI_State ai_State = nextStates[currentIndex];
		if (ai_State != null)
		{
			stateMachine.ChangeState(ai_State);
			return;
		}
		// A null slot only logs, and the machine stays in this state.
		Debug.Log("Next state was null " + stateMachine.name, base.gameObject);
	}
}
