/*
 * Network payloads for paths: Message_MeshPath carries one base pair with its slack.
 * Message_MeshPath_CreateAll copies every non-null entry of the shared path list when it is
 * constructed, so later changes to that list are not included.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Message_MeshPath : Message_NetworkBehaviour
{
	public RGD_MeshPath rgdMeshPath;

	public Message_MeshPath(Messages type, MonoBehaviour_Network behaviour, MeshPathBase baseA, MeshPathBase baseB, float slack) : base(type, behaviour)
	{
		this.rgdMeshPath = new RGD_MeshPath(baseA, baseB, slack);
	}
}

[Serializable]
public class Message_MeshPath_CreateAll : Message_NetworkBehaviour
{
	public RGD_MeshPath[] rgdMeshPaths;

	public Message_MeshPath_CreateAll(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
	{
		List<RGD_MeshPath> rgds = new List<RGD_MeshPath>();

		for (int i = 0; i < MeshPath.PathConnections.Count; i++)
		{
			MeshPathConnection connection = MeshPath.PathConnections[i];
			if (connection != null)
				rgds.Add(new RGD_MeshPath(connection));
		}

		this.rgdMeshPaths = rgds.ToArray();
	}
}
