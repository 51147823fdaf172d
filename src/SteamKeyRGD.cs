/*
 * Binary-serializable container for the processed key list. The list is written and read under the
 * single entry name "Keys", so it round-trips through BinaryFormatter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[System.Serializable]
public class SteamKeyRGD : SerializableBehaviour
{
	public List<string> allKeys = new List<string>();

	public SteamKeyRGD()
	{
	}

	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Keys", allKeys);
	}

	public SteamKeyRGD(SerializationInfo info, StreamingContext sc)
		: base(info, sc)
	{
		// Entries with any other name are ignored.
		foreach (SerializationEntry item in info)
		{
			switch (item.Name)
			{
			case "Keys":
				allKeys = (List<string>)item.Value;
				break;
			}
		}
	}

	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		// Leaves the list null, and CheckKey in the validity component treats a null list like an
		// empty one.
		allKeys = null;
	}
}
