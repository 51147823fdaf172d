/*
 * Registers itself as the shared Electricity_Challenge and passes power along a fixed chain of
 * connectors after a save loads on the host, or after the world arrives on a client.
 * RefreshElectricity walks neighbouring pairs in array order. Each connector gets power from its
 * predecessor only if a cable joins them, and igloo-type paths have their visual effect switched
 * to match. In the editor, OnDrawGizmos compares connector distances with each path prefab's
 * maximum length.
 */
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using FMOD.Studio;
using Steamworks;

public class Electricity_Challenge : MonoBehaviour
{
    public MeshPathBase_Electricity[] electricityConnectorsInOrder;

    public bool drawGizmos = true;
    public bool drawOrder = true;

    private void Awake()
    {
        // Assigning the static slot makes the last instance to wake the one ComponentManager
        // returns.
        ComponentManager<Electricity_Challenge>.Value = this;

        if (Raft_Network.IsHost)
        {
            SaveAndLoad.LoadComplete += RefreshElectricity;
        }
        else
        {         
            Raft_Network.OnWorldReceivedLate += RefreshElectricity;
        }
    }

    private void OnDestroy()
    {
        SaveAndLoad.LoadComplete -= RefreshElectricity;
        Raft_Network.OnWorldReceivedLate -= RefreshElectricity;
    }

    private void OnDrawGizmos()
    {
        if (!drawGizmos)
        {
            return;
        }
        // connected holds connectors already visited, so each pair is measured once rather than
        // from both ends.
        List<MeshPathBase> connected = new List<MeshPathBase>();
        for (int i = 0; i < electricityConnectorsInOrder.Length; i++)
        {
            MeshPathBase_Electricity connector = electricityConnectorsInOrder[i];
            if (connector == null)    
            {
                continue;
            }

            bool toConnect = (drawOrder && i < (electricityConnectorsInOrder.Length - 1)) ? (electricityConnectorsInOrder[i + 1] != null): false;
            for (int k = 0; k < electricityConnectorsInOrder.Length; k++)
            {
                MeshPathBase_Electricity other = electricityConnectorsInOrder[k];
                if (other == null || other == connector || connected.Contains(other))    
                {
                    continue;
                }
                
                Vector3 a = connector.connectPoint.position;
                Vector3 b = other.connectPoint.position;
                float dist = Vector3.Distance(a, b);
                Vector3 midPoint = a + ((b - a).normalized * (dist / 2));

                Color color = Color.red;
                // Pairs closer than the prefab's maxLength are marked green, and farther ones red.
                if (dist < connector.pathPrefab.maxLength)
                {
                    color = Color.green;
                }
                float cableMake = dist / 1f;
                float maxBlue = (connector.pathPrefab.maxLength * 1.5f);
            }
            connected.Add(connector);
        }
    }

    public void RefreshElectricity()
    {
        // The loop stops one short of the end because each step reads element i+1. The first
        // element's power is never written here, so it acts as the source.
        for (int i = 0; i < electricityConnectorsInOrder.Length - 1; i++)
        {
            MeshPathBase_Electricity A = electricityConnectorsInOrder[i];
            MeshPathBase_Electricity B = electricityConnectorsInOrder[i + 1];
            MeshPathConnection connection = MeshPath.GetConnection(A, B);

            if (connection != null && connection.path != null && connection.path is MeshPath_Igloo)
            {              
                MeshPath_Igloo igloo = connection.path as MeshPath_Igloo;
                if (igloo.vfxInstance != null)
                {
                    // A connection may store its two ends in either order; when they are stored
                    // B-to-A, the effect is reversed so it still flows from A toward B.
                    if (connection.baseA == B && connection.baseB == A)
                    {
                        igloo.vfxInstance.reverse = true;
                    }
                    igloo.vfxInstance.SetActive(A.HasElectricity);
                }
            }
            // Power passes forward only along an unbroken chain, because each element reads a
            // predecessor already updated in this pass. Example: with element 0 powered, 0-1
            // connected and 1-2 missing, element 1 is powered, while element 2 and every element
            // after it are unpowered.
            B.HasElectricity = connection != null && A.HasElectricity;
        }
    }
}
