/*
 * A wardrobe on the raft. Looking at it shows the "open" prompt; Interact opens the wardrobe menu
 * (where the local player picks an outfit) and makes this the open wardrobe, so the menu closes
 * it again when the player walks away or dies.
 */
using UnityEngine;

public class Block_Wardrobe : Block, IRaycastable
{
	private CanvasHelper canvas;

	public void OnIsRayed()
	{
		if (canvas == null)
		{
			canvas = ComponentManager<CanvasHelper>.Value;
		}
		if (CanvasHelper.ActiveMenu != MenuType.None || PlayerItemManager.IsBusy || !canvas.CanOpenMenu || !Helper.LocalPlayerIsWithinDistance(transform.position, Player.UseDistance))
		{
			canvas.displayTextManager.HideDisplayTexts();
			return;
		}
		canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
		if (MyInput.GetButtonDown("Interact"))
		{
			canvas.displayTextManager.HideDisplayTexts();
			Open();
		}
	}

	public void OnRayEnter()
	{
	}

	public void OnRayExit()
	{
		if (canvas != null && canvas.displayTextManager != null)
		{
			canvas.displayTextManager.HideDisplayTexts();
		}
	}

	private void Open()
	{
		if (!canvas.OpenMenuCloseOther(MenuType.Wardrobe))
		{
			return;
		}
		WardrobeMenu menu = FindObjectOfType<WardrobeMenu>();
		if (menu != null)
		{
			WardrobeMenu.wardrobeOpened = this;
			menu.MenuOpen();
		}
	}

	public void Close()
	{
		if (canvas == null)
		{
			canvas = ComponentManager<CanvasHelper>.Value;
		}
		if (canvas != null && CanvasHelper.ActiveMenu == MenuType.Wardrobe)
		{
			canvas.CloseMenu(MenuType.Wardrobe);
		}
	}
}
