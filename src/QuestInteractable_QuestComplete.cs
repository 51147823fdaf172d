/*
 * On the host, Awake subscribes to the required quest's completion, which then sends a successful
 * networked interaction with no player.
 */
using UnityEngine;

public class QuestInteractable_QuestComplete : QuestInteractable {
    [SerializeField] private QuestType requiredQuest;

    void Awake() {


        if (Raft_Network.IsHost) {
            Quest quest = QuestProgressTracker.GetQuestByType(requiredQuest);

            if(quest != null) {
                quest.OnQuestComplete += () => {
                    SendOnInteractNetwork(null, true);
                };
            }
        }
    }
}
