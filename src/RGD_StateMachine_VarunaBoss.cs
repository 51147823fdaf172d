/*
 * Records which waypoint circuit a Varuna boss is following and which circuit it has confirmed,
 * and writes both back to the boss's waypoint circulation on load. Both IDs are stored as ints and
 * cast back to the enum when read.
 */
using UnityEngine;
using System;
using System.Runtime.Serialization;
using Steamworks;

[System.Serializable]
public class RGD_StateMachine_VarunaBoss : RGD_StateMachine
{
    [SerializeField]
    private ObjectOfInterestType currentCirculationID;
    [SerializeField]
    private ObjectOfInterestType confirmedCirculationID;


    public RGD_StateMachine_VarunaBoss(AI_StateMachine_Boss_Varuna stateMachine) : base(stateMachine)
    {
        // Both IDs are copied as they stand at save time, so they may differ.
        this.currentCirculationID = stateMachine.waypointCirculation.currentCirculationID;
        this.confirmedCirculationID = stateMachine.waypointCirculation.confirmedCirculationID;
    }

    public override void Restore(AI_StateMachine stateMachine)
    {
        base.Restore(stateMachine);

        AI_StateMachine_Boss_Varuna boss = stateMachine as AI_StateMachine_Boss_Varuna;
        // The current ID goes through UpdateCirculationID, while the confirmed ID is written
        // straight to its field.
        boss.waypointCirculation.UpdateCirculationID(this.currentCirculationID);
        boss.waypointCirculation.confirmedCirculationID = this.confirmedCirculationID;
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext sc)
    {
        base.GetObjectData(info, sc);

        // Written as int; the serialization constructor unboxes the value straight back to
        // ObjectOfInterestType.
        info.AddValue("CurrentCirculationID", (int)this.currentCirculationID);
        info.AddValue("ConfirmedCirculationID", (int)this.confirmedCirculationID);
    }

    public RGD_StateMachine_VarunaBoss(SerializationInfo info, StreamingContext sc) : base(info, sc)
    {
        SerializationInfoEnumerator serializationEnumerator = info.GetEnumerator();
        while (serializationEnumerator.MoveNext())
        {
            SerializationEntry entry = serializationEnumerator.Current;

            switch (entry.Name)
            {
                case "CurrentCirculationID":
                    this.currentCirculationID = (ObjectOfInterestType)entry.Value;
                    break;
                case "ConfirmedCirculationID":
                    this.confirmedCirculationID = (ObjectOfInterestType)entry.Value;
                    break;
                default:
                    break;
            }
        }
    }

    protected override void SetDefaults(StreamingContext sc)
    {
        base.SetDefaults(sc);

        // A save missing either entry starts the boss on the first-floor circuit for both IDs.
        this.currentCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_1;
        this.confirmedCirculationID = ObjectOfInterestType.Varuna_Boss_Floor_1;
    }
}
