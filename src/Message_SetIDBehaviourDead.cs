/*
 * Announces that a network object is dead, naming it by object index and the full name of its
 * type, with a flag asking for immediate removal.
 */
using System;

[global::System.Serializable]
public class Message_SetIDBehaviourDead : Message_NetworkBehaviour
{
	public Message_SetIDBehaviourDead(Messages type, MonoBehaviour_Network behaviour, uint objectIndexValue, global::System.Type objectType, bool removeInstantly = false) : base(type, behaviour)
	{
		this.objectIndexValue = objectIndexValue;
		this.objectTypeName = objectType.FullName;
		this.removeInstantly = removeInstantly;
	}

	public uint objectIndexValue;

	public string objectTypeName;

	public bool removeInstantly;
}
