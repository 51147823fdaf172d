// Stand-in for UnityEngine.Input: key, button, axis and mouse state set by the host (Host.SetKey...);
// Down/Up are true only in the frame after a change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Host calls fill the pending sets; BeginFrame copies them into the held sets and derives the
	/// down and up sets from what changed.
	/// </summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> downKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> upKeys = new HashSet<KeyCode>();
		static readonly HashSet<string> pendingButtons = new HashSet<string>();
		static readonly HashSet<string> heldButtons = new HashSet<string>();
		static readonly HashSet<string> downButtons = new HashSet<string>();
		static readonly HashSet<string> upButtons = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; internal set; }

		public static Vector2 mouseScrollDelta { get; internal set; }

		public static bool anyKey
		{
			get { return heldKeys.Count > 0 || heldButtons.Count > 0; }
		}

		public static bool anyKeyDown
		{
			get { return downKeys.Count > 0 || downButtons.Count > 0; }
		}

		// ----- host side -----

		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed)
			{
				pendingKeys.Add(key);
			}
			else
			{
				pendingKeys.Remove(key);
			}
		}

		internal static void SetButton(string name, bool pressed)
		{
			if (pressed)
			{
				pendingButtons.Add(name);
			}
			else
			{
				pendingButtons.Remove(name);
			}
		}

		internal static void BeginFrame()
		{
			downKeys.Clear();
			upKeys.Clear();
			foreach (KeyCode key in pendingKeys)
			{
				if (!heldKeys.Contains(key))
				{
					downKeys.Add(key);
				}
			}
			foreach (KeyCode key in heldKeys)
			{
				if (!pendingKeys.Contains(key))
				{
					upKeys.Add(key);
				}
			}
			heldKeys.Clear();
			heldKeys.UnionWith(pendingKeys);
			downButtons.Clear();
			upButtons.Clear();
			foreach (string button in pendingButtons)
			{
				if (!heldButtons.Contains(button))
				{
					downButtons.Add(button);
				}
			}
			foreach (string button in heldButtons)
			{
				if (!pendingButtons.Contains(button))
				{
					upButtons.Add(button);
				}
			}
			heldButtons.Clear();
			heldButtons.UnionWith(pendingButtons);
		}

		internal static void Reset()
		{
			pendingKeys.Clear();
			heldKeys.Clear();
			downKeys.Clear();
			upKeys.Clear();
			pendingButtons.Clear();
			heldButtons.Clear();
			downButtons.Clear();
			upButtons.Clear();
			axes.Clear();
			mousePosition = Vector3.zero;
			mouseScrollDelta = Vector2.zero;
		}

		// ----- keys -----

		public static bool GetKey(KeyCode key)
		{
			return heldKeys.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return downKeys.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return upKeys.Contains(key);
		}

		public static bool GetKey(string name)
		{
			return GetKey(KeyFromName(name));
		}

		public static bool GetKeyDown(string name)
		{
			return GetKeyDown(KeyFromName(name));
		}

		public static bool GetKeyUp(string name)
		{
			return GetKeyUp(KeyFromName(name));
		}

		static KeyCode KeyFromName(string name)
		{
			string key = name.Trim().ToLowerInvariant();
			switch (key)
			{
				case "enter":
					return KeyCode.Return;
				case "left ctrl":
					return KeyCode.LeftControl;
				case "right ctrl":
					return KeyCode.RightControl;
				case "up":
					return KeyCode.UpArrow;
				case "down":
					return KeyCode.DownArrow;
				case "left":
					return KeyCode.LeftArrow;
				case "right":
					return KeyCode.RightArrow;
				case "[+]":
					return KeyCode.KeypadPlus;
				case "[-]":
					return KeyCode.KeypadMinus;
			}
			if (key.Length == 1 && key[0] >= '0' && key[0] <= '9')
			{
				return KeyCode.Alpha0 + (key[0] - '0');
			}
			if (key.Length == 3 && key[0] == '[' && key[2] == ']' && char.IsDigit(key[1]))
			{
				return KeyCode.Keypad0 + (key[1] - '0');
			}
			if (Enum.TryParse(key.Replace(" ", ""), true, out KeyCode code))
			{
				return code;
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// ----- buttons and axes -----

		public static bool GetButton(string buttonName)
		{
			// A button name that is not defined gives false in this stub, while Unity throws an
			// ArgumentException.
			return heldButtons.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return downButtons.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return upButtons.Contains(buttonName);
		}

		public static float GetAxis(string axisName)
		{
			// Returns the host's value as set, with no smoothing, and 0 for an unknown axis, where
			// Unity throws an ArgumentException.
			return axes.TryGetValue(axisName, out float value) ? value : 0f;
		}

		// ----- mouse -----

		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button);
		}
	}
}
