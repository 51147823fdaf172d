/*
 * A repeating spawner gated by a quest. On the host, Start looks up the quest and subscribes to
 * its completion. Spawn attempts go ahead only when the quest's completion state matches
 * spawnWhenSetting. When the quest completes, the spawned entity can optionally be killed. The
 * subscription is removed in OnDestroy.
 */
using UnityEngine;

public class LandmarkEntitySpawner_Repeating_QuestRequirement : LandmarkEntitySpawner_Repeating
{
    public enum SpawnWhenSetting
    {
        QuestDone,
        QuestNotDone
    }

    [SerializeField] private QuestType questRequirement = QuestType.None;
    [SerializeField] private SpawnWhenSetting spawnWhenSetting;

    [SerializeField] private bool killSpawnedOnQuestComplete;

    Quest quest;

    // Start is called before the first frame update
    protected override void Start()
    {
        // The lookup runs before base.Start; on clients quest stays null.
        if (Raft_Network.IsHost)
        {
            quest = QuestProgressTracker.GetQuestByType(questRequirement);
            if (quest != null)
            {
                quest.OnQuestComplete += HandleOnQuestIsDone;
            }
            else
            {
                Debug.Log("Unable To Find quest by type" + questRequirement);
            }
        }
        base.Start();
    }

    protected override void TryToSpawnEntity()
    {
        // With no quest found, this spawner never spawns anything.
        if(quest == null)
        {
            return; 
        }
        switch (spawnWhenSetting)
        {
            case SpawnWhenSetting.QuestDone:
                {
                    if(quest.isQuestComplete)
                    {
                        base.TryToSpawnEntity(); 
                    } 
                    break;
                }
            case SpawnWhenSetting.QuestNotDone:
                {
                    if (!quest.isQuestComplete)
                    {
                        base.TryToSpawnEntity();
                    }
                    break;
                }
        }
    }

    private void OnDestroy()
    {
        if (quest != null)
        {
            quest.OnQuestComplete -= HandleOnQuestIsDone;
        }
    }

    private void HandleOnQuestIsDone()
    {
        if(killSpawnedOnQuestComplete && HasSpawnedEntity())
        {
            // Applies a very large damage amount to kill the entity through the normal damage
            // path.
            spawnedEntityBehaviour.networkEntity.Damage(999999f, Vector3.zero, Vector3.zero, EntityType.None, null); //instakill entity
        }
    }
}
