// Stand-in for UnityEngine.ScriptableObject: a data asset; CreateInstance runs its Awake and OnEnable.
using System;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Messages must take no parameters; an exception one throws is logged against this object.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			ObjectCloner.FillSerializedFields(instance, 0);
			instance.CallMessage("Awake");
			instance.CallMessage("OnEnable");
			return instance;
		}

		internal void CallMessage(string methodName)
		{
			MethodInfo method = EngineLoop.FindMethod(GetType(), methodName);
			if (method == null || method.GetParameters().Length != 0)
			{
				return;
			}
			try
			{
				method.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, this);
			}
		}
	}
}
