/*
 * Host-only pass-through state: on entry it draws a random state from the randomizer and switches
 * to it at once, returning to the previous state if the draw is null. On clients entry does
 * nothing beyond the base entry.
 */
using UnityEngine;

public class AI_State_StateRandomizer : AI_State
{
    [SerializeField] private Randomizer randomizer;
    [SerializeField] private bool allowSameRandomTwice = true;

    private AI_State lastRandomState = null;


    public override void EnterState()
    {
        base.EnterState();

        if (!Raft_Network.IsHost)
        {
            return;
        }

        int itemCount = randomizer.GetItemCount();
        if (itemCount <= 0)
        {
            Debug.LogError("randomizer does not have states", this.gameObject);
        }

        var randomState = randomizer.GetRandomItem<AI_State>();
        // Up to 20 redraws try to avoid repeating the last pick; if all of them match, the repeat
        // is accepted. With a single item no redraw is tried.
        if(!allowSameRandomTwice && itemCount > 1 && randomState == lastRandomState)
        {
            for(int i = 20; randomState == lastRandomState && i > 0; i--)
            {
                randomState = randomizer.GetRandomItem<AI_State>();
            }
        }

        if (randomState == null)
        {
            this.stateMachine.ChangeToPreviousState();
            return;
        }

        this.stateMachine.ChangeState(randomState);
        // Recorded only after a non-null pick, so a fallback to the previous state leaves the last
        // pick unchanged.
        lastRandomState = randomState;
    }
}
