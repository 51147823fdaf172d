/*
 * Keeps one TankTracker per pipe group, creating and dropping them in response to
 * PipeGroupManager's group-added and group-removed events. Update advances every tracker by the
 * frame's delta. Each time a tracker's interval elapses, it moves liquid from the group's output
 * tank sockets into its input tank sockets for each socket-type pair in
 * PipeSocket.TypeConnections. Each output tank's contents are split by the inputs' free space, and
 * a network update is then sent for each tank that changed. Trackers also listen to their group
 * for newly added sockets, so tanks placed later join the balancing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NeighbourHood_Manager : MonoBehaviour
{
    private List<TankTracker> tankTrackers = new List<TankTracker>();
    /// <summary>
    /// Seconds between balancing passes for trackers created from OnPipeGroupAdd.
    /// </summary>
    public float tankTrackUpdateRate = 15;

    public void Awake()
    {
        PipeGroupManager.OnPipeGroupAdded += OnPipeGroupAdd;
        PipeGroupManager.OnPipeGroupRemoved += OnPipeGroupRemove;
    }

    public void OnDestroy()
    {
        PipeGroupManager.OnPipeGroupAdded -= OnPipeGroupAdd;
        PipeGroupManager.OnPipeGroupRemoved -= OnPipeGroupRemove;
    }

    public void AddTankTracker(PipeGroup pipeGroup)
    {
        tankTrackers.Add(new TankTracker(pipeGroup, 15));
    }

    public void Update()
    {
        if (tankTrackers.Count > 0)
        {
            for (int i = 0; i < tankTrackers.Count; i++)
            {
                tankTrackers[i].UpdateTracker(Time.deltaTime);
            }
        }
    }

    public void OnPipeGroupAdd(PipeGroup pipeGroup)
    {
        tankTrackers.Add(new TankTracker(pipeGroup, tankTrackUpdateRate));
    }

    public void OnPipeGroupRemove(PipeGroup pipeGroup)
    {
        // Walking backwards lets RemoveAt run without skipping entries; every tracker for the
        // group is removed, after first unsubscribing it from the group's socket event.
        int index = tankTrackers.Count;
        while (index-- > 0)
        {
            if (tankTrackers[index].pipeGroup == pipeGroup)
            {
                tankTrackers[index].RemoveTrackerAdditions();
                tankTrackers.RemoveAt(index);
            }
        }
    }
}

[Serializable]
public class TankTracker : ManagerTracker<Tank>
{
    public PipeGroup pipeGroup;
    /// <summary>
    /// Both maps get a key, possibly with an empty list, for each input and output type named in
    /// TypeConnections, so later lookups and OnSocketAdded only deal with those types.
    /// </summary>
    public Dictionary<PipeSocketType, List<PipeSocket_Tank>> inputSockets;
    public Dictionary<PipeSocketType, List<PipeSocket_Tank>> outputSockets;
    /// <summary>
    /// Tanks changed since the last network send, each listed once.
    /// </summary>
    public List<Tank> tanksToBeNetworked;

    public TankTracker(PipeGroup p_pipeGroup, float updateRate) : base(updateRate)
    {
        pipeGroup = p_pipeGroup;
        inputSockets = new Dictionary<PipeSocketType, List<PipeSocket_Tank>>();
        outputSockets = new Dictionary<PipeSocketType, List<PipeSocket_Tank>>();
        AddInputTanksFromPipeGroup(p_pipeGroup);
        AddOutPutTanksFromPipeGroup(p_pipeGroup);

        tanksToBeNetworked = new List<Tank>();
        pipeGroup.OnAddSocket += OnSocketAdded;
    }

    public void AddOutPutTanksFromPipeGroup(PipeGroup pipeGroup)
    {
        // Several connections can share a type, and Dictionary.Add throws on a duplicate key, so
        // each type is added only once.
        List<PipeSocketType> tankTypesChecked = new List<PipeSocketType>();
        foreach (var item in PipeSocket.TypeConnections)
        {
            if (!tankTypesChecked.Contains(item.output))
            {
                var pipeSockets = pipeGroup.GetSocketsFromType<PipeSocket_Tank>(item.output);
                if (pipeSockets != null && pipeSockets.Count > 0)
                {
                    outputSockets.Add(item.output, pipeSockets);
                }
                else
                    outputSockets.Add(item.output, new List<PipeSocket_Tank>());

                tankTypesChecked.Add(item.output);
            }
        }
    }

    public void AddInputTanksFromPipeGroup(PipeGroup pipeGroup)
    {
        List<PipeSocketType> tankTypesChecked = new List<PipeSocketType>();
        foreach (var item in PipeSocket.TypeConnections)
        {
            if (!tankTypesChecked.Contains(item.input))
            {
                var pipeSockets = pipeGroup.GetSocketsFromType<PipeSocket_Tank>(item.input);
                if (pipeSockets != null && pipeSockets.Count > 0)
                {
                    inputSockets.Add(item.input, pipeSockets);
                }
                else
                    inputSockets.Add(item.input, new List<PipeSocket_Tank>());

                tankTypesChecked.Add(item.input);
            }
        }
    }

    /// <summary>
    /// Balances one output list into one input list. For each output tank, its amount is capped at
    /// the total free space of its matched input tanks, shared among those inputs in proportion to
    /// each one's free space, and the output loses what was moved. Example: the output holds 30 and
    /// the inputs have space 10 and 30, 40 in total, so they receive 7.5 and 22.5 and the output
    /// drops to 0; had the output held 50, it would be capped to 40 and both inputs filled.
    /// </summary>
    public void AverageOutNumbers(List<PipeSocket_Tank> outPutSockets, List<PipeSocket_Tank> inputSockets)
    {
        if (outPutSockets == null || inputSockets == null || outPutSockets.Count <= 0 || inputSockets.Count <= 0)
            return;

        //Construct a dictionary with matching output's and inputs tanks ---> Full outputTanks with empty inputTanks
        Dictionary<PipeSocket_Tank, List<PipeSocket_Tank>> matchingInputForOutput = new Dictionary<PipeSocket_Tank, List<PipeSocket_Tank>>();
        foreach (var outputSocket in outPutSockets)
        {
            foreach (var inputSocket in inputSockets)
            {
                // A tank that has both an output and an input socket is never paired with itself.
                if (outputSocket.connectedTank == inputSocket.connectedTank)
                    continue;

                if (matchingInputForOutput.ContainsKey(outputSocket))
                    matchingInputForOutput[outputSocket].Add(inputSocket);
                else
                    matchingInputForOutput.Add(outputSocket, new List<PipeSocket_Tank> { inputSocket });
            }
        }

        //Since the code down further relies on there actually being matches ...
        //we gotta check if there actually are matches here
        if (matchingInputForOutput.Count == 0)
            return;

        //Store the amounts in a certain info
        float[] tankAmountInfo = new float[matchingInputForOutput.Count];
        for (int i = 0; i < matchingInputForOutput.Count; i++)
        {
            // Amounts are read before any transfer, and the dictionary is not changed afterwards,
            // so index i here lines up with the i-th entry in the foreach below.
            tankAmountInfo[i] = matchingInputForOutput.ElementAt(i).Key.connectedTank.CurrentTankAmount;
        }

        //Iterate through each key value pair
        int tankAmountInfoIndex = 0;
        foreach (var item in matchingInputForOutput)
        {
            //This checks if we are empty, if we are add to the index foreach and skip
            if (tankAmountInfo[tankAmountInfoIndex] == 0)
            {
                // Empty outputs still advance the index to keep it aligned with the snapshot.
                tankAmountInfoIndex++;
                continue;
            }

            //This gets the total input Amount of all the totalInput tanks
            float totalInputAmount = 0;

            //This gets the total amount of space in all of the input tanks
            float totalInputTankSpace = 0;

            //Iterate through every input tank
            foreach (var inputTank in item.Value)
            {
                //Add Totals
                totalInputTankSpace += inputTank.connectedTank.maxCapacity - inputTank.connectedTank.CurrentTankAmount;
            }

            //Check if totalInputTankSpace is larger than the amount of amount, if it is the outputAmount is what it ends up being
            if (tankAmountInfo[tankAmountInfoIndex] >= totalInputTankSpace)
                tankAmountInfo[tankAmountInfoIndex] = totalInputTankSpace;

            //Iterate through every input tank
            foreach (var inputTank in item.Value)
            {
                // Free space is read from current amounts, so outputs handled later in the pass
                // see what earlier outputs already moved in.
                float space = inputTank.connectedTank.maxCapacity - inputTank.connectedTank.CurrentTankAmount;

                // Full tanks are skipped; when each matched input is exactly full, the total space
                // is 0, the amount is capped to 0, and this check keeps the division below from
                // running.
                if (space == 0)
                    continue;

                float spaceRatio = space / totalInputTankSpace;
                float containedAmount = tankAmountInfo[tankAmountInfoIndex] * spaceRatio;

                //Keeping count of how much tanks we take from the output tank
                totalInputAmount += containedAmount;

                //We set the amount in the inputTank
                inputTank.connectedTank.SetTankAmount(inputTank.connectedTank.CurrentTankAmount + containedAmount);
                tanksToBeNetworked.AddUniqueOnly(inputTank.connectedTank);
            }

            //We decrease the amount of the outputTank
            if (totalInputAmount > 0)
            {
                item.Key.connectedTank.SetTankAmount(item.Key.connectedTank.CurrentTankAmount - totalInputAmount);
                tanksToBeNetworked.AddUniqueOnly(item.Key.connectedTank);
            }

            tankAmountInfoIndex++;
        }
    }

    protected override void OnTrackerTrigger()
    {
        base.OnTrackerTrigger();

        // Each connection pairs an output type with an input type, and outputs of the first are
        // balanced into inputs of the second.
        foreach (var item in PipeSocket.TypeConnections)
        {
            if (inputSockets.ContainsKey(item.input) && outputSockets.ContainsKey(item.output))
            {
                AverageOutNumbers(outputSockets[item.output], inputSockets[item.input]);
            }
        }

        // Sending after all pairs means a tank changed by several pairs is sent once per pass.
        SendNeighbourHoodUpdate();
    }

    public void SendNeighbourHoodUpdate()
    {
        foreach (var item in tanksToBeNetworked)
        {
            item.SendTankSetValueMessage(null);
        }

        tanksToBeNetworked.Clear();
    }

    /// <summary>
    /// Must run before the tracker is discarded, or the group keeps calling OnSocketAdded on it.
    /// </summary>
    public void RemoveTrackerAdditions()
    {
        pipeGroup.OnAddSocket -= OnSocketAdded;
    }

    /// <summary>
    /// Non-tank sockets are ignored, and a tank socket is appended to each map whose key matches
    /// its type, so it can join both lists.
    /// </summary>
    public void OnSocketAdded(PipeSocket socket)
    {
        PipeSocket_Tank pipeSocket = socket as PipeSocket_Tank;
        if (pipeSocket == null)
            return;

        if (inputSockets.ContainsKey(pipeSocket.socketType))
            inputSockets[pipeSocket.socketType].Add(pipeSocket);

        if (outputSockets.ContainsKey(pipeSocket.socketType))
            outputSockets[pipeSocket.socketType].Add(pipeSocket);
    }
}
