/*
 * Captures the world state a peer needs when the host behaviour is created: water offset and time,
 * sky hour, world shift count, day counter, play time, research table state and receiver
 * frequencies. Network_Host.Deserialize applies these fields when the message arrives.
 */
using System;
using UnityEngine.AzureSky;

[global::System.Serializable]
public class Message_WorldInfo_Create : Message_NetworkBehaviour
{
	public Message_WorldInfo_Create(Messages type, MonoBehaviour_Network behaviour, Network_Water water, AzureSkyController skyController, int shiftCount) : base(type, behaviour)
	{
		// Only the water's X and Z are sent; the receiver puts the water back at Y = 0.
		this.waterXpos = water.transform.position.x;
		this.waterZpos = water.transform.position.z;
		this.waterTime = water.WaterTime;
		this.timeOfDay = skyController.timeOfDay.hour;
		this.shiftCount = shiftCount;
		this.dayCounter = WorldManager.DayCounter;
		this.timePlayedSeconds = GameManager.TimePlayed;
		this.rgdResearchInfo = new RGD_ResearchTableWorld(ComponentManager<Inventory_ResearchTable>.Value);
		this.rgdRecieverFrequencies = new RGD_RecieverFrequencies(0);
	}

	public float waterXpos;

	public float waterZpos;

	public float waterTime;

	public float timeOfDay;

	public int shiftCount;

	public int dayCounter;

	public float timePlayedSeconds;

	public RGD_ResearchTableWorld rgdResearchInfo;

	public RGD_RecieverFrequencies rgdRecieverFrequencies;
}
