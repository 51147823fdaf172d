/*
 * Base of the save records. BinaryFormatter calls GetObjectData to write a record and the
 * (SerializationInfo, StreamingContext) constructor to read it back; that constructor sets the defaults
 * first, so entries missing from an older save keep them. A record built in code gets no defaults.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public abstract class SerializableBehaviour : ISerializable
{
	protected SerializableBehaviour()
	{
	}

	protected SerializableBehaviour(SerializationInfo info, StreamingContext sc)
	{
		SetDefaults(sc);
	}

	public virtual void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
	}

	protected virtual void SetDefaults(StreamingContext sc)
	{
	}
}
