/*
 * Stands in for a group of LightSingularityExternal lights with one merged Light. It keeps a list
 * of externals, sizes its range from the furthest external plus the count, raises intensity with
 * the count, and can move to the externals' average position. The LightSingularityManager, fetched
 * on enable and start, removes emptied singularities and builds new ones from externals that drift
 * out of range or view. Merging takes another singularity's externals and asks the manager to
 * remove that singularity.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightSingularity : MonoBehaviour
{
	private List<LightSingularityExternal> externals = new List<LightSingularityExternal>();

	private LightSingularityManager lightManager;

	private LightSingularityExternal currentFurthestExternal;

	public float maxIntensity = 3.5f;

	public float maxRange = 120f;

	public float currentIntensity;

	[SerializeField]
	private Light lightComponent;

	public Light LightComponent
	{
		get
		{
			return lightComponent;
		}
		set
		{
			lightComponent = value;
			// The setter also enables the newly assigned light.
			SetLightActive(LightComponent, value);
		}
	}

	private void Awake()
	{
		lightComponent = GetComponent<Light>();
		if (lightComponent == null)
		{
			Debug.LogError("Something is le wrong");
		}
	}

	private void OnEnable()
	{
		lightManager = ComponentManager<LightSingularityManager>.Value;
	}

	private void Start()
	{
		lightManager = ComponentManager<LightSingularityManager>.Value;
		currentIntensity = LightComponent.intensity;
	}

	public List<LightSingularityExternal> GetExternals()
	{
		return externals;
	}

	public void AddExternalToExternalList(LightSingularityExternal p_external)
	{
		// Duplicates are ignored, so each external is listed once.
		if (!externals.Contains(p_external))
		{
			externals.Add(p_external);
		}
	}

	public void RemoveExternalFromList(LightSingularityExternal p_external)
	{
		externals.Remove(p_external);
	}

	private void SetLightActive(Light p_light, bool p_value)
	{
		p_light.enabled = p_value;
	}

	public void ModifyLightRange(float range)
	{
		// The range grows by the given amount but never past maxRange; a negative amount shrinks
		// it with no lower limit.
		LightComponent.range += range;
		if (LightComponent.range > maxRange)
		{
			LightComponent.range = maxRange;
		}
	}

	public void SetLightRange(float p_range)
	{
		if (p_range > maxRange)
		{
			p_range = maxRange;
		}
		LightComponent.range = p_range;
	}

	public float GetDistanceToFurthestAwayExternal()
	{
		if ((bool)currentFurthestExternal)
		{
			return Vector3.Distance(currentFurthestExternal.transform.position, base.transform.position);
		}
		return 0f;
	}

	/// <summary>
	/// Only a strictly greater distance replaces the current furthest. If the list is empty or
	/// holds only nulls, the previously cached external is kept.
	/// </summary>
	public void UpdateFurthestExternalInfo()
	{
		float num = 0f;
		for (int i = 0; i < externals.Count; i++)
		{
			if (!(externals[i] != null))
			{
				continue;
			}
			float num2 = Vector3.Distance(externals[i].transform.position, base.transform.position);
			if (num2 > num)
			{
				num = num2;
				currentFurthestExternal = externals[i];
			}
		}
	}

	public void MergeWithOtherSingularity(LightSingularity p_other)
	{
		// The merged singularity moves to the midpoint; for example, (0,0,0) and (4,0,2) give
		// (2,0,1).
		Vector3 vector = (p_other.transform.position + base.transform.position) / 2f;
		base.transform.position = vector;
		for (int i = 0; i < p_other.externals.Count; i++)
		{
			if (!externals.Contains(p_other.externals[i]))
			{
				externals.Add(p_other.externals[i]);
			}
		}
		// Externals are repointed before the other list is cleared, because clearing first would
		// leave nothing to repoint.
		p_other.ChangeExternalsSingularity(this);
		p_other.externals.Clear();
		lightManager.RemoveLightSingularity(p_other);
		UpdateLightRangeToProper();
		UpdateLightIntensity();
	}

	public void RemoveNullExternalsCheck()
	{
		// Iterates backwards so RemoveAt does not skip the entry after a removed one.
		for (int num = externals.Count - 1; num >= 0; num--)
		{
			if (externals[num] == null)
			{
				externals.RemoveAt(num);
			}
		}
		if (externals.Count <= 0)
		{
			// A singularity left with no externals asks the manager to remove it.
			lightManager.RemoveLightSingularity(this);
		}
	}

	public void UpdateLightIntensity(float p_baseIntensity = 1.5f)
	{
		// For example, base 1.5 with 6 externals and a divisor of 4 gives 3.0, capped at
		// maxIntensity.
		float num = p_baseIntensity + (float)GetExternals().Count / lightManager.lightIntensityDividedByAmountMultiplier;
		if (num > maxIntensity)
		{
			num = maxIntensity;
		}
		currentIntensity = num;
		LightComponent.intensity = num;
	}

	public void UpdateLightRangeToProper(float p_baseLightRange = 6f)
	{
		// For example, base 6, a furthest external 10 away and 3 externals give a range of 19,
		// capped by maxRange.
		SetLightRange(p_baseLightRange + GetDistanceToFurthestAwayExternal() + (float)GetExternals().Count);
	}

	public void ChangeExternalsSingularity(LightSingularity p_new)
	{
		for (int i = 0; i < externals.Count; i++)
		{
			externals[i].SetAsPartOfSingularity(true, p_new);
		}
	}

	public void AverageOutSingularityPosition()
	{
		Vector3 vector = Vector3.zero;
		int num = 0;
		for (int i = 0; i < externals.Count; i++)
		{
			if (!(externals[i] == null))
			{
				LightSingularityExternal component = externals[i].GetComponent<LightSingularityExternal>();
				if ((bool)component.lightOffsetPosition)
				{
					vector += component.lightOffsetPosition.position;
					num++;
				}
			}
		}
		// Externals without an offset transform are skipped; if none are counted, the position
		// stays unchanged.
		if (num > 0)
		{
			base.transform.position = vector / num;
		}
	}

	private void OnDrawGizmos()
	{
		if (LightComponent.enabled)
		{
			Gizmos.color = new Color(255f, 255f, 255f, 0.015f);
			Gizmos.DrawSphere(base.transform.position, LightComponent.range / 2.5f);
		}
	}

	public void RecheckExternalConnection()
	{
		if (externals.Count < 1)
		{
			return;
		}
		List<GameObject> list = new List<GameObject>();
		List<GameObject> list2 = new List<GameObject>();
		for (int i = 0; i < externals.Count; i++)
		{
			// Externals within merge range and in view stay. The rest are detached from this
			// singularity and handed to the manager to form a new one.
			if (lightManager.AreLightsInRangeAndInView(LightComponent.transform, externals[i].lightOffsetPosition, lightManager.singularityMergeRange))
			{
				list.Add(externals[i].gameObject);
				continue;
			}
			list2.Add(externals[i].gameObject);
		}
		for (int j = 0; j < list2.Count; j++)
		{
			LightSingularityExternal component = list2[j].GetComponent<LightSingularityExternal>();
			component.MorphedLightSingularity.RemoveExternalFromList(component);
			component.MorphedLightSingularity = null;
		}
		lightManager.CreateNewSingularityFromMultiple(list2);
	}
}
