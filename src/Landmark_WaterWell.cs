/*
 * Keeps a well's water visuals in step with a networked fill counter. Each increment pushes the
 * counter's normalized amount to every fill container, hides the water collision collider once the
 * well is full, and enables the in-water pickup collider above 0.8. Increment network messages are
 * handed to the counter, and other messages go to the base class.
 */
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

public class Landmark_WaterWell : MonoBehaviour_ID_Network
{
	[SerializeField]
	private Collider waterCollisionCollider;

	public FillCounter fillCounter;

	public List<FillContainerComponent> fillContainers;

	public Collider pickupInWaterCollider;

	private void Start()
	{
		fillCounter.OnIncrement += UpdateContainerFill;
		// Applies the current amount at once, so a well that starts part-filled shows matching
		// visuals.
		UpdateContainerFill();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		fillCounter.OnIncrement -= UpdateContainerFill;
	}

	private void UpdateContainerFill()
	{
		if (fillContainers == null || !fillContainers.ContainsItems())
		{
			return;
		}
		bool flag = false;
		foreach (FillContainerComponent fillContainer in fillContainers)
		{
			// The flag is set at an amount of 1 or more. For example, 1.0 hides the collider while
			// 0.99 keeps it.
			if (!flag && fillCounter.NormalizedAmount >= 1f)
			{
				flag = true;
			}
			fillContainer.SetNormalizedValue(fillCounter.NormalizedAmount, instant: false);
		}
		if ((bool)waterCollisionCollider)
		{
			waterCollisionCollider.gameObject.SetActiveSafe(!flag);
		}
		HandleIfPickupInWaterShouldBeEnabled();
	}

	public void HandleIfPickupInWaterShouldBeEnabled()
	{
		if (fillCounter.NormalizedAmount > 0.8f && (bool)pickupInWaterCollider)
		{
			pickupInWaterCollider.enabled = true;
		}
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type == Messages.Increment && (msg as Message_Network_Increment) != null)
		{
			return fillCounter.OnCounterModified(msg as Message_Network_Increment);
		}
		return base.Deserialize(msg, remoteID);
	}
}
