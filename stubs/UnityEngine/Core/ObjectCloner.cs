// Stand-in for the engine side of Object.Instantiate (not public Unity API): clones a GameObject hierarchy
// with its components, copying their fields and pointing references inside the hierarchy at the copies (the
// targets of a UnityEvent's persistent listeners among them); copies ScriptableObjects and other assets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class ObjectCloner
	{
		static readonly object Skip = new object();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.isDestroyed)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			switch (original)
			{
				case GameObject go:
					return CloneGameObject(go, parent, worldSpace, position, rotation, null);
				case Component component:
					Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
					CloneGameObject(component.gameObject, parent, worldSpace, position, rotation, map);
					return (Object)map[component];
				case ScriptableObject asset:
					ScriptableObject copy = (ScriptableObject)CreateRaw(asset.GetType());
					CopyFields(asset, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
					copy.name = asset.name + "(Clone)";
					copy.CallMessage("Awake");
					copy.CallMessage("OnEnable");
					return copy;
				default:
					Object other = (Object)CreateRaw(original.GetType());
					CopyFields(original, other, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
					other.name = original.name + "(Clone)";
					return other;
			}
		}

		static GameObject CloneGameObject(GameObject original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Dictionary<object, object> map)
		{
			map = map ?? new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject clone = CloneNode(original, null, map, pairs);
			foreach ((Component source, Component target) in pairs)
			{
				CopyFields(source, target, map, 0);
			}
			clone.name = original.name + "(Clone)";
			clone.sceneHandle = SceneManager.activeHandle;
			Transform t = clone.transformField;
			Transform originalTransform = original.transformField;
			if (parent != null)
			{
				t.parentField = parent;
				parent.children.Add(t);
				clone.sceneHandle = parent.root.gameObjectField.sceneHandle;
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent == null || worldSpace)
			{
				t.position = originalTransform.position;
				t.rotation = originalTransform.rotation;
			}
			EngineLoop.RefreshActivation(clone);
			return clone;
		}

		static GameObject CloneNode(GameObject original, Transform parentClone, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			Transform originalTransform = original.transformField;
			Transform t = (Transform)Activator.CreateInstance(originalTransform.GetType(), true);
			GameObject go = new GameObject(original.name, t);
			go.activeSelfField = original.activeSelfField;
			go.tag = original.tag;
			go.layer = original.layer;
			go.isStatic = original.isStatic;
			go.hideFlags = original.hideFlags;
			t.CopyLocalFrom(originalTransform);
			map[original] = go;
			map[originalTransform] = t;
			pairs.Add((originalTransform, t));
			foreach (Component component in original.components)
			{
				if (component is Transform || component.isDestroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.gameObjectField = go;
				go.components.Add(copy);
				if (component is Behaviour behaviour)
				{
					((Behaviour)copy).enabledField = behaviour.enabledField;
				}
				if (copy is MonoBehaviour script)
				{
					EngineLoop.RegisterBehaviour(script);
				}
				map[component] = copy;
				pairs.Add((component, copy));
			}
			if (parentClone != null)
			{
				t.parentField = parentClone;
				parentClone.children.Add(t);
			}
			foreach (Transform child in originalTransform.children)
			{
				CloneNode(child.gameObjectField, t, map, pairs);
			}
			return go;
		}

		// As the engine's serializer does for a new script or asset: its serialized fields that are null get
		// an empty string, array or list, or a new instance of their [Serializable] class.
		internal static void FillSerializedFields(object target, int depth)
		{
			for (Type type = target.GetType(); type != null && !IsEngineBase(type) && IsGameType(type); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (field.IsNotSerialized || field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.GetValue(target) != null)
					{
						continue;
					}
					object value = NewSerializedValue(field.FieldType, depth);
					if (value != null)
					{
						field.SetValue(target, value);
					}
				}
			}
		}

		static object NewSerializedValue(Type type, int depth)
		{
			if (type == typeof(string))
			{
				return "";
			}
			if (type.IsArray && type.GetArrayRank() == 1)
			{
				return Array.CreateInstance(type.GetElementType(), 0);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return Activator.CreateInstance(type);
			}
			// Nested [Serializable] classes stop getting new instances past depth 6 here; Unity's
			// serializer goes on to a depth of 10.
			if (depth > 6 || !type.IsClass || type.IsAbstract || !type.IsSerializable || typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || IsSystemType(type) || type.ContainsGenericParameters)
			{
				return null;
			}
			object value = CreateRaw(type);
			FillSerializedFields(value, depth + 1);
			return value;
		}

		static object CreateRaw(Type type)
		{
			try
			{
				return Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				return RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		static bool IsEngineBase(Type type)
		{
			return type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)
				|| type == typeof(Transform) || type == typeof(ScriptableObject) || type == typeof(object);
		}

		// Game scripts (global namespace) are copied as Unity serializes them: public or [SerializeField]
		// fields; stand-in types copy all their fields.
		static bool IsGameType(Type type)
		{
			return string.IsNullOrEmpty(type.Namespace);
		}

		static bool IsSystemType(Type type)
		{
			string assembly = type.Assembly.GetName().Name;
			return type.Assembly == typeof(object).Assembly || assembly.StartsWith("System") || assembly.StartsWith("mscorlib") || assembly.StartsWith("netstandard");
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type type = source.GetType(); type != null && !IsEngineBase(type); type = type.BaseType)
			{
				bool strict = IsGameType(type);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					{
						continue;
					}
					if (strict && (field.IsNotSerialized || field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))))
					{
						continue;
					}
					object value = CopyValue(field.GetValue(source), field.GetValue(target), map, strict, depth);
					if (value != Skip)
					{
						field.SetValue(target, value);
					}
				}
			}
		}

		static object CopyValue(object value, object current, Dictionary<object, object> map, bool strict, int depth)
		{
			// Null stays null in this stub; Unity's serializer gives a null field of a
			// [Serializable] class a new instance, and a null string, array or list an empty one.
			if (value == null)
			{
				return null;
			}
			if (value is Object engineObject)
			{
				return map.TryGetValue(engineObject, out object mapped) ? mapped : engineObject;
			}
			Type type = value.GetType();
			if (type.IsValueType || value is string || type.IsPointer)
			{
				return value;
			}
			if (value is Delegate)
			{
				return Skip;
			}
			// An instance reached twice is copied once and shared in the clone, cycles included;
			// Unity's serializer copies plain classes by value, so each reference gets its own
			// copy.
			if (map.TryGetValue(value, out object done))
			{
				return done;
			}
			// Beyond depth 16 the clone shares the original object instead of copying it; Unity
			// stops serializing plain classes at a depth of 10.
			if (depth > 16)
			{
				return value;
			}
			Type elementType = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
			if (elementType != null && typeof(Delegate).IsAssignableFrom(elementType))
			{
				return Skip;
			}
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					object element = CopyValue(array.GetValue(i), null, map, strict, depth + 1);
					copy.SetValue(element == Skip ? null : element, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object element in (IList)value)
				{
					object copied = CopyValue(element, null, map, strict, depth + 1);
					copy.Add(copied == Skip ? null : copied);
				}
				return copy;
			}
			if (!strict && value is IDictionary dictionary && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (DictionaryEntry entry in dictionary)
				{
					object copied = CopyValue(entry.Value, null, map, strict, depth + 1);
					copy[entry.Key] = copied == Skip ? null : copied;
				}
				return copy;
			}
			if (type.IsSerializable && !IsSystemType(type))
			{
				object copy = CreateRaw(type);
				map[value] = copy;
				CopyPlainFields(value, copy, map, depth + 1);
				return copy;
			}
			// When the target's field is still null, for example a public Dictionary field without
			// an initializer, the clone shares the original's instance; Unity does not serialize
			// such types, so its clone leaves the field null.
			return current == null ? value : Skip;
		}

		static void CopyPlainFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
			{
				bool strict = IsGameType(type);
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (typeof(Delegate).IsAssignableFrom(field.FieldType))
					{
						continue;
					}
					object value = CopyValue(field.GetValue(source), field.GetValue(target), map, strict, depth);
					field.SetValue(target, value == Skip ? field.GetValue(target) : value);
				}
			}
		}
	}
}
