/*
 * A stat with a target: statTarget is where the value is heading (a meal raises the target at
 * once, the value follows over time) and what the UI's ghost bar shows. The target has the same
 * maximum as the stat and starts at its value.
 */
using UnityEngine;

public class Stat_Target : Stat
{
	public Stat statTarget;

	protected override void Awake()
	{
		if (statTarget == null)
		{
			statTarget = gameObject.AddComponent<Stat>();
		}
		base.Awake();
		statTarget.SetMaxValue(Max);
		statTarget.Value = Value;
	}
}
