/*
 * Saved shark: its object index (RGD_NetworkBehaviour). Loading has no case for it; a new shark is
 * spawned instead.
 */
using System;
using System.Runtime.Serialization;

[Serializable]
public class RGD_Shark : RGD_NetworkBehaviour
{
	public RGD_Shark(RGDType type, Shark shark) : base(type, shark)
	{
	}

	public RGD_Shark(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
	}
}
