/*
 * The build menu of the hammer: remembers the last block chosen (lastSelectedBuildabe; the block
 * creator builds foundations until one is chosen) and hands a chosen block to the block creator.
 */
using UnityEngine;

public class BuildMenu : MonoBehaviour
{
	[HideInInspector]
	public Item_Base lastSelectedBuildabe;

	private BlockCreator blockCreator;
	private CanvasHelper canvas;

	private void Awake()
	{
		ComponentManager<BuildMenu>.Value = this;
	}

	public void Initialize(BlockCreator blockCreator)
	{
		this.blockCreator = blockCreator;
		canvas = ComponentManager<CanvasHelper>.Value;
	}

	public void SelectBlock(Item_Base buildableItem)
	{
		if (buildableItem == null)
		{
			return;
		}
		lastSelectedBuildabe = buildableItem;
		if (blockCreator != null)
		{
			blockCreator.SetBlockTypeToBuild(buildableItem);
		}
	}

	public void OnHammerDeselect()
	{
		if (canvas != null && CanvasHelper.ActiveMenu == MenuType.BuildMenu)
		{
			canvas.CloseMenu(MenuType.BuildMenu);
		}
	}
}
