/*
 * Chooses which decorated raft appears on the main menu: a raft forced by creator name, or a
 * random entry from the extra rafts. It falls back to the original raft when that choice is
 * missing or invalid. Applying a raft activates it, parents the menu chair to its chair point,
 * rebuilds the walkable bounds from its cached blocks, and shows or hides a localized built-by
 * label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class MainMenuRaft
{
    public string creatorName;
    public GameObject raftParent;
    public Transform chairTransform;
    public List<Block> walkableBlocks = new List<Block>();

    public void FindBlocks()
    {
        walkableBlocks.Clear();

        // Passing true includes inactive children, so blocks are found even while the raft is
        // switched off.
        Block[] childComponents = raftParent.GetComponentsInChildren<Block>(true);
        foreach(Block b in childComponents)
        {
            if(b != null && b.IsWalkable())
            {
                walkableBlocks.Add(b);
            }
        }
    }

    public bool IsValid()
    {
        return raftParent != null && chairTransform != null;
    }
}

public class RandomizeMainMenuRaft : MonoBehaviour
{
    [SerializeField] bool forceASpecificRaft;
    [SerializeField] string specificRaftCreator;
    [SerializeField] Text builtByText;
    [SerializeField] RaftBounds bounds;
    [SerializeField] Transform chair;
    [SerializeField] MainMenuRaft originalRaft;
    [SerializeField] MainMenuRaft[] additionalRafts;

    void Start()
    {
        if (forceASpecificRaft)
        {
            MainMenuRaft menuRaft = GetMainMenuRaftFromCreatorName(specificRaftCreator);
            // An unknown creator name falls back to the original raft.
            ApplyMenuRaft(menuRaft == null ? originalRaft : menuRaft);
        }
        else
        {
            RandomizeMenuRaft();
        }
    }

    MainMenuRaft GetMainMenuRaftFromCreatorName(string creatorName)
    {
        foreach(MainMenuRaft mainMenuRaft in additionalRafts)
        {
            if(mainMenuRaft != null && mainMenuRaft.creatorName == creatorName)
            {
                return mainMenuRaft;
            }
        }
        return null;
    }

    void RandomizeMenuRaft()
    {
        if(!Application.isPlaying)
        {
            return;
        }
        TurnOfAllRafts();

        bool foundMenuRaft = false;
        if(additionalRafts.ContainsItems())
        {
            // The upper bound is exclusive, so three extra rafts give indices 0 to 2.
            int raftToUse = UnityEngine.Random.Range(0, additionalRafts.Length);
            foundMenuRaft = ApplyMenuRaft(additionalRafts[raftToUse]);
        }

        // A null or invalid random pick leaves foundMenuRaft false, and the original raft is used
        // instead.
        if(!foundMenuRaft)
        {
            ApplyMenuRaft(originalRaft);
        }
    }
       
    bool ApplyMenuRaft(MainMenuRaft raft)
    {
        if(raft != null && raft.IsValid())
        {
            raft.raftParent.SetActiveSafe(true);
            chair.SetParentSafe(raft.chairTransform);
            // The chained assignment zeroes both the local position and the rotation, which seats
            // the chair exactly on the raft's chair point.
            chair.localPosition = chair.localEulerAngles = Vector3.zero;

            UpdateBounds(raft);

            if (!string.IsNullOrEmpty(raft.creatorName))
            {
                // The creator name is stored in the shared localization parameters before GetTerm
                // runs, so the built-by text is built while it is set.
                LocalizationParameters.mainMenuRaftBuiltByName = raft.creatorName;
                builtByText.gameObject.SetActiveSafe(true);
                builtByText.text = Helper.GetTerm("Menu/RaftBuiltBy", true);
            }
            else
            {
                builtByText.gameObject.SetActiveSafe(false);
            }
            return true;
        }
        return false;
    }

    void UpdateBounds(MainMenuRaft raft)
    {
        if(bounds != null)
        {
            // Blocks from the raft shown before are cleared first, so only the applied raft's
            // blocks define the bounds.
            bounds.ClearWalkableBlocks();

            foreach (Block block in raft.walkableBlocks)
            {
                if(block != null)
                {
                    bounds.AddWalkableBlock(block, true, false);
                }
            }

            bounds.UpdateBounds();
        }
    }

    void TurnOfAllRafts()
    {
        originalRaft.raftParent.SetActiveSafe(false);
        if (additionalRafts.ContainsItems())
        {
            foreach(MainMenuRaft raft in additionalRafts)
            {
                if(raft != null && raft.raftParent != null)
                {
                    raft.raftParent.SetActiveSafe(false);
                }
            }
        }
    }
}
