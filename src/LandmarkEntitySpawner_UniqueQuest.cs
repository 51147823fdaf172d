/*
 * Refuses every creation, forced or not, once questType is finished; otherwise the base spawn
 * rules apply. The refusal is logged only in the editor.
 */
using UnityEngine;

public class LandmarkEntitySpawner_UniqueQuest : LandmarkEntitySpawner
{
    [SerializeField]
    private QuestType questType = QuestType.None;

    protected override AI_NetworkBehaviour CreateEntity(bool forceShouldSpawn = false)
    {
        if(QuestProgressTracker.HasFinishedQuest(questType))
        {
            if(Application.isEditor)
            {
                Debug.Log("Can't spawn " + entityType + " because " + questType + " quest is completed");
            }
            return null; 
        }
        return base.CreateEntity(forceShouldSpawn);
    }
}
