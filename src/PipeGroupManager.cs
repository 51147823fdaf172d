/*
 * Keeps a static registry of all pipes by rounded position and of all pipe groups. Creating a
 * group registers it and raises OnPipeGroupAdded. Removing one raises OnPipeGroupRemoved before
 * the group is disbanded and dropped. Both collections are cleared when the manager is destroyed
 * or the LeaveGame scene event arrives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PipeGroupManager : MonoBehaviour, SceneEventInterface
{
    /// <summary>
    /// Keys are passed through KeySafeRounding, so positions that round to the same tenth share an
    /// entry.
    /// </summary>
    private static Dictionary<Vector3, Pipe> allPipes = new Dictionary<Vector3, Pipe>();
    private static List<PipeGroup> pipeGroups = null;

    public static Action<PipeGroup> OnPipeGroupAdded, OnPipeGroupRemoved;

    private void OnDestroy()
    {
        ResetPipeGroups();
    }
    public void OnSceneEvent(SceneEvent sceneEvent)
    {
        if (sceneEvent == SceneEvent.LeaveGame)
        {
            ResetPipeGroups();
        }
    }

    public static PipeGroup CreateNewPipeGroup()
    {
        var pipeGroup = new PipeGroup();

        //Tell Neighbourhood Manager to add this pipeGroup to the tracker!
        if (AddPipeGroup(pipeGroup))
        {
            // Raised only when the group was newly added to the list.
            OnPipeGroupAdded?.Invoke(pipeGroup);
            return pipeGroup;
        }

        return null;
    }

    public static void RemovePipeGroup(PipeGroup pipeGroup)
    {
        if (pipeGroup == null)
            return;

        //Tell NeighbourHood Manager to remove this pipeGroup from the tracker!
        OnPipeGroupRemoved?.Invoke(pipeGroup);

        pipeGroup.DisbandGroup();
        pipeGroups.Remove(pipeGroup);
    }

    public static void TrackPipe(Vector3 position, Pipe pipe)
    {
        position = KeySafeRounding(position);
        if (allPipes != null)
        {
            // The first pipe tracked at a rounded position is kept, and later ones are ignored.
            if (!allPipes.ContainsKey(position))
            {
                allPipes.Add(position, pipe);
            }
        }
    }

    public static void UntrackPipe(Vector3 position)
    {
        position = KeySafeRounding(position);
        if (allPipes != null)
        {
            allPipes.Remove(position);
        }
    }

    public static Pipe GetPipeFromPosition(Vector3 position)
    {
        position = KeySafeRounding(position);
        if (allPipes != null)
        {
            if (allPipes.ContainsKey(position))
                return allPipes[position];
        }

        return null;
    }

    private static bool AddPipeGroup(PipeGroup pipeGroup)
    {
        if (pipeGroups == null)
        {
            pipeGroups = new List<PipeGroup>();
        }

        return pipeGroups.AddUniqueOnly(pipeGroup);
    }

    private static void ResetPipeGroups()
    {
        if (pipeGroups != null)
        {
            pipeGroups.Clear();
        }

        if (allPipes != null)
        {
            allPipes.Clear();
        }
    }

    private static Vector3 KeySafeRounding(Vector3 value)
    {
        // Rounds each axis to one decimal, so (1.04, 2.06, -0.33) becomes (1.0, 2.1, -0.3).
        return new Vector3(Mathf.Round(value.x * 10.0f) / 10.0f, Mathf.Round(value.y * 10.0f) / 10.0f, Mathf.Round(value.z * 10.0f) / 10.0f);
    }
}
