/*
 * Saves the current object state index of a quest event and, for the one-way variant, whether it
 * has been opened. The base class reads the QuestEventBase through connectedBehaviourID and gives
 * the index back through RestoreObjectStateIndex. The subclass adds a HasBeenOpened key. After the
 * base restore has run, it writes that flag onto the one-way component and may pass the component
 * through its open state. The subclass constructor and GetObjectData call the base first, so both
 * keys travel together.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
public class RGD_LandmarkItem_QuestEvent : RGD_LandmarkItem
{
    public int stateIndex;
    
    #region Constructor & serialization

    public RGD_LandmarkItem_QuestEvent(LandmarkItem landmarkItem) : base(landmarkItem)
    {
        QuestEventBase qeb = landmarkItem.connectedBehaviourID.GetComponent<QuestEventBase>();
        stateIndex = qeb.CurrentObjectStateIndex;
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        base.RestoreLandmarkItem(landmarkItem);
        QuestEventBase qeb = landmarkItem.connectedBehaviourID.GetComponent<QuestEventBase>();
        if (qeb != null)
        {
            qeb.RestoreObjectStateIndex(stateIndex);
        }
        else
        {
            // The item is passed as the log context, so the message can point at it in the Unity
            // editor.
            Debug.LogError("QuestEvent is null, can't restore properly " + landmarkItem.name, landmarkItem);
        }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("StateIndex", stateIndex);
    }

    public RGD_LandmarkItem_QuestEvent(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "StateIndex":
                    stateIndex = Helper.ObjToValue<int>(entry.Value);
                    break;
            }
        }
    }
    #endregion
	
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        stateIndex = -1;
    }
}

[Serializable]
public class RGD_LandmarkItem_QuestEvent_OneWay : RGD_LandmarkItem_QuestEvent
{
    public bool hasBeenOpened;
	
    #region Constructor & serialization
    /// <summary>
    /// The base constructor records the state index first; the flag comes from the item's one-way
    /// component.
    /// </summary>
    public RGD_LandmarkItem_QuestEvent_OneWay(LandmarkItem_Quest_OneWay oneWayInteractable) : base(oneWayInteractable)
    {
        hasBeenOpened = oneWayInteractable.oneWayInteractableComponent.hasBeenOpened;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);
        info.AddValue("HasBeenOpened", hasBeenOpened);
    }

    public RGD_LandmarkItem_QuestEvent_OneWay(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator enu = info.GetEnumerator();
        while (enu.MoveNext())
        {
            SerializationEntry entry = enu.Current;
            switch (entry.Name)
            {
                case "HasBeenOpened":
                    hasBeenOpened = Helper.ObjToValue<bool>(entry.Value);
                    break;
            }
        }
    }

    public override void RestoreLandmarkItem(LandmarkItem landmarkItem)
    {
        // Runs the base restore of the state index before the one-way flag is applied.
        base.RestoreLandmarkItem(landmarkItem);
        RestoreOneWayComponent(landmarkItem);
    }

    private void RestoreOneWayComponent(LandmarkItem landmarkItem)
    {
        if (landmarkItem == null)
            return;

        var oneWayInteractableLandmarkItem = landmarkItem as LandmarkItem_Quest_OneWay;
        if (oneWayInteractableLandmarkItem != null && oneWayInteractableLandmarkItem.oneWayInteractableComponent != null)
        {
            oneWayInteractableLandmarkItem.oneWayInteractableComponent.hasBeenOpened = hasBeenOpened;
            // When the item has been opened but is not currently at openDoorIndex, the component
            // is set to openDoorIndex and then back to its previous index. It thus passes through
            // the open state once and ends on the index it had. For example, with openDoorIndex 1
            // and current index 0, it is set to 1 and then to 0. If it was never opened, or is
            // already at openDoorIndex, no index is set.
            if (hasBeenOpened && (oneWayInteractableLandmarkItem.oneWayInteractableComponent.CurrentObjectStateIndex != oneWayInteractableLandmarkItem.oneWayInteractableComponent.openDoorIndex))
            {
                int oldValue = oneWayInteractableLandmarkItem.oneWayInteractableComponent.CurrentObjectStateIndex;
                oneWayInteractableLandmarkItem.oneWayInteractableComponent.SetNewObjectStateIndex(oneWayInteractableLandmarkItem.oneWayInteractableComponent.openDoorIndex);
                oneWayInteractableLandmarkItem.oneWayInteractableComponent.SetNewObjectStateIndex(oldValue);
            }
        }
    }
    #endregion
   
    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);
        hasBeenOpened = false;
    }
}
