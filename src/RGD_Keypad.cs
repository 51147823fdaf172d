/*
 * Save record for a keypad. It captures the displayed code and object index, writes them under
 * named keys, and puts the code back onto a keypad on restore.
 */
using System;
using Steamworks;
using UnityEngine;

[Serializable]
public class RGD_Keypad : SerializableBehaviour
{
	public string c;

	public uint o;

	public string Code
	{
		get
		{
			return c;
		}
		set
		{
			c = value;
		}
	}

	public uint KeypadObjectIndex
	{
		get
		{
			return o;
		}
		set
		{
			o = value;
		}
	}

	public RGD_Keypad(Keypad keypad)
	{
		Code = keypad.CurrentCode;
		KeypadObjectIndex = keypad.ObjectIndex;
	}

	public void RestoreKeypad(Keypad keypad)
	{
		if (!(keypad == null))
		{
			// Empty codes are skipped. SetCode re-runs the length check, so restoring a
			// full-length code plays feedback and can raise OnCodeComplete.
			if (!string.IsNullOrEmpty(Code))
			{
				keypad.SetCode(Code);
			}
		}
	}

	public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Code", Code);
		info.AddValue("ObjectIndex", KeypadObjectIndex);
	}

	public RGD_Keypad(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext sc)
		: base(info, sc)
	{
		// Reads entries by name and ignores unknown ones, so a missing key leaves its value as it
		// was.
		global::System.Runtime.Serialization.SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			global::System.Runtime.Serialization.SerializationEntry current = enumerator.Current;
			switch (current.Name)
			{
			case "Code":
				Code = Helper.ObjToValue<string>(current.Value);
				break;
			case "ObjectIndex":
				KeypadObjectIndex = Helper.ObjToValue<uint>(current.Value);
				break;
			}
		}
	}

	/// <summary>
	/// The defaults are an empty code and object index 0.
	/// </summary>
	protected override void SetDefaults(global::System.Runtime.Serialization.StreamingContext sc)
	{
		base.SetDefaults(sc);
		KeypadObjectIndex = 0u;
		Code = string.Empty;
	}
}
