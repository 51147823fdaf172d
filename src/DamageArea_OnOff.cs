/*
 * Ties a set of hit-once areas to an Intervaller. Each activation or deactivation switches every
 * area and empties its player list and hit record, so in the next active phase everyone can be
 * hurt again.
 */
using UnityEngine;

public class DamageArea_OnOff : MonoBehaviour
{
	[HideInInspector]
	public bool useWaterTimer = true;

	public DamageArea_DamageOnce[] areas;

	public Intervaller intervaller;

	private void Awake()
	{
		// Without an Intervaller, nothing is subscribed and the areas never toggle.
		if (intervaller == null)
		{
			Debug.Log("Intervaller Is Null, assign it", gameObject);
			return;
		}
		intervaller.OnIntervalActivate += Activate;
		intervaller.OnIntervalDeactivate += Disable;
	}

	private void Activate()
	{
		SetAreasActive(value: true);
	}

	private void Disable()
	{
		SetAreasActive(value: false);
	}

	private void SetAreasActive(bool value)
	{
		DamageArea_DamageOnce[] array = areas;
		foreach (DamageArea_DamageOnce obj in array)
		{
			obj.SetAreaActive(value);
			obj.ClearEntitiesFromArea();
			obj.ClearAffectedEnemiesFromArea();
		}
	}
}
