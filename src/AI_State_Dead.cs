/*
 * Handles an entity's death state. On the host it schedules body removal after removeBodyTime
 * seconds, either despawning the networked AI or moving on to a decay state.
 */
using UnityEngine;
public class AI_State_Dead : AI_State
{
	[SerializeField] protected bool removeBody = true;
	[SerializeField] protected float removeBodyTime = 60f;
	[SerializeField] protected AI_State decayState;

	public override void EnterState()
	{
		base.EnterState();
		if (removeBody && Raft_Network.IsHost)
		{
			// Cancelling first means that re-entering the state restarts the timer instead of
			// queuing a second removal.
			CancelInvoke("RemoveBody");
			Invoke("RemoveBody", removeBodyTime);
		}
	}

	protected virtual void RemoveBody()
	{
		// With no decay state, the body is despawned by reporting its network behaviour as dead.
		// If no such behaviour is found, nothing happens.
		if (decayState == null)
		{
			AI_NetworkBehaviour componentInChildren = stateMachine.GetComponentInChildren<AI_NetworkBehaviour>();
			if (componentInChildren != null)
			{
				NetworkIDManager.SendIDBehaviourDead(componentInChildren.ObjectIndex, typeof(AI_NetworkBehaviour), false);
				return;
			}
		}
		else
		{
			stateMachine.ChangeState(decayState);
		}
	}
}
