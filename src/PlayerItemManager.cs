/*
 * Holds the local player's selected item and decides when items may be used or switched. The
 * hotbar passes its choice to SelectUsable, which puts the item in the hands (UseItemController)
 * and sets the animation the item asks for. IsBusy is raised by whatever occupies the player
 * (sleeping, carrying, channeling, the notebook...); while it is set no item is used or switched.
 */
using UnityEngine;

public class PlayerItemManager : MonoBehaviour
{
	public static bool IsBusy;
	public static bool throwableAnchorBusy;

	public UseItemController useItemController = new UseItemController();

	private Network_Player playerNetwork;

	private void Awake()
	{
		playerNetwork = GetComponentInParent<Network_Player>();
		foreach (ItemModelConnection connection in useItemController.handModels)
		{
			if (connection.model != null)
			{
				connection.model.SetActive(false);
			}
		}
	}

	private void Update()
	{
		if (playerNetwork == null || !playerNetwork.IsLocalPlayer)
		{
			return;
		}
		useItemController.Update(!IsBusy && CanvasHelper.ActiveMenu == MenuType.None);
	}

	public bool CanSwitch()
	{
		return !IsBusy && !throwableAnchorBusy;
	}

	public void SelectUsable(Item_Base item)
	{
		useItemController.SelectItem(item);
		if (playerNetwork != null && playerNetwork.Animator != null)
		{
			PlayerAnimation animation = item != null ? item.settings_usable.AnimationOnSelect : PlayerAnimation.Index_0_Idle;
			playerNetwork.Animator.SetAnimation(animation == PlayerAnimation.None ? PlayerAnimation.Index_0_Idle : animation);
		}
	}

	/// <summary>
	/// Puts the item away; the hotbar selects it again when the player is free.
	/// </summary>
	public void HideItemInHand()
	{
		SelectUsable(null);
	}

	/// <summary>
	/// Whether the local player is still occupied by something that keeps them busy.
	/// </summary>
	public static bool ShouldItBeBusy()
	{
		Network_Player player = ComponentManager<Network_Player>.Value;
		if (player == null)
		{
			return false;
		}
		return player.BedComponent.Sleeping || player.CarryingComponent.IsCarrying || player.PlayerNetworkManager.IsAttached;
	}
}
