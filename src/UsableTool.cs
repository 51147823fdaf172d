/*
 * Base of the hand tools (melee weapons, binoculars, paint brush, paddle, detail plank). The item
 * system sends OnSelect, OnDeSelect and OnUse to the tool's object (see UseItemController); they
 * reach the tool's OnToolSelect, OnToolDeSelect and OnToolUse. Update returns whether the tool may
 * act this frame: only for the local player and with no menu open.
 */
using UnityEngine;

public class UsableTool : MonoBehaviour
{
	protected Network_Player playerNetwork;
	protected PlayerAnimator playerAnimator;

	protected virtual void Start()
	{
		playerNetwork = GetComponentInParent<Network_Player>();
		if (playerNetwork != null)
		{
			playerAnimator = playerNetwork.Animator;
		}
	}

	protected virtual bool Update()
	{
		return playerNetwork != null && playerNetwork.IsLocalPlayer && CanvasHelper.ActiveMenu == MenuType.None;
	}

	public void OnSelect()
	{
		OnToolSelect();
	}

	public void OnDeSelect()
	{
		OnToolDeSelect();
	}

	public void OnUse()
	{
		OnToolUse();
	}

	protected virtual void OnToolSelect()
	{
	}

	protected virtual void OnToolDeSelect()
	{
	}

	protected virtual void OnToolUse()
	{
	}
}
