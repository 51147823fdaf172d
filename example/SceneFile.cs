using System;
using System.Reflection;
using UnityEngine;

/*
 * What Unity does with a scene file: it makes the objects and their scripts and writes the inspector
 * values, private serialized fields included (Set).
 */
public static class SceneFile
{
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

	public static T Add<T>(GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
			Deserialized(component, 0);
		}
		return component;
	}

	// As Unity's serializer leaves a scene or asset object: no serialized string, array, list or plain
	// serializable class field is null.
	static void Deserialized(object target, int depth)
	{
		for (Type type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
		{
			foreach (FieldInfo info in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool serialized = (info.IsPublic || info.IsDefined(typeof(SerializeField))) && !info.IsNotSerialized && !info.IsInitOnly;
				if (!serialized || info.GetValue(target) != null)
				{
					continue;
				}
				Type field = info.FieldType;
				if (field == typeof(string))
				{
					info.SetValue(target, "");
				}
				else if (field.IsArray)
				{
					info.SetValue(target, Array.CreateInstance(field.GetElementType(), 0));
				}
				else if (field.IsGenericType && field.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>))
				{
					info.SetValue(target, Activator.CreateInstance(field));
				}
				else if (depth < 7 && field.IsClass && !field.IsAbstract && field.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(field) && field.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(field))
				{
					object value = Activator.CreateInstance(field);
					info.SetValue(target, value);
					Deserialized(value, depth + 1);
				}
			}
		}
	}

	public static T Asset<T>(string path) where T : ScriptableObject
	{
		T asset = ScriptableObject.CreateInstance<T>();
		Deserialized(asset, 0);
		Host.RegisterAsset(path, asset);
		return asset;
	}

	// Writes a private serialized field, as the scene's inspector value.
	public static void Set(object target, string field, object value)
	{
		for (Type type = target.GetType(); type != null; type = type.BaseType)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				info.SetValue(target, value);
				return;
			}
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	// Every UI control field of a script left empty gets a control of its own, as the scene wires them.
	public static void Controls(Component script)
	{
		for (Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
		{
			foreach (FieldInfo info in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				bool control = typeof(UnityEngine.UI.Selectable).IsAssignableFrom(info.FieldType) || info.FieldType == typeof(UnityEngine.UI.Text);
				if (control && info.GetValue(script) == null)
				{
					GameObject go = Child(script.gameObject, info.Name);
					info.SetValue(script, go.AddComponent(info.FieldType));
					if (info.FieldType == typeof(UnityEngine.UI.Dropdown))
					{
						go.AddComponent<LocalizeDropdownDravelin>();
					}
				}
			}
		}
	}

	public static UnityEngine.UI.Button Button(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
	{
		UnityEngine.UI.Button button = Add<UnityEngine.UI.Button>(Child(parent, name));
		button.onClick.AddListener(onClick);
		return button;
	}

	// Clicks a button as the user does: nothing happens while it is hidden or not interactable.
	public static void Click(UnityEngine.UI.Button button)
	{
		// The event system logs what a click handler throws and goes on.
		try
		{
			button.OnPointerClick(null);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
}
