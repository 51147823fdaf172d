/*
 * Holds the character settings (name, model index and outfit index) and saves them through
 * SerializationInfo. GetObjectData writes three named entries after the base class data. The
 * deserializing constructor walks the entries by name, so an entry that is missing leaves its
 * field unchanged and unknown entries are skipped.
 */
using System;
using System.Runtime.Serialization;
using Steamworks;
using UnityEngine;

[Serializable]
public class RGD_Settings_Character : SerializableBehaviour
{
	public string Name
	{
		get
		{
			// An empty or null name is replaced by the Steam persona name, and that name is stored
			// in the field.
			if (string.IsNullOrEmpty(this.name))
			{
				this.name = SteamFriends.GetPersonaName();
			}
			return this.name;
		}
		set
		{
			this.name = value;
		}
	}

	public int ModelIndex
	{
		get
		{
			return this.modelIndex;
		}
		set
		{
			this.modelIndex = value;
		}
	}

	public int OutfitIndex
	{
		get
		{
			return this.oi;
		}
		set
		{
			this.oi = value;
		}
	}

	public RGD_Settings_Character()
	{
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		// Writing through the Name property means an empty name is saved as the Steam persona
		// name.
		info.AddValue("Name", this.Name);
		info.AddValue("Model", this.modelIndex);
		info.AddValue("OutfitIndex", this.oi);
	}

	public RGD_Settings_Character(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			SerializationEntry serializationEntry = enumerator.Current;
			switch (serializationEntry.Name)
			{
			case "Name":
				this.name = (string)serializationEntry.Value;
				break;
			case "Model":
				this.modelIndex = Helper.ObjToValue<int>(serializationEntry.Value);
				break;
			case "OutfitIndex":
				this.oi = Helper.ObjToValue<int>(serializationEntry.Value);
				break;
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		this.name = string.Empty;
		this.modelIndex = 0;
		this.oi = 0;
	}

	[SerializeField]
	private string name;

	[SerializeField]
	private int modelIndex;

	[SerializeField]
	private int oi;
}
