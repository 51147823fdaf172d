// Stand-in for UnityEngine.GameObject: a named, tagged object holding components, with active state,
// component lookup (self, children, parents) and SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Holds a name, tag, layer, scene handle and a component list whose first entry is the
	/// Transform; activity, component lookups and messages walk that list and the Transform's
	/// parent and child links.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform transformField;
		internal bool activeSelfField = true;
		// The activity that scripts last saw (Awake/OnEnable ran for true, OnDisable for false).
		internal bool activeSeen;
		internal int sceneHandle;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			sceneHandle = SceneManager.activeHandle;
			bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
			transformField = rect ? new RectTransform() : new Transform();
			transformField.gameObjectField = this;
			this.components.Add(transformField);
			EngineLoop.Register(this);
			activeSeen = true;
			foreach (Type type in components)
			{
				if (!typeof(Transform).IsAssignableFrom(type))
				{
					AddComponent(type);
				}
			}
		}

		// Used by Instantiate: builds the object without running any script callback.
		internal GameObject(string name, Transform transform)
		{
			this.name = name;
			sceneHandle = SceneManager.activeHandle;
			transformField = transform;
			transformField.gameObjectField = this;
			components.Add(transformField);
			EngineLoop.Register(this);
		}

		public Transform transform
		{
			get { return transformField; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		/// <summary>
		/// Any string is accepted here, and CompareTag is a plain string comparison, unlike Unity,
		/// which throws or logs an error for a tag that is not defined in the tag manager.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		/// <summary>
		/// This stub stores any value, while Unity accepts only layers 0 to 31 and logs an error
		/// for others.
		/// </summary>
		public int layer { get; set; }

		public bool isStatic { get; set; }

		public Scene scene
		{
			get { return SceneManager.SceneFromHandle(transformField.root.gameObject.sceneHandle); }
		}

		public bool activeSelf
		{
			get { return activeSelfField; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (isDestroyed || !activeSelfField)
				{
					return false;
				}
				Transform parent = transformField.parentField;
				return parent == null || parent.gameObjectField.activeInHierarchy;
			}
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value)
			{
				return;
			}
			activeSelfField = value;
			EngineLoop.RefreshActivation(this);
		}

		internal void MoveToScene(int handle)
		{
			sceneHandle = handle;
		}

		// ----- components -----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(transformField is RectTransform))
				{
					RectTransform rect = new RectTransform();
					rect.gameObjectField = this;
					transformField.MoveStateTo(rect);
					components[EngineLoop.IndexOfReference(components, transformField)] = rect;
					transformField = rect;
				}
				return transformField;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("Cannot add component of type " + componentType.Name + " to " + name);
				return null;
			}
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObjectField = this;
			ObjectCloner.FillSerializedFields(component, 0);
			components.Add(component);
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type needed in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (needed != null && !needed.IsAbstract && GetComponent(needed) == null)
					{
						AddComponent(needed);
					}
				}
			}
			if (component is MonoBehaviour behaviour)
			{
				EngineLoop.RegisterBehaviour(behaviour);
				if (activeSeen && activeInHierarchy)
				{
					behaviour.Activate();
				}
			}
			return component;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component) && !component.isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component component in components)
			{
				if (component.GetType().Name == type && !component.isDestroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public bool TryGetComponent<T>(out T component)
		{
			component = GetComponent<T>();
			return component != null;
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			component = GetComponent(type);
			return component != null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			CollectComponents(type, result);
			return result.ToArray();
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			GetComponents(result);
			return result.ToArray();
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component component in components)
			{
				if (component is T typed && !component.isDestroyed)
				{
					results.Add(typed);
				}
			}
		}

		void CollectComponents(Type type, List<Component> result)
		{
			foreach (Component component in components)
			{
				if (type.IsInstanceOfType(component) && !component.isDestroyed)
				{
					result.Add(component);
				}
			}
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentInChildren(type, false);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (includeInactive || activeInHierarchy)
			{
				Component own = GetComponent(type);
				if (own != null)
				{
					return own;
				}
			}
			foreach (Transform child in transformField.children.ToArray())
			{
				Component found = child.gameObjectField.GetComponentInChildren(type, includeInactive);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T), false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> result = new List<Component>();
			CollectInChildren(type, includeInactive, result);
			return result.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> result)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			CollectComponents(type, result);
			foreach (Transform child in transformField.children.ToArray())
			{
				child.gameObjectField.CollectInChildren(type, includeInactive, result);
			}
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			List<Component> found = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, found);
			foreach (Component component in found)
			{
				results.Add((T)(object)component);
			}
		}

		public Component GetComponentInParent(Type type)
		{
			return GetComponentInParent(type, false);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			for (Transform current = transformField; current != null; current = current.parentField)
			{
				GameObject go = current.gameObjectField;
				if (includeInactive || go.activeInHierarchy)
				{
					Component found = go.GetComponent(type);
					if (found != null)
					{
						return found;
					}
				}
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T), false);
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return (T)(object)GetComponentInParent(typeof(T), includeInactive);
		}

		public T[] GetComponentsInParent<T>()
		{
			return GetComponentsInParent<T>(false);
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			for (Transform current = transformField; current != null; current = current.parentField)
			{
				GameObject go = current.gameObjectField;
				if (includeInactive || go.activeInHierarchy)
				{
					foreach (Component component in go.components)
					{
						if (component is T typed && !component.isDestroyed)
						{
							result.Add(typed);
						}
					}
				}
			}
			return result.ToArray();
		}

		// ----- messages -----

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component component in components.ToArray())
			{
				if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
				{
					received |= EngineLoop.CallByName(behaviour, methodName, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		public void BroadcastMessage(string methodName)
		{
			BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy)
			{
				return;
			}
			// The options argument is ignored and no error is logged when nothing receives the
			// message, unlike Unity, which logs one for RequireReceiver.
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform child in transformField.children.ToArray())
			{
				child.gameObjectField.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			// Options are ignored here too: with RequireReceiver, Unity logs an error when no
			// object on the way up has a receiver, but this stub never does.
			for (Transform current = transformField; current != null; current = current.parentField)
			{
				current.gameObjectField.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
			}
		}

		// ----- finding -----

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string trimmed = name.TrimStart('/');
				int slash = trimmed.IndexOf('/');
				string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
				foreach (GameObject go in EngineLoop.LiveGameObjects())
				{
					if (go.transformField.parentField == null && go.name == rootName && go.activeInHierarchy)
					{
						if (slash < 0)
						{
							return go;
						}
						Transform found = go.transformField.Find(trimmed.Substring(slash + 1));
						if (found != null && found.gameObjectField.activeInHierarchy)
						{
							return found.gameObjectField;
						}
					}
				}
				return null;
			}
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, while Unity throws.
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go.tag == tag && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}
	}
}
