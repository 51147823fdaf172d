/*
 * Forces a region manager refresh whenever either assigned trigger box fires.
 */
using UnityEngine;

public class TriggerForcedRegionUpdate : MonoBehaviour
{
	private void Start()
	{
		// Removing first keeps ForceUpdate from being attached twice to the same action.
		this.enterAction.OnTriggerAction -= this.ForceUpdate;
		this.exitAction.OnTriggerAction -= this.ForceUpdate;
		this.enterAction.OnTriggerAction += this.ForceUpdate;
		this.exitAction.OnTriggerAction += this.ForceUpdate;
	}

	private void ForceUpdate(Collider collider)
	{
		RegionManager.ForceUpdate();
	}

	[SerializeField]
	private TriggerBoxAction enterAction;

	[SerializeField]
	private TriggerBoxAction exitAction;
}
