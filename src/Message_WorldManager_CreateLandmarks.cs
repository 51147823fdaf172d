/*
 * Snapshot of every registered landmark, made by wrapping each entry of WorldManager.AllLandmarks
 * in an RGD_Landmark at construction.
 */
using System.Linq;

[System.Serializable]
public class Message_WorldManager_CreateLandmarks : Message_NetworkBehaviour
{
	public RGD_Landmark[] rgdLandmarks;

	public Message_WorldManager_CreateLandmarks(Messages type, MonoBehaviour_Network behaviour) : base(type, behaviour)
	{
		rgdLandmarks = new RGD_Landmark[WorldManager.AllLandmarks.Count];

		for (int i = 0; i < rgdLandmarks.Length; i++)
		{
			rgdLandmarks[i] = new RGD_Landmark(WorldManager.AllLandmarks.ElementAt(i));
		}
	}
}
