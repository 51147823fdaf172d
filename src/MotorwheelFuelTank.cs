using System;
using UnityEngine;

/// <summary>
/// The motor wheel's fuel tank: a Tank with a gauge. The gauge shows the fill level and raises
/// OnGaugeUpdateAction each time the level crosses one of its steps, so the host can send the
/// amount to the clients now and then instead of every frame.
/// </summary>
public class MotorwheelFuelTank : Tank
{
	[Serializable]
	public class FuelGauge
	{
		public Gauge gauge;
		[Range(0.01f, 1f)]
		public float updateStep = 0.05f;
		public Action OnGaugeUpdateAction;
		private int lastStep = -1;

		public void UpdateGauge(float normalizedAmount)
		{
			if (gauge != null)
			{
				gauge.MapToGaugeTargetAngle(normalizedAmount);
			}
			int step = Mathf.FloorToInt(normalizedAmount / updateStep);
			if (step != lastStep)
			{
				lastStep = step;
				OnGaugeUpdateAction?.Invoke();
			}
		}
	}

	public FuelGauge tankGauge = new FuelGauge();

	protected override void Awake()
	{
		base.Awake();
		OnTankAmountChange += () => tankGauge.UpdateGauge(NormalizedTankAmount);
	}
}
