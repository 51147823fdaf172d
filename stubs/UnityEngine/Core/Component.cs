// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: things attached to a GameObject,
// forwarding lookups to it; Behaviour adds enabled (OnEnable/OnDisable for scripts).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectField;

		public GameObject gameObject
		{
			get { return gameObjectField; }
		}

		public Transform transform
		{
			get { return gameObjectField?.transformField; }
		}

		public string tag
		{
			get { return gameObjectField.tag; }
			set { gameObjectField.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			// This is a plain string comparison, so a tag that is not defined simply gives false,
			// where Unity reports an error for an undefined tag.
			return gameObjectField.tag == tag;
		}

		public Component GetComponent(Type type)
		{
			return gameObjectField.GetComponent(type);
		}

		public Component GetComponent(string type)
		{
			return gameObjectField.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return gameObjectField.GetComponent<T>();
		}

		public bool TryGetComponent<T>(out T component)
		{
			return gameObjectField.TryGetComponent(out component);
		}

		public bool TryGetComponent(Type type, out Component component)
		{
			return gameObjectField.TryGetComponent(type, out component);
		}

		public Component[] GetComponents(Type type)
		{
			return gameObjectField.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return gameObjectField.GetComponents<T>();
		}

		public void GetComponents<T>(List<T> results)
		{
			gameObjectField.GetComponents(results);
		}

		public Component GetComponentInChildren(Type type)
		{
			return gameObjectField.GetComponentInChildren(type);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			return gameObjectField.GetComponentInChildren(type, includeInactive);
		}

		public T GetComponentInChildren<T>()
		{
			return gameObjectField.GetComponentInChildren<T>();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return gameObjectField.GetComponentInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return gameObjectField.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return gameObjectField.GetComponentsInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return gameObjectField.GetComponentsInChildren<T>(includeInactive);
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			gameObjectField.GetComponentsInChildren(results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			gameObjectField.GetComponentsInChildren(includeInactive, results);
		}

		public Component GetComponentInParent(Type type)
		{
			return gameObjectField.GetComponentInParent(type);
		}

		public Component GetComponentInParent(Type type, bool includeInactive)
		{
			return gameObjectField.GetComponentInParent(type, includeInactive);
		}

		public T GetComponentInParent<T>()
		{
			return gameObjectField.GetComponentInParent<T>();
		}

		public T GetComponentInParent<T>(bool includeInactive)
		{
			return gameObjectField.GetComponentInParent<T>(includeInactive);
		}

		public T[] GetComponentsInParent<T>()
		{
			return gameObjectField.GetComponentsInParent<T>();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			return gameObjectField.GetComponentsInParent<T>(includeInactive);
		}

		public void SendMessage(string methodName)
		{
			gameObjectField.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			gameObjectField.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			gameObjectField.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			gameObjectField.SendMessage(methodName, value, options);
		}

		public void BroadcastMessage(string methodName)
		{
			gameObjectField.BroadcastMessage(methodName);
		}

		public void BroadcastMessage(string methodName, object parameter)
		{
			gameObjectField.BroadcastMessage(methodName, parameter);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			gameObjectField.BroadcastMessage(methodName, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			gameObjectField.BroadcastMessage(methodName, parameter, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			gameObjectField.SendMessageUpwards(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledField = true;

		public bool enabled
		{
			get { return enabledField; }
			set
			{
				if (enabledField == value)
				{
					return;
				}
				enabledField = value;
				if (this is MonoBehaviour behaviour)
				{
					behaviour.EnabledChanged();
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledField && !isDestroyed && gameObjectField != null && gameObjectField.activeInHierarchy; }
		}
	}
}
