/*
 * Switches groups of objects on or off by camera distance, using separate distance bands by day
 * and by night. Each band has a threshold: objects in enabledNear are active only while the camera
 * is closer than it, and objects in enabledFar only at or beyond it. Start fetches the sky
 * controller and camera and sets the night window from the bed manager's sleep times; Update
 * fetches them again if they are lost. OnDisable turns every listed object back on and hides the
 * billboard.
 */
using System;
using UnityEngine;
using UnityEngine.AzureSky;

public class ParticleSystemLOD : MonoBehaviour
{
	[Serializable]
	public struct LODState
	{
		public float distance;

		public GameObject[] enabledNear;

		public GameObject[] enabledFar;
	}

	private float nightTimeStart = 19.5f;

	private float nightTimeEnd = 4.5f;

	public LODState[] nightLODStates;

	public LODState[] dayLODStates;

	public GameObject Billboard;

	private float lastDistance;

	private AzureSkyController skyController;

	private Transform mainCameraTransform;

	private void Awake()
	{
	}

	private void OnDisable()
	{
		for (int i = 0; i < nightLODStates.Length; i++)
		{
			for (int j = 0; j < nightLODStates[i].enabledNear.Length; j++)
			{
				nightLODStates[i].enabledNear[j].SetActive(true);
			}
			for (int k = 0; k < nightLODStates[i].enabledFar.Length; k++)
			{
				nightLODStates[i].enabledFar[k].SetActive(true);
			}
		}
		for (int l = 0; l < dayLODStates.Length; l++)
		{
			for (int m = 0; m < dayLODStates[l].enabledNear.Length; m++)
			{
				dayLODStates[l].enabledNear[m].SetActive(true);
			}
			for (int n = 0; n < dayLODStates[l].enabledFar.Length; n++)
			{
				dayLODStates[l].enabledFar[n].SetActive(true);
			}
		}
		if (Billboard != null)
		{
			Billboard.SetActive(false);
		}
	}

	private void Start()
	{
		skyController = ComponentManager<AzureSkyController>.Value;
		mainCameraTransform = Camera.main.transform;
		BedManager value = ComponentManager<BedManager>.Value;
		if (value != null)
		{
			// Night starts one hour before sleeping is allowed and ends one hour after waking; for
			// example, a sleep time of 20 and a wake time of 6 make night any hour above 19 or
			// below 7.
			nightTimeStart = value.canSleepAfterTime - 1f;
			nightTimeEnd = value.wakeUpTime + 1f;
		}
	}

	public void OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.Unload)
		{
			// Cleared on unload so that Update looks them up again in the next scene.
			mainCameraTransform = null;
			skyController = null;
		}
	}

	private void Update()
	{
		if (!skyController)
		{
			skyController = ComponentManager<AzureSkyController>.Value;
		}
		if (mainCameraTransform == null)
		{
			Network_Player value = ComponentManager<Network_Player>.Value;
			if (value != null)
			{
				mainCameraTransform = value.Camera.transform;
			}
			// Nothing is measured on this frame; the first distance check happens on the next
			// Update.
			return;
		}
		float num = (base.transform.position - mainCameraTransform.position).magnitude;
		// Bands are applied again only when the distance has moved more than 0.5 units since the
		// last time they were applied.
		if (Mathf.Abs(num - lastDistance) > 0.5f)
		{
			lastDistance = num;
			// The night window wraps past midnight, hence the OR: with the defaults, hours 21 and
			// 3 are night and hour 12 is day.
			bool flag = skyController.timeOfDay.hour > nightTimeStart || skyController.timeOfDay.hour < nightTimeEnd;
			LODState[] array = null;
			array = ((!flag) ? dayLODStates : nightLODStates);
			for (int i = 0; i < array.Length; i++)
			{
				// Near and far are exact complements, so each band shows one set: with a threshold
				// of 30, a camera 40 units away enables enabledFar and disables enabledNear.
				bool flag2 = num < array[i].distance;
				bool flag3 = num >= array[i].distance;
				for (int j = 0; j < array[i].enabledNear.Length; j++)
				{
					// SetActive is called only when the state actually changes.
					if (array[i].enabledNear[j].activeSelf != flag2)
					{
						array[i].enabledNear[j].SetActive(flag2);
					}
				}
				for (int k = 0; k < array[i].enabledFar.Length; k++)
				{
					if (array[i].enabledFar[k].activeSelf != flag3)
					{
						array[i].enabledFar[k].SetActive(flag3);
					}
				}
			}
		}
	}
}
