/*
 * Gives callers a shared MonoBehaviour to run coroutines on, found by search if no instance has
 * claimed itself in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CoroutineManager : MonoBehaviour {
	
	static CoroutineManager singleton;

	public static CoroutineManager Singleton {
		get {
			if (singleton == null) {
				singleton = FindObjectOfType<CoroutineManager>();
			}
			return singleton;
		}
	}

	static bool initialized = false;

	void Awake() {
		if (initialized) {
			return;
		} 

		initialized = true;
		singleton = this;
	}

	/// <summary>
	/// Returns null and starts nothing while the host object is inactive.
	/// </summary>
	public Coroutine AddCoroutine(IEnumerator routine) {
		if (gameObject.activeInHierarchy) {
			return StartCoroutine(routine);
		}
		return null;
	}
}
