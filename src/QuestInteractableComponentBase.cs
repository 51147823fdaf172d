/*
 * Connects a quest event to a list of data entries and runs each entry's OnFinishedInteraction
 * when the event reports success or failure. Awake finds the event and subscribes only to the
 * event kinds that some entry needs. One handler serves both kinds, and the success flag tells
 * them apart. For each report, an entry runs, at once or after its delay, when its
 * interactionIndex matches the state index or is -1 and its trigger type matches.
 */
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestInteractableComponentBase<T> : MonoBehaviour where T : QuestInteractable_ComponentData
{
    [SerializeField]
    protected QuestEventBase interactable;

    /// <summary>
    /// <see cref="QuestInteractable_ComponentData.triggeredAt">Determines in what situation this component will trigger</see>
    /// </summary>
    public List<T> dataComponents = new List<T>();
    /// <summary>
    /// When false, reports flagged atStart run no entries at all.
    /// </summary>
    [SerializeField]
    protected bool triggerInteractAtLoad = true;

    protected bool hasSubscribedToSucess;
    protected bool hasSubscribedToFail;

    protected virtual void Awake()
    {
        if (this.interactable == null)
        {
            this.interactable = base.GetComponent<QuestEventBase>();
        }
        if (this.interactable != null)
        {
            ListenToEventsWithTriggerSettings();
        }
        else
        {
            Debug.LogError("Interactable is null :(", this.gameObject);
        }

        this.dataComponents.ForEach(c =>
        {
            QuestInteractable_ComponentData data = c as QuestInteractable_ComponentData;

            if (data != null && data.voiceData != null)
            {
                // Voice data pushes the delay past the spoken line: a 4.5 s line gives 5.5 s. This
                // overwrites any delay set in the inspector.
                data.delay = data.voiceData.totalVoiceLineDuration + 1f;
            }
        });
    }

    protected virtual void Start()
    {

    }

    /// <summary>
    /// Unsubscribing stops a destroyed component from receiving reports from an event that may
    /// outlive it.
    /// </summary>
    private void OnDestroy()
    {
        if (this.interactable != null)
        {
            UnlistenToEventsWithTriggerSettings();

        }
        else
        {
            Debug.LogError("Interactable is null :(", this.gameObject);
        }
    }

    private void OnInteractEvent(int objectStateIndex, bool atstart, Network_Player player, bool successfull)
    {
        OnInteract(objectStateIndex, atstart, player, successfull);
    }

    /// <summary>
    /// Returns whether the at-start gate let entries run, so subclasses can build on the same
    /// decision.
    /// </summary>
    protected virtual bool OnInteract(int objectStateIndex, bool atStart, Network_Player player, bool successfull)
    {
        bool canInteract = true;
        if (atStart)
        {
            canInteract = this.triggerInteractAtLoad;
        }

        if (canInteract && this.dataComponents.ContainsItems())
        {
            foreach (T data in this.dataComponents)
            {
                if (data != null)
                {
                    // An interactionIndex of -1 matches every state index.
                    if (objectStateIndex == data.interactionIndex || data.interactionIndex == -1)
                    {
                        if (IsComponentOfCorrectTriggerType(data, successfull))
                        {
                            StartInteractionWithData(data, atStart, player, successfull);
                        }
                    }
                }
            }
        }

        return canInteract;
    }

    protected virtual void StartInteractionWithData(T data, bool atStart, Network_Player player, bool successfull)
    {
        if (data == null)
            return;

        // At-start replays ignore delays, so loaded state appears at once.
        if (data.delay <= 0 || atStart)
        {
            FinishInteractionWithData(data, player, atStart, successfull);
        }
        else
        {
            // The coroutine runs on GameManager.Singleton, so the wait is not cut short if this
            // GameObject is deactivated.
            GameManager.Singleton.StartCoroutine(HandleDelayedDataInteraction(data, player, atStart, successfull));
        }
    }

    private IEnumerator HandleDelayedDataInteraction(T data, Network_Player player, bool atStart, bool successfull)
    {
        if (data == null)
            yield break;

        yield return new WaitForSeconds(data.delay);

        FinishInteractionWithData(data, player, atStart, successfull);
    }

    /// <summary>
    /// Subclasses override this and call base first, so the entry's own OnFinishedInteraction runs
    /// before their extra work.
    /// </summary>
    protected virtual void FinishInteractionWithData(T data, Network_Player player, bool atStart, bool successfull)
    {
        if (data != null)
        {
            data.OnFinishedInteraction(player, atStart, successfull);
        }
    }

    /// <summary>
    /// If you need more kinds like: on progress, constant progress, etc. modify this function
    /// </summary>
    protected virtual void ListenToEventsWithTriggerSettings()
    {
        // Entries that are not fail-only need the success event, and entries that are not
        // success-only need the fail event. For [SUCCESS, BOTH], the first entry subscribes to
        // success, the second to fail, and the loop stops. An empty list subscribes to neither.
        hasSubscribedToSucess = hasSubscribedToFail = false;

        for (int i = 0; i < this.dataComponents.Count; i++)
        {
            if (!hasSubscribedToSucess && this.dataComponents[i].triggeredAt != QuestInteractable_TriggeredAt.TRIGGER_FAIL)
            {
                SubscribeToSuccess();
            }

            if (!hasSubscribedToFail && this.dataComponents[i].triggeredAt != QuestInteractable_TriggeredAt.TRIGGER_SUCCESS)
            {
                SubscribeToFail();
            }

            if (hasSubscribedToSucess && hasSubscribedToFail)
            {
                break;
            }
        }
    }

    /// <summary>
    /// If you need more kinds like: on progress, constant progress, etc. modify this function
    /// </summary>
    protected virtual bool IsComponentOfCorrectTriggerType(QuestInteractable_ComponentData data, bool interactSuccess)
    {
        // Any other triggeredAt value falls through to false.
        switch (data.triggeredAt)
        {
            case QuestInteractable_TriggeredAt.TRIGGER_BOTH:
                {
                    return true;
                }
            case QuestInteractable_TriggeredAt.TRIGGER_SUCCESS:
                {
                    if (interactSuccess)
                        return true;
                    break;
                }
            case QuestInteractable_TriggeredAt.TRIGGER_FAIL:
                {
                    if (!interactSuccess)
                        return true;
                    break;
                }
        }
        return false;
    }

    #region subscribe to events
    protected void SubscribeToSuccess()
    {
        this.interactable.OnInteract += this.OnInteractEvent;
        hasSubscribedToSucess = true;
    }
    protected void SubscribeToFail()
    {
        this.interactable.OnInteractFail += this.OnInteractEvent;
        hasSubscribedToFail = true;
    }

    /// <summary>
    /// If you need more kinds like: on progress, constant progress, etc. modify this function
    /// </summary>
    protected void UnlistenToEventsWithTriggerSettings()
    {
        // Both handlers are removed, whichever ones Awake added.
        this.interactable.OnInteract -= this.OnInteractEvent;
        this.interactable.OnInteractFail -= this.OnInteractEvent;
    }
    #endregion
}
