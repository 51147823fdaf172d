/*
 * Keeps a looping radio broadcast in step with the shared water clock. The broadcast position is
 * the water time modulo the clip length, so peers with the same water time hear the same point.
 */
using UnityEngine;

public class RadioStation : MonoBehaviour
{
	public int GetRadioStationTime
	{
		get
		{
			// Converted to milliseconds. With WaterTime 1000 s and a 683 s clip, 1000 % 683 = 317
			// s, which gives 317000.
			return (int)(this.CalculateRadioTimeWithWater(this.water.WaterTime) * 1000f);
		}
	}

	private void Awake()
	{
		ComponentManager<RadioStation>.Value = this;
	}

	private void Start()
	{
		if (this.water == null)
		{
			this.water = ComponentManager<Network_Water>.Value;
		}
		this.eventRef_radioTransmitter.Play();
	}

	private void FixedUpdate()
	{
		float num = this.CalculateRadioTimeWithWater(this.water.WaterTime);
		// Resyncs only on a forward jump larger than maxDifference within one fixed step. The drop
		// when the modulo wraps back toward 0 does not trigger a seek.
		if (num > this.currentCalculatedRadioTime && Mathf.Abs(num - this.currentCalculatedRadioTime) > this.maxDifference)
		{
			this.SyncRadioTimeToWaterTime();
		}
		this.currentCalculatedRadioTime = num;
	}

	private void OnDestroy()
	{
		this.eventRef_radioTransmitter.Stop();
	}

	private float GetRadioTimeProgress()
	{
		int num = 0;
		this.eventRef_radioTransmitter.instance.getTimelinePosition(out num);
		return (float)(num / 1000);
	}

	private float CalculateRadioTimeWithWater(float waterTime)
	{
		return waterTime % this.radioClipLength;
	}

	private void SyncRadioTimeToWaterTime()
	{
		int timelinePosition = (int)(this.CalculateRadioTimeWithWater(this.water.WaterTime) * 1000f);
		this.eventRef_radioTransmitter.instance.setTimelinePosition(timelinePosition);
	}

	[SerializeField]
	public float radioClipLength = 683f;

	public FMODUnity.StudioEventEmitter eventRef_radioTransmitter;

	[SerializeField]
	private float maxDifference = 0.1f;

	private float currentCalculatedRadioTime;

	private Network_Water water;
}
