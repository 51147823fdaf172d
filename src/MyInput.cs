/*
 * Keeps named keybinds, each with a main key and an optional alternative key, and answers button
 * and axis queries. It looks the name up in one shared static dictionary and asks Unity's Input
 * about those keys. Keybind writes its three fields as named values when serialized and reads them
 * back by name. Every query returns false or zero while the pause menu is the active menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Keybind : SerializableBehaviour
{
	public KeyCode MainKey { get => mainKey; set => mainKey = value; }
	public KeyCode AltKey { get => altKey; set => altKey = value; }
	public string Identifier => identifier;

	[SerializeField] private string identifier;
	[SerializeField] private KeyCode mainKey;
	[SerializeField] private KeyCode altKey;

	public Keybind(string identifier, KeyCode mainKey, KeyCode altKey = KeyCode.None)
	{
		this.identifier = identifier;
		this.mainKey = mainKey;
		this.altKey = altKey;
	}

	public Keybind(Keybind other)
	{
		identifier = other.identifier;
		mainKey = other.MainKey;
		altKey = other.AltKey;
	}

	public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("Identifier", identifier);
		info.AddValue("MainKey", mainKey);
		info.AddValue("AltKey", altKey);    
	}

	public Keybind(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext sc)
		: base(info, sc)
	{
		// Entries are matched by name rather than read in order, so unknown names are skipped and
		// absent ones leave the field as it was before this loop.
		System.Runtime.Serialization.SerializationInfoEnumerator enumerator = info.GetEnumerator();
		while (enumerator.MoveNext())
		{
			System.Runtime.Serialization.SerializationEntry current = enumerator.Current;
			switch (current.Name)
			{
				case "Identifier":
					identifier = (string)current.Value;
					break;
				case "MainKey":
					mainKey = (KeyCode)current.Value;
					break;
				case "AltKey":
					altKey = (KeyCode)current.Value;
					break;
			}
		}
	}

    protected override void SetDefaults(System.Runtime.Serialization.StreamingContext sc)
    {
        base.SetDefaults(sc);
		identifier = "Default settings";
		mainKey = KeyCode.None;
		altKey = KeyCode.None;
    }
}

public class MyInput : MonoBehaviour
{
	public static bool CanGetInput => CanvasHelper.ActiveMenu != MenuType.PauseMenu;

	/// <summary>
	/// Shared by every query and filled outside this class; keys are matched with the default
	/// string comparer, so identifiers are case-sensitive.
	/// </summary>
	public static Dictionary<string, Keybind> Keybinds = new Dictionary<string, Keybind>();

	public static bool GetButtonDown(string identifier)
	{
		if (!CanGetInput)
			return false;

		Keybind keybind = IdentifierToKeybind(identifier);
		if (keybind == null)
			return false;
		// KeyCode.None means unbound, and a press of either bound key counts.
		return (keybind.MainKey != KeyCode.None && Input.GetKeyDown(keybind.MainKey)) || (keybind.AltKey != KeyCode.None && Input.GetKeyDown(keybind.AltKey));
	}

	public static bool GetButtonUp(string identifier)
	{
		if (!CanGetInput)
			return false;

		Keybind keybind = IdentifierToKeybind(identifier);
		if (keybind == null)
			return false;
		return (keybind.MainKey != KeyCode.None && Input.GetKeyUp(keybind.MainKey)) || (keybind.AltKey != KeyCode.None && Input.GetKeyUp(keybind.AltKey));
	}

	public static bool GetButton(string identifier)
	{
		if (!CanGetInput)
			return false;

		Keybind keybind = IdentifierToKeybind(identifier);
		if (keybind == null)
			return false;
		return (keybind.MainKey != KeyCode.None && Input.GetKey(keybind.MainKey)) || (keybind.AltKey != KeyCode.None && Input.GetKey(keybind.AltKey));
	}

	public static float GetAxis(string identifier)
	{
		if (!CanGetInput)
			return 0;

		Keybind keybind = IdentifierToKeybind(identifier);
		if (keybind == null)
			return 0;
		// The main key gives +1 and the alt key -1; if both are held the main key wins, so both
		// down returns 1.
		if (keybind.MainKey != KeyCode.None && Input.GetKey(keybind.MainKey))
			return 1f;
		if (keybind.AltKey != KeyCode.None && Input.GetKey(keybind.AltKey))
			return -1f;
		return 0;
	}

	private static Keybind IdentifierToKeybind(string identifier)
	{
		// A null or empty dictionary returns null without the warning, so queries made before any
		// keybinds exist stay silent.
		if (Keybinds == null || Keybinds.Count <= 0)
			return null;
		if (Keybinds.ContainsKey(identifier))
			return Keybinds[identifier];
		Debug.LogWarning("Can't find keybind with identifier [" + identifier + "]");
		return null;
	}
}
