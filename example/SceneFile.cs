using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/*
 * What Unity does with a scene file: a scene names each script by its class and each inspector value by
 * its field, and Unity makes the script and writes the values. The start does the same, so a class goes
 * onto its GameObject as soon as it is in the build; until then it is named once in the log and left out.
 */
public static class SceneFile
{
	static readonly HashSet<string> missing = new HashSet<string>();
	static Transform assets;

	// A root object of the scene being loaded, inactive until the whole scene is made (as Unity wakes a
	// scene only after reading it).
	public static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.SetActive(active);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// Prefabs and their parts live under an inactive holder that outlives scene loads, so their scripts
	// only run in the copies Instantiate makes.
	public static GameObject Prefab(string name)
	{
		if (assets == null)
		{
			assets = new GameObject("Assets").transform;
			assets.gameObject.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(assets.gameObject);
		}
		GameObject go = new GameObject(name);
		go.transform.SetParent(assets, false);
		return go;
	}

	public static Component Add(GameObject go, string className)
	{
		Type type = Type.GetType(className + ", Assembly-CSharp");
		if (type == null)
		{
			if (missing.Add(className))
			{
				Debug.Log("Start: " + className + " is not in the build yet, left out of the scene");
			}
			return null;
		}
		return go.GetComponent(type) ?? go.AddComponent(type);
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	public static ScriptableObject Asset(string className, string path)
	{
		Type type = Type.GetType(className + ", Assembly-CSharp");
		if (type == null)
		{
			missing.Add(className);
			return null;
		}
		ScriptableObject asset = ScriptableObject.CreateInstance(type);
		Host.RegisterAsset(path, asset);
		return asset;
	}

	// Writes an inspector value; a GameObject given for a script field stands for its script of that type.
	public static void Set(object target, string field, object value)
	{
		if (target == null || value == null)
		{
			return;
		}
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				info.SetValue(target, Convert(value, info.FieldType));
				return;
			}
		}
		Debug.LogWarning("Start: " + target.GetType().Name + " has no field " + field);
	}

	static object Convert(object value, Type type)
	{
		if (type.IsInstanceOfType(value))
		{
			return value;
		}
		if (type.IsEnum && value is string name)
		{
			return Enum.Parse(type, name);
		}
		if (value is Component component)
		{
			value = component.gameObject;
		}
		if (value is GameObject go && typeof(Component).IsAssignableFrom(type))
		{
			return go.GetComponent(type);
		}
		if (value is IList list)
		{
			Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
			IList result = type.IsArray ? Array.CreateInstance(element, list.Count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < list.Count; i++)
			{
				if (type.IsArray)
				{
					result[i] = Convert(list[i], element);
				}
				else
				{
					result.Add(Convert(list[i], element));
				}
			}
			return result;
		}
		return value;
	}

	// A plain serialized class of the game (not a script), with its fields.
	public static object Make(string className, params object[] fieldsAndValues)
	{
		Type type = Type.GetType(className + ", Assembly-CSharp");
		if (type == null)
		{
			missing.Add(className);
			return null;
		}
		object made = Activator.CreateInstance(type);
		for (int i = 0; i + 1 < fieldsAndValues.Length; i += 2)
		{
			Set(made, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
		}
		return made;
	}

	public static object Get(object target, string member)
	{
		if (target == null)
		{
			return null;
		}
		Type type = target as Type ?? target.GetType();
		object instance = target is Type ? null : target;
		BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (instance == null ? BindingFlags.Static : BindingFlags.Instance) | BindingFlags.FlattenHierarchy;
		PropertyInfo property = type.GetProperty(member, flags);
		if (property != null)
		{
			return property.GetValue(instance);
		}
		FieldInfo field = type.GetField(member, flags);
		return field != null ? field.GetValue(instance) : null;
	}

	public static Type Class(string className)
	{
		return Type.GetType(className + ", Assembly-CSharp");
	}

	// A persistent call as a scene stores it on a UnityEvent: target, method name and argument.
	public static void Call(object target, string method, params object[] args)
	{
		if (target == null)
		{
			return;
		}
		MethodInfo info = null;
		foreach (MethodInfo candidate in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			if (candidate.Name == method && candidate.GetParameters().Length == args.Length)
			{
				info = candidate;
			}
		}
		if (info == null)
		{
			Debug.LogWarning("Start: " + target.GetType().Name + " has no method " + method);
			return;
		}
		try
		{
			info.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException);
		}
	}

	public static UnityEngine.UI.Button Button(GameObject parent, string name, object target, string method, params object[] args)
	{
		UnityEngine.UI.Button button = Add<UnityEngine.UI.Button>(Child(parent, name));
		button.onClick.AddListener(() => Call(target, method, args));
		return button;
	}

	// Clicks a button as the user does: nothing happens while it is hidden or not interactable.
	public static void Click(UnityEngine.UI.Button button)
	{
		if (button != null)
		{
			button.OnPointerClick(null);
		}
	}
}
