/*
 * Network message telling the host that a player attached to a zipline, carrying the path's save
 * data when a connection is given.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_Zipline_Attach : Message_NetworkBehaviour
{
    public RGD_MeshPath rgdMeshPath;
    public int modelIndex = 1;

    public Message_Zipline_Attach(Messages type, MonoBehaviour_Network behaviour, MeshPathConnection pathConnection, int modelIndex = 1) : base(type, behaviour)
    {
        // With a null connection, rgdMeshPath stays null.
        if (pathConnection != null)
            rgdMeshPath = new RGD_MeshPath(pathConnection);

        this.modelIndex = modelIndex;
    }
}
