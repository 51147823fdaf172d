/*
 * Periodic world update carrying water time, sky hour and water profile weights, each multiplied
 * by 100 and truncated to ints. Network_Host builds one per update and reads it back through
 * WaterTime, TimeOfDay and GetWaterWeightList, which undo the scaling.
 */
using System;
using System.Collections.Generic;
using UnityEngine.AzureSky;

[global::System.Serializable]
public class Message_WorldInfo_Update : Message_NetworkBehaviour
{
	public float WaterTime
	{
		get
		{
			return (float)this.w / 100f;
		}
		set
		{
			this.w = (int)(value * 100f);
		}
	}

	public float TimeOfDay
	{
		get
		{
			return (float)this.ti / 100f;
		}
		set
		{
			this.ti = (int)(value * 100f);
		}
	}

	public Message_WorldInfo_Update(Messages type, MonoBehaviour_Network behaviour, Network_Water water, AzureSkyController skyController, WaterRoughnessManager waterRougnessManager) : base(type, behaviour)
	{
		this.WaterTime = water.WaterTime;
		this.TimeOfDay = skyController.timeOfDay.hour;
		this.SetWaterWeights(waterRougnessManager.WaterProfileWeights.ToArray());
	}

	public float[] GetWaterWeight()
	{
		if (this.k.ContainsItems())
		{
			float[] array = new float[this.k.Length];
			for (int i = 0; i < array.Length; i++)
			{
				// Undoes the ×100 scaling, so a stored 37 comes back as 0.37.
				array[i] = (float)(this.k[i] / 100f);
			}
			return array;
		}
		return null;
	}

	public List<float> GetWaterWeightList()
	{
		if (this.k.ContainsItems())
		{
			// The same cache list is cleared and refilled on every call, so a list returned
			// earlier changes when this method runs again.
			this.kWaterWeightsCache.Clear();
			for (int i = 0; i < this.k.Length; i++)
			{
				this.kWaterWeightsCache.Add(this.k[i] / 100f);
			}
			return this.kWaterWeightsCache;
		}
		return null;
	}

	public void SetWaterWeights(float[] weights)
	{
		this.k = new int[weights.Length];
		for (int i = 0; i < weights.Length; i++)
		{
			this.k[i] = (int)(weights[i] * 100f);
		}
	}

	public int w;

	public int ti;

	public int[] k;

	public List<float> kWaterWeightsCache = new List<float>();
}
