// Stand-in for UnityEngine.MonoBehaviour: the base of game scripts, with the script callbacks driven by
// EngineLoop, coroutines and Invoke/InvokeRepeating.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Flags record whether Awake and OnEnable have run, so Activate, Deactivate and EnabledChanged
	/// send each callback only when the state changes; coroutines and Invoke calls are kept by
	/// EngineLoop.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool awakeCalled;
		internal bool enableCalled;
		internal bool startCalled;

		public bool useGUILayout { get; set; } = true;

		// ----- lifecycle (called by GameObject and EngineLoop) -----

		internal void Activate()
		{
			if (isDestroyed)
			{
				return;
			}
			if (!awakeCalled)
			{
				awakeCalled = true;
				EngineLoop.CallMessage(this, ScriptMessage.Awake);
				if (isDestroyed || !gameObjectField.activeInHierarchy)
				{
					return;
				}
			}
			if (enabledField && !enableCalled)
			{
				enableCalled = true;
				EngineLoop.CallMessage(this, ScriptMessage.OnEnable);
			}
		}

		internal void Deactivate()
		{
			if (enableCalled)
			{
				enableCalled = false;
				EngineLoop.CallMessage(this, ScriptMessage.OnDisable);
			}
			EngineLoop.StopCoroutines(this, null);
		}

		internal void EnabledChanged()
		{
			if (isDestroyed || !awakeCalled || !gameObjectField.activeSeen)
			{
				return;
			}
			if (enabledField && !enableCalled)
			{
				enableCalled = true;
				EngineLoop.CallMessage(this, ScriptMessage.OnEnable);
			}
			else if (!enabledField && enableCalled)
			{
				enableCalled = false;
				EngineLoop.CallMessage(this, ScriptMessage.OnDisable);
			}
		}

		// ----- coroutines -----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (isDestroyed || gameObjectField == null || !gameObjectField.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = EngineLoop.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
			IEnumerator routine = method.Invoke(this, args) as IEnumerator;
			if (routine == null)
			{
				return null;
			}
			if (!gameObjectField.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return EngineLoop.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			EngineLoop.StopCoroutines(this, c => c.routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				EngineLoop.StopCoroutines(this, c => c == routine);
			}
		}

		public void StopCoroutine(string methodName)
		{
			EngineLoop.StopCoroutines(this, c => c.methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			EngineLoop.StopCoroutines(this, null);
		}

		// ----- Invoke -----

		public void Invoke(string methodName, float time)
		{
			EngineLoop.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineLoop.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			EngineLoop.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			EngineLoop.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return EngineLoop.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return EngineLoop.IsInvoking(this, methodName);
		}
	}
}
