/*
 * A network message tells clients a beehive's new honey level index, addressing the hive by its
 * object index.
 */
using System;

[System.Serializable]
public class Message_FillYield : Message_NetworkBehaviour_ID
{
    public int currentHoneyLevelIndex = 0;

    public Message_FillYield(Messages type, MonoBehaviour_Network behaviour, int currentHoneyLevelIndex, uint networkID_ObjectIndex) : base(type, behaviour, networkID_ObjectIndex)
	{
        this.currentHoneyLevelIndex = currentHoneyLevelIndex;
	}
}
