/*
 * Reports the raft's weight figures from the block counts of RaftBounds, which are used for the
 * motor strength check.
 */
using UnityEngine;

public class RaftWeightManager : MonoBehaviour
{
    static RaftBounds raftBounds;

    public static int TotallWeight { get
        {
            return raftBounds.WalkableBlocksCount;
        }
    }
    public static int FoundationWeight
    {
        get
        {
            // The count is clamped to 0–600, so a raft with 750 foundations weighs 600.
            int foundationCount = Mathf.Clamp(raftBounds.FoundationCount, 0, 600);
            return foundationCount;
        }
    }

    private void Start()
    {
        if (raftBounds == null)
        {
            raftBounds = ComponentManager<RaftBounds>.Value;
        }
    }
}
