/*
 * Drives the screen, lever highlight, alarm and radiation objects of a reactor cooling station
 * from its rod slots and three quest flags. Awake hooks the rod slots and the lever, and
 * subscribes to completion of the rods-inserted, lever-pulled and reactor-complete quests. It
 * re-evaluates state after a load on the host, or after the world arrives on a client.
 * UpdateChallengeState marks the challenge complete once every slot reaches its maximum state
 * index, then redraws the screen from the most advanced finished quest. Finishing the reactor
 * quest silences the alarm and, after a delay, swaps the radiation objects.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using FMODUnity;

public class CoolingChallenge : MonoBehaviour
{
    [SerializeField] private QuestInteractable[] childSlots;
    [SerializeField] private GameObject[] objectsToDisableAfterChallenge;
    [SerializeField] private GameObject[] objectsToEnableAfterChallenge;
    [SerializeField] private Renderer leverRenderer;

    [SerializeField] private TextMeshPro screenTextMesh;
    [SerializeField] private string term_insertRods;
    [SerializeField] private string term_error;
    [SerializeField] private string term_valvesShut;
    [SerializeField] private string term_success;

    [SerializeField] private Color32 safeColor;
    [SerializeField] private Color32 errorColor;

    [SerializeField] private StudioEventEmitter emitter_alarm;
    [SerializeField] private TimerEventer alarmTimer;

    [SerializeField] private QuestType questToCompleteOnDone = QuestType.None;
    [SerializeField] private QuestInteractable coolingStationLever;
    [SerializeField] private StudioEventEmitter emitter_error;

    bool challengeComplete = false;

    Quest quest_rodsInserted;
    Quest quest_leverPulled;
    Quest quest_reactorComplete;

    MaterialPropertyBlock matPropBlock;

    private void Awake()
    {
        for (int i = 0; i < childSlots.Length; i++)
        {
            childSlots[i].OnInteract += OnChildInteract;
        }

        coolingStationLever.OnInteract += OnLeverInteract;

        quest_rodsInserted = QuestProgressTracker.GetQuestByType(QuestType.TemperanceCoolingRodsInserted);
        quest_rodsInserted.OnQuestComplete += RefreshScreenTextDependingOnQuests;

        quest_leverPulled = QuestProgressTracker.GetQuestByType(QuestType.TemperanceCoolingLeverPulled);
        quest_leverPulled.OnQuestComplete += RefreshScreenTextDependingOnQuests;

        quest_reactorComplete = QuestProgressTracker.GetQuestByType(QuestType.TemperanceReactorComplete);
        quest_reactorComplete.OnQuestComplete += RefreshScreenTextDependingOnQuests;

        // Only the load event that matches this peer's role is subscribed, so the state is
        // refreshed once saved or received slot states are in place.
        if (Raft_Network.IsHost)
        {
            SaveAndLoad.LoadComplete += UpdateChallengeState;
        }
        else
        {
            Raft_Network.OnWorldReceivedLate += UpdateChallengeState;
        }

        UpdateChallengeState();
    }

    private void OnDestroy()
    {
        // Removing a delegate that was never added is a no-op in C#, so unsubscribing from both
        // events is fine whatever the role was.
        SaveAndLoad.LoadComplete -= UpdateChallengeState;
        Raft_Network.OnWorldReceivedLate -= UpdateChallengeState;
    }

    private void OnEnable()
    {
       // Unity runs Awake before OnEnable on the same object, so the quest references are already
       // set when this refresh runs.
       UpdateChallengeState();
    }

    void Update()
    {
        if (emitter_alarm != null)
        {
            // The alarm stops repeating once the reactor quest is complete; alarmTimer sets how
            // often the sound is replayed until then.
            if (quest_reactorComplete == null || quest_reactorComplete.isQuestComplete)
            {
                return;
            }

            if (alarmTimer.DoUpdate(Time.deltaTime))
            {
                emitter_alarm.Play();
            }
        }
    }

    private void OnChildInteract(int objectStateIndex, bool atStart, Network_Player player, bool success)
    {
        UpdateChallengeState();
        // The quest RPC fires only for slot interactions reported with atStart false, so
        // interactions flagged atStart update the state without finishing the quest.
        if (challengeComplete && !atStart)
        {
            QuestProgressTracker.FinishQuestRPC(questToCompleteOnDone);
        }
    }

    public RGD_LandmarkItem GetRGDSave()
    {
        return null;
    }

    #region Screen

    void SetScreenText(string term)
    {
        if (screenTextMesh != null)
        {
            screenTextMesh.text = Helper.GetTerm(term);
        }
    }

    void SetScreenTextColor(Color32 color)
    {
        if (screenTextMesh != null)
        {
            screenTextMesh.color = color;
        }
    }

    void SetLeverShimmer(bool shimmer)
    {
        // The block is created once and reused. GetPropertyBlock first reads this renderer's
        // existing overrides, so other properties already set on it are kept. Setting the value
        // through a property block leaves the shared material unchanged.
        if (matPropBlock == null)
        {
            matPropBlock = new MaterialPropertyBlock();
        }

        float shimmerValue = shimmer ? 1f : 0f;
        leverRenderer.GetPropertyBlock(matPropBlock);
        matPropBlock.SetFloat("_Shimmer", shimmerValue);
        leverRenderer.SetPropertyBlock(matPropBlock);
    }

    #endregion

    void UpdateChallengeState()
    {
        // challengeComplete is set true here and nowhere else. Once every slot is full, the lever
        // shimmers until the lever quest is finished, marking it as the next step.
        if (AllChildrenAtMaxStateIndex())
        {
            // setup challenge complete state on load
            challengeComplete = true;
            SetLeverShimmer(!QuestProgressTracker.HasFinishedQuest(QuestType.TemperanceCoolingLeverPulled));
        }

        RefreshScreenTextDependingOnQuests();
    }

    void RefreshScreenTextDependingOnQuests()
    {
        // The checks run from the last stage to the first, so the most advanced finished quest
        // wins. Example: with rods inserted and the lever pulled but the reactor unfinished, the
        // screen shows term_error in errorColor and the shimmer is turned off.
        if (quest_reactorComplete.isQuestComplete)
        {
            SetScreenText(term_success);
            SetScreenTextColor(safeColor);
            DisableRadiationZones();
        }
        else if (quest_leverPulled.isQuestComplete)
        {
            SetScreenText(term_error);
            SetScreenTextColor(errorColor);
            SetLeverShimmer(false);
        }
        else if (quest_rodsInserted.isQuestComplete)
        {
            SetScreenText(term_valvesShut);
            SetScreenTextColor(safeColor);
        }
        else
        {
            SetScreenText(term_insertRods);
            SetScreenTextColor(errorColor);
        }
    }

    bool AllChildrenAtMaxStateIndex()
    {
        foreach (var child in childSlots)
        {
            if (!child.IsAtMaxStateIndex)
            {
                return false;
            }
        }
        return true;
    }

    void DisableRadiationZones()
    {
        // Invoke finds the method by its name string, so renaming DisableRadiation breaks this
        // call. A repeated refresh after success schedules it again, which only re-applies the
        // same active states.
        Invoke("DisableRadiation", 3.5f);
    }

    void DisableRadiation()
    {
        foreach (var item in objectsToDisableAfterChallenge)
        {
            item.SetActiveSafe(false);
        }
        foreach (var item in objectsToEnableAfterChallenge)
        {
            item.SetActiveSafe(true);
        }
    }

    void OnLeverInteract(int id, bool atStart, Network_Player player, bool success)
    {
        // Only a successful interaction with state id 1, at its start, plays the error sound, and
        // only while the emitter's object is active in the hierarchy.
        if (success && id == 1)
        {
            if (atStart)
            {
                if (emitter_error.gameObject.activeInHierarchy)
                {
                    emitter_error.PlaySafe();
                }
            }
        }
    }
}
