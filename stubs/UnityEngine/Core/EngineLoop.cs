// Stand-in for Unity's player loop (engine internals, not public Unity API): keeps the live objects and
// runs a frame as Unity does: Start, FixedUpdate, Update, coroutines, Invoke, LateUpdate, end of frame,
// then the destroys that are due. An exception from one script is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal enum ScriptMessage
	{
		Awake,
		OnEnable,
		Start,
		Update,
		LateUpdate,
		FixedUpdate,
		OnDisable,
		OnDestroy,
		OnApplicationQuit,
		Count
	}

	internal enum LoopPhase
	{
		Idle,
		Start,
		Fixed,
		Update,
		Late,
		EndOfFrame
	}

	internal static class EngineLoop
	{
		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string methodName;
			public double dueTime;
			public float repeatRate;
			public bool cancelled;
		}

		sealed class PendingDestroy
		{
			public Object target;
			public double dueTime;
		}

		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
		static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		internal static LoopPhase phase = LoopPhase.Idle;

		// Lists of engine objects are searched by reference: Object.Equals treats destroyed objects as null.
		internal static int IndexOfReference<T>(List<T> list, T item) where T : class
		{
			if (list != null)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (ReferenceEquals(list[i], item))
					{
						return i;
					}
				}
			}
			return -1;
		}

		internal static void RemoveReference<T>(List<T> list, T item) where T : class
		{
			int index = IndexOfReference(list, item);
			if (index >= 0)
			{
				list.RemoveAt(index);
			}
		}

		// ----- registry -----

		internal static void Register(GameObject go)
		{
			gameObjects.Add(go);
		}

		internal static void RegisterBehaviour(MonoBehaviour behaviour)
		{
			behaviours.Add(behaviour);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in gameObjects.ToArray())
			{
				if (!go.isDestroyed)
				{
					yield return go;
				}
			}
		}

		internal static List<Object> FindObjects(Type type, bool includeInactive)
		{
			List<Object> result = new List<Object>();
			bool wantsGameObject = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in LiveGameObjects())
			{
				if (!includeInactive && !go.activeInHierarchy)
				{
					continue;
				}
				if (wantsGameObject)
				{
					result.Add(go);
				}
				foreach (Component component in go.components)
				{
					if (type.IsInstanceOfType(component) && !component.isDestroyed)
					{
						result.Add(component);
					}
				}
			}
			return result;
		}

		// ----- activation -----

		internal static void RefreshActivation(GameObject go)
		{
			if (go.isDestroyed)
			{
				return;
			}
			bool now = go.activeInHierarchy;
			if (now != go.activeSeen)
			{
				go.activeSeen = now;
				foreach (Component component in go.components.ToArray())
				{
					if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
					{
						if (now)
						{
							if (!go.activeInHierarchy)
							{
								break;
							}
							behaviour.Activate();
						}
						else
						{
							behaviour.Deactivate();
						}
					}
				}
			}
			foreach (Transform child in go.transformField.children.ToArray())
			{
				RefreshActivation(child.gameObjectField);
			}
		}

		// ----- script methods -----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			lock (methodCache)
			{
				if (methodCache.TryGetValue((type, name), out MethodInfo cached))
				{
					return cached;
				}
			}
			MethodInfo found = null;
			for (Type current = type; current != null && found == null; current = current.BaseType)
			{
				foreach (MethodInfo method in current.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (method.Name == name && method.GetParameters().Length <= 1 && !method.ContainsGenericParameters)
					{
						if (found == null || method.GetParameters().Length == 0)
						{
							found = method;
						}
					}
				}
			}
			lock (methodCache)
			{
				methodCache[(type, name)] = found;
			}
			return found;
		}

		static MethodInfo GetMessage(MonoBehaviour behaviour, ScriptMessage message)
		{
			Type type = behaviour.GetType();
			if (!messageCache.TryGetValue(type, out MethodInfo[] methods))
			{
				methods = new MethodInfo[(int)ScriptMessage.Count];
				for (int i = 0; i < methods.Length; i++)
				{
					MethodInfo method = FindMethod(type, ((ScriptMessage)i).ToString());
					methods[i] = method != null && method.GetParameters().Length == 0 ? method : null;
				}
				messageCache[type] = methods;
			}
			return methods[(int)message];
		}

		static object Call(MethodInfo method, Object target, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
			return null;
		}

		internal static void CallMessage(MonoBehaviour behaviour, ScriptMessage message)
		{
			MethodInfo method = GetMessage(behaviour, message);
			if (method == null)
			{
				return;
			}
			// Any message method that returns an IEnumerator runs as a coroutine here, Awake and
			// Update included, while Unity accepts Start and some event callbacks as coroutines
			// and reports an error for the others.
			object result = Call(method, behaviour, null);
			if (result is IEnumerator routine && !behaviour.isDestroyed && behaviour.gameObjectField.activeInHierarchy)
			{
				StartCoroutine(behaviour, routine, null);
			}
		}

		// Calls a method by name (SendMessage, Invoke); false when the script has no such method.
		internal static bool CallByName(MonoBehaviour behaviour, string methodName, object value)
		{
			MethodInfo method = FindMethod(behaviour.GetType(), methodName);
			if (method == null)
			{
				return false;
			}
			object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
			object result = Call(method, behaviour, args);
			if (result is IEnumerator routine && !behaviour.isDestroyed && behaviour.gameObjectField.activeInHierarchy)
			{
				StartCoroutine(behaviour, routine, methodName);
			}
			return true;
		}

		// ----- coroutines -----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine coroutine = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.owner == (object)owner && !coroutine.done && (match == null || match(coroutine)))
				{
					coroutine.done = true;
				}
			}
		}

		static void Step(Coroutine coroutine)
		{
			for (int guard = 0; guard < 10000; guard++)
			{
				if (coroutine.done)
				{
					return;
				}
				bool more;
				try
				{
					more = coroutine.routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e, coroutine.owner);
					more = false;
				}
				if (coroutine.done)
				{
					return;
				}
				if (!more)
				{
					Finish(coroutine);
					return;
				}
				SetWait(coroutine, coroutine.routine.Current);
				if (coroutine.wait != CoroutineWait.Coroutine || !((Coroutine)coroutine.waitTarget).done)
				{
					return;
				}
			}
		}

		static void Finish(Coroutine coroutine)
		{
			coroutine.done = true;
			foreach (Coroutine waiting in coroutines.ToArray())
			{
				if (!waiting.done && waiting.wait == CoroutineWait.Coroutine && waiting.waitTarget == coroutine)
				{
					Step(waiting);
				}
			}
		}

		static void SetWait(Coroutine coroutine, object current)
		{
			int frame = Time.frameCountValue;
			coroutine.waitTarget = null;
			coroutine.readyFrame = frame + 1;
			switch (current)
			{
				case WaitForSeconds seconds:
					coroutine.wait = CoroutineWait.Seconds;
					coroutine.resumeTime = Time.timeValue + seconds.seconds;
					break;
				case WaitForFixedUpdate _:
					coroutine.wait = CoroutineWait.FixedUpdate;
					coroutine.readyFrame = phase != LoopPhase.Idle && phase < LoopPhase.Fixed ? frame : frame + 1;
					break;
				case WaitForEndOfFrame _:
					coroutine.wait = CoroutineWait.EndOfFrame;
					coroutine.readyFrame = phase != LoopPhase.Idle && phase < LoopPhase.EndOfFrame ? frame : frame + 1;
					break;
				case CustomYieldInstruction custom:
					coroutine.wait = CoroutineWait.Custom;
					coroutine.waitTarget = custom;
					break;
				case Coroutine other:
					coroutine.wait = CoroutineWait.Coroutine;
					coroutine.waitTarget = other;
					break;
				case AsyncOperation operation:
					coroutine.wait = CoroutineWait.Async;
					coroutine.waitTarget = operation;
					break;
				case IEnumerator nested:
					coroutine.wait = CoroutineWait.Coroutine;
					coroutine.waitTarget = StartCoroutine(coroutine.owner, nested, null);
					break;
				default:
					coroutine.wait = CoroutineWait.NextFrame;
					break;
			}
		}

		static bool ReadyToResume(Coroutine coroutine)
		{
			switch (coroutine.wait)
			{
				case CoroutineWait.NextFrame:
					return true;
				case CoroutineWait.Seconds:
					return Time.timeValue >= coroutine.resumeTime - 1e-6;
				case CoroutineWait.Custom:
					try
					{
						return !((CustomYieldInstruction)coroutine.waitTarget).keepWaiting;
					}
					catch (Exception e)
					{
						Debug.LogException(e, coroutine.owner);
						coroutine.done = true;
						return false;
					}
				case CoroutineWait.Coroutine:
					return ((Coroutine)coroutine.waitTarget).done;
				case CoroutineWait.Async:
					return ((AsyncOperation)coroutine.waitTarget).isDone;
			}
			return false;
		}

		static void ResumeCoroutines(LoopPhase when)
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				if (coroutine.done || coroutine.readyFrame > Time.frameCountValue)
				{
					continue;
				}
				if (coroutine.owner.isDestroyed)
				{
					coroutine.done = true;
					continue;
				}
				bool ready;
				if (when == LoopPhase.Fixed)
				{
					ready = coroutine.wait == CoroutineWait.FixedUpdate;
				}
				else if (when == LoopPhase.EndOfFrame)
				{
					ready = coroutine.wait == CoroutineWait.EndOfFrame;
				}
				else
				{
					ready = coroutine.wait != CoroutineWait.FixedUpdate && coroutine.wait != CoroutineWait.EndOfFrame && ReadyToResume(coroutine);
				}
				if (ready)
				{
					Step(coroutine);
				}
			}
			coroutines.RemoveAll(c => c.done);
		}

		// ----- Invoke -----

		internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			invokes.Add(new InvokeEntry { owner = owner, methodName = methodName, dueTime = Time.timeValue + time, repeatRate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry entry in invokes)
			{
				if (entry.owner == (object)owner && (methodName == null || entry.methodName == methodName))
				{
					entry.cancelled = true;
				}
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (InvokeEntry entry in invokes)
			{
				if (!entry.cancelled && entry.owner == (object)owner && (methodName == null || entry.methodName == methodName))
				{
					return true;
				}
			}
			return false;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToArray())
			{
				if (entry.cancelled || Time.timeValue < entry.dueTime - 1e-6)
				{
					continue;
				}
				if (entry.owner.isDestroyed)
				{
					entry.cancelled = true;
					continue;
				}
				if (entry.repeatRate > 0f)
				{
					entry.dueTime += entry.repeatRate;
				}
				else
				{
					entry.cancelled = true;
				}
				if (!CallByName(entry.owner, entry.methodName, null))
				{
					Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.methodName + " couldn't be called.");
				}
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		// ----- destroy -----

		internal static void ScheduleDestroy(Object target, float delay)
		{
			pendingDestroys.Add(new PendingDestroy { target = target, dueTime = Time.timeValue + delay });
		}

		static void RunDestroys()
		{
			PendingDestroy[] due = pendingDestroys.FindAll(p => Time.timeValue >= p.dueTime - 1e-6).ToArray();
			pendingDestroys.RemoveAll(p => Time.timeValue >= p.dueTime - 1e-6);
			foreach (PendingDestroy pending in due)
			{
				DestroyNow(pending.target);
			}
		}

		internal static void DestroyNow(Object target)
		{
			if (target.isDestroyed)
			{
				return;
			}
			switch (target)
			{
				case GameObject go:
					DestroyGameObject(go);
					break;
				case Transform:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case MonoBehaviour behaviour:
					behaviour.Deactivate();
					if (behaviour.awakeCalled)
					{
						CallMessage(behaviour, ScriptMessage.OnDestroy);
					}
					behaviour.isDestroyed = true;
					RemoveReference(behaviour.gameObjectField?.components, behaviour);
					CancelInvoke(behaviour, null);
					break;
				case Component component:
					component.isDestroyed = true;
					RemoveReference(component.gameObjectField?.components, component);
					break;
				case ScriptableObject asset:
					asset.CallMessage("OnDisable");
					asset.CallMessage("OnDestroy");
					asset.isDestroyed = true;
					break;
				default:
					target.isDestroyed = true;
					break;
			}
		}

		static void DestroyGameObject(GameObject go)
		{
			List<GameObject> subtree = new List<GameObject>();
			CollectSubtree(go, subtree);
			foreach (GameObject node in subtree)
			{
				if (node.activeSeen)
				{
					node.activeSeen = false;
					foreach (Component component in node.components.ToArray())
					{
						if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
						{
							behaviour.Deactivate();
						}
					}
				}
			}
			foreach (GameObject node in subtree)
			{
				foreach (Component component in node.components.ToArray())
				{
					if (component is MonoBehaviour behaviour && !behaviour.isDestroyed && behaviour.awakeCalled)
					{
						CallMessage(behaviour, ScriptMessage.OnDestroy);
					}
				}
			}
			Transform parent = go.transformField.parentField;
			if (parent != null)
			{
				RemoveReference(parent.children, go.transformField);
				go.transformField.parentField = null;
			}
			foreach (GameObject node in subtree)
			{
				node.isDestroyed = true;
				foreach (Component component in node.components)
				{
					component.isDestroyed = true;
					if (component is MonoBehaviour behaviour)
					{
						CancelInvoke(behaviour, null);
					}
				}
			}
		}

		static void CollectSubtree(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform child in go.transformField.children)
			{
				CollectSubtree(child.gameObjectField, result);
			}
		}

		// ----- the frame -----

		static void CallAll(ScriptMessage message, bool needsStarted)
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (behaviour.isDestroyed || !behaviour.enableCalled || (needsStarted && !behaviour.startCalled) || !behaviour.isActiveAndEnabled)
				{
					continue;
				}
				CallMessage(behaviour, message);
			}
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (!behaviour.startCalled && !behaviour.isDestroyed && behaviour.enableCalled && behaviour.isActiveAndEnabled)
				{
					behaviour.startCalled = true;
					CallMessage(behaviour, ScriptMessage.Start);
				}
			}
		}

		internal static void RunFrame()
		{
			gameObjects.RemoveAll(g => g.isDestroyed);
			behaviours.RemoveAll(b => b.isDestroyed);
			Time.BeginFrame();
			Input.BeginFrame();
			SceneManager.RunPendingLoads();

			phase = LoopPhase.Start;
			RunStarts();

			phase = LoopPhase.Fixed;
			while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue + 1e-6 && Time.fixedDeltaTime > 0f)
			{
				Time.fixedTimeValue += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				CallAll(ScriptMessage.FixedUpdate, true);
				ResumeCoroutines(LoopPhase.Fixed);
				Time.inFixedStep = false;
			}

			phase = LoopPhase.Update;
			RunStarts();
			CallAll(ScriptMessage.Update, true);
			ResumeCoroutines(LoopPhase.Update);
			RunInvokes();

			phase = LoopPhase.Late;
			CallAll(ScriptMessage.LateUpdate, true);

			phase = LoopPhase.EndOfFrame;
			ResumeCoroutines(LoopPhase.EndOfFrame);
			RunDestroys();
			phase = LoopPhase.Idle;
			if (Application.quitRequested && !Application.quitDone)
			{
				Application.quitDone = true;
				CallApplicationQuit();
				Application.RaiseQuitting();
			}
		}

		internal static void CallApplicationQuit()
		{
			foreach (MonoBehaviour behaviour in behaviours.ToArray())
			{
				if (!behaviour.isDestroyed && behaviour.awakeCalled)
				{
					CallMessage(behaviour, ScriptMessage.OnApplicationQuit);
				}
			}
		}

		// Destroys every object of the scenes being replaced (single-mode scene load).
		internal static void DestroySceneObjects(Predicate<int> sceneMatch)
		{
			foreach (GameObject go in LiveGameObjects())
			{
				if (!go.isDestroyed && go.transformField.parentField == null && sceneMatch(go.sceneHandle))
				{
					DestroyNow(go);
				}
			}
		}

		internal static void Reset()
		{
			foreach (GameObject go in LiveGameObjects())
			{
				if (go.transformField.parentField == null)
				{
					DestroyNow(go);
				}
			}
			gameObjects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroys.Clear();
			phase = LoopPhase.Idle;
		}
	}
}
