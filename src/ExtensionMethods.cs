using System;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

/*
 * The game's extension methods: null-tolerant setters for Unity objects, collection checks, vector
 * and value helpers, and the FMOD calls that skip empty event paths and missing emitters.
 */
public static class ExtensionMethods
{
	#region Unity objects
	/// <summary>
	/// Sets the active state if the object exists and is not in it yet; true when it changed.
	/// </summary>
	public static bool SetActiveSafe(this GameObject gameObject, bool value)
	{
		if (gameObject == null || gameObject.activeSelf == value)
		{
			return false;
		}
		gameObject.SetActive(value);
		return true;
	}

	public static void SetEnabledSafe(this Behaviour behaviour, bool enabled)
	{
		if (behaviour != null && behaviour.enabled != enabled)
		{
			behaviour.enabled = enabled;
		}
	}

	/// <summary>
	/// Re-parents (keeping the world position) unless the parent is already the one; true when it changed.
	/// </summary>
	public static bool SetParentSafe(this Transform transform, Transform parent)
	{
		if (transform == null || transform.parent == parent)
		{
			return false;
		}
		transform.SetParent(parent, true);
		return true;
	}

	public static Transform FindChildRecursively(this Transform transform, string name)
	{
		foreach (Transform child in transform)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = child.FindChildRecursively(name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static bool ParentedToRaft(this Transform transform)
	{
		GameManager gameManager = SingletonGeneric<GameManager>.Singleton;
		return gameManager != null && gameManager.lockedPivot != null && transform.IsChildOf(gameManager.lockedPivot);
	}

	/// <summary>
	/// Puts the object on the layer of a one-layer mask (callers pass LayerMasks.MASK_X.value).
	/// </summary>
	public static void SetLayerSafe(this GameObject gameObject, int layerMask)
	{
		int layer = MaskToLayer(layerMask);
		if (gameObject != null && gameObject.layer != layer)
		{
			gameObject.layer = layer;
		}
	}

	public static void SetLayerRecursivly(this GameObject gameObject, int layerMask)
	{
		foreach (Transform child in gameObject.GetComponentsInChildren<Transform>(true))
		{
			child.gameObject.SetLayerSafe(layerMask);
		}
	}

	private static int MaskToLayer(int layerMask)
	{
		for (int layer = 0; layer < 32; layer++)
		{
			if ((layerMask & (1 << layer)) != 0)
			{
				return layer;
			}
		}
		return 0;
	}

	public static void FindChildrenByLayer(this Transform transform, ref List<Transform> children, LayerMask layerMask)
	{
		if (children == null)
		{
			children = new List<Transform>();
		}
		foreach (Transform child in transform.GetComponentsInChildren<Transform>(true))
		{
			if ((layerMask.value & (1 << child.gameObject.layer)) != 0)
			{
				children.AddUniqueOnly(child);
			}
		}
	}

	public static void GetComponentsInChildrenRecursively<T>(this Transform transform, ref List<T> components)
	{
		if (components == null)
		{
			components = new List<T>();
		}
		components.AddRange(transform.GetComponentsInChildren<T>(true));
	}

	public static Vector3 GetLocalPositionComparedToRoot(this Transform root, Transform child)
	{
		return root.InverseTransformPoint(child.position);
	}

	/// <summary>
	/// Lets go of the attached children carrying a T (sharks biting a bait), keeping them where they are.
	/// </summary>
	public static void UnparentChildrenOfComponentType<T>(this Transform transform) where T : Component
	{
		foreach (T component in transform.GetComponentsInChildren<T>(true))
		{
			if (component.transform != transform)
			{
				component.transform.SetParentSafe(null);
			}
		}
	}

	/// <summary>
	/// Unity's null check (a destroyed object counts as null), also for callers holding the object as an interface.
	/// </summary>
	public static bool IsNotNull(this UnityEngine.Object obj)
	{
		return obj != null;
	}

	/// <summary>
	/// Halts a navmesh agent where it stands, if it is on the navmesh (Unity throws otherwise).
	/// </summary>
	public static void StopSafe(this UnityEngine.AI.NavMeshAgent agent)
	{
		if (agent != null && agent.enabled && agent.isOnNavMesh)
		{
			agent.isStopped = true;
			agent.ResetPath();
		}
	}

	public static void ResumeSafe(this UnityEngine.AI.NavMeshAgent agent)
	{
		if (agent != null && agent.enabled && agent.isOnNavMesh)
		{
			agent.isStopped = false;
		}
	}

	public static void TurnOffSafe(this UnityEngine.AI.NavMeshAgent agent)
	{
		if (agent != null && agent.enabled)
		{
			agent.StopSafe();
			agent.enabled = false;
		}
	}

	public static void TurnOnSafe(this UnityEngine.AI.NavMeshAgent agent)
	{
		if (agent != null && !agent.enabled)
		{
			agent.enabled = true;
		}
	}

	/// <summary>
	/// Keeps the animator's parameters, which Unity resets when the object is disabled.
	/// </summary>
	public static void SaveAnimatorParameters(this Animator animator, ref AnimatorStorage storage)
	{
		storage = new AnimatorStorage(animator);
	}

	public static void LoadAnimatorParameters(this Animator animator, AnimatorStorage storage)
	{
		storage.ApplyTo(animator);
	}

	public static void PlaySafe(this ParticleSystem particleSystem)
	{
		if (particleSystem != null && !particleSystem.isPlaying)
		{
			particleSystem.Play();
		}
	}

	public static void StopSafe(this ParticleSystem particleSystem)
	{
		if (particleSystem != null && particleSystem.isPlaying)
		{
			particleSystem.Stop();
		}
	}
	#endregion

	#region Collections
	public static bool ContainsItems(this IEnumerable collection)
	{
		return collection != null && collection.GetEnumerator().MoveNext();
	}

	// The element type some callers name is not needed to tell whether there is any element.
	public static bool ContainsItems<T>(this IEnumerable collection)
	{
		return collection.ContainsItems();
	}

	/// <summary>
	/// Adds the item unless it is null or the list has it already; true when it was added.
	/// </summary>
	public static bool AddUniqueOnly<T>(this List<T> list, T item)
	{
		if (item == null || list.Contains(item))
		{
			return false;
		}
		list.Add(item);
		return true;
	}

	public static void AddRangeUniqueOnly<T>(this List<T> list, IEnumerable<T> items)
	{
		if (items == null)
		{
			return;
		}
		foreach (T item in items)
		{
			list.AddUniqueOnly(item);
		}
	}

	public static bool IsIndexWithinRange<T>(this IList<T> list, int index)
	{
		return list != null && index >= 0 && index < list.Count;
	}

	/// <summary>
	/// Calls every listener, so that one that throws does not keep the others from hearing the event.
	/// </summary>
	public static void CallSafe(this Action action)
	{
		if (action == null)
		{
			return;
		}
		foreach (Action listener in action.GetInvocationList())
		{
			try
			{
				listener();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
	#endregion

	#region Values
	/// <summary>
	/// Steps value by step and wraps it around inside min..maxInclusive.
	/// </summary>
	public static void IncrementCycle(ref int value, int step, int min, int maxInclusive)
	{
		int range = maxInclusive - min + 1;
		if (range <= 0)
		{
			value = min;
			return;
		}
		value = ((value - min + step) % range + range) % range + min;
	}

	public static float Remap(this float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		if (Mathf.Approximately(fromMin, fromMax))
		{
			return toMin;
		}
		return toMin + (value - fromMin) / (fromMax - fromMin) * (toMax - toMin);
	}

	public static Vector3 XZOnly(this Vector3 vector)
	{
		return new Vector3(vector.x, 0f, vector.z);
	}

	public static float DistanceXZ(this Vector3 a, Vector3 b)
	{
		return Vector3.Distance(a.XZOnly(), b.XZOnly());
	}

	public static bool IsNullOrEmpty(this string text)
	{
		return string.IsNullOrEmpty(text);
	}

	/// <summary>
	/// An FMOD event path is set.
	/// </summary>
	public static bool IsValid(this string eventRef)
	{
		return !string.IsNullOrEmpty(eventRef);
	}

	public static bool ContainsInvalidWindowsCharacter(this string text)
	{
		return text.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0 || text.IndexOfAny(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }) >= 0;
	}

	/// <summary>
	/// The key's name as the controls menu shows it: "Alpha1" as "1", "LeftShift" as "LShift".
	/// </summary>
	public static string ToShortString(this KeyCode key)
	{
		string name = key.ToString();
		if (name.StartsWith("Alpha"))
		{
			return name.Substring("Alpha".Length);
		}
		if (name.StartsWith("Keypad"))
		{
			return "Num" + name.Substring("Keypad".Length);
		}
		if (name.StartsWith("Left"))
		{
			return "L" + name.Substring("Left".Length);
		}
		if (name.StartsWith("Right"))
		{
			return "R" + name.Substring("Right".Length);
		}
		if (name.StartsWith("Mouse"))
		{
			return "M" + name.Substring("Mouse".Length);
		}
		return name;
	}
	#endregion

	#region FMOD
	extension(RuntimeManager)
	{
		public static void PlayOneShotSafe(string eventRef, Vector3 position)
		{
			if (eventRef.IsValid())
			{
				RuntimeManager.PlayOneShot(eventRef, position);
			}
		}

		public static void PlayOneShotAttachedSafe(string eventRef, GameObject gameObject)
		{
			if (eventRef.IsValid() && gameObject != null)
			{
				RuntimeManager.PlayOneShotAttached(eventRef, gameObject);
			}
		}

		/// <summary>
		/// Plays an event once at a position with one parameter set before it starts.
		/// </summary>
		public static void PlayOneShot(string eventRef, string paramName, float paramValue, Vector3 position)
		{
			EventInstance instance = RuntimeManager.CreateInstance(eventRef);
			instance.setParameterByName(paramName, paramValue);
			instance.set3DAttributes(position.To3DAttributes());
			instance.start();
			instance.release();
		}

		/// <summary>
		/// Makes the instance follow a point at a world-space offset from the transform; each transform
		/// keeps one such point, moved to the latest offset.
		/// </summary>
		public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Vector3 offset, bool nonRigidbodyVelocity)
		{
			Transform point = transform.Find("SoundAttachPoint");
			if (point == null)
			{
				point = new GameObject("SoundAttachPoint").transform;
				point.SetParent(transform, false);
			}
			point.position = transform.position + offset;
			RuntimeManager.AttachInstanceToGameObject(instance, point, nonRigidbodyVelocity);
		}
	}

	/// <summary>
	/// Starts the emitter unless it is missing, has no event or is already playing.
	/// </summary>
	public static void PlaySafe(this StudioEventEmitter emitter)
	{
		if (emitter != null && emitter.Event.IsValid() && !emitter.IsPlaying())
		{
			emitter.Play();
		}
	}

	public static void StopSafe(this StudioEventEmitter emitter)
	{
		if (emitter != null && emitter.IsPlaying())
		{
			emitter.Stop();
		}
	}

	/// <summary>
	/// Lets a sustained event play out its ending (the cue) instead of cutting it.
	/// </summary>
	public static void TriggerQue(this StudioEventEmitter emitter)
	{
		if (emitter != null && emitter.instance.isValid())
		{
			emitter.instance.triggerCue();
		}
	}

	public static float GetParameter(this StudioEventEmitter emitter, string name)
	{
		float value = 0f;
		if (emitter != null && emitter.instance.isValid())
		{
			emitter.instance.getParameterByName(name, out value);
		}
		return value;
	}

	/// <summary>
	/// Stops and releases the instance and clears the caller's handle.
	/// </summary>
	public static void stopReleaseClear(ref this EventInstance instance, STOP_MODE stopMode = STOP_MODE.ALLOWFADEOUT)
	{
		if (instance.isValid())
		{
			instance.stop(stopMode);
			instance.release();
		}
		instance.clearHandle();
	}
	#endregion
}
