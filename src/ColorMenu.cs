/*
 * Runs the paint menu: a primary and a secondary ColorPicker, pattern buttons built from the
 * "Patterns" resources, a row of recently used combinations and five paint counters.
 * RefreshPaintCost turns the current selection into currentPaintCost, both the cost list and
 * per-paint totals, which HasEnoughMaterialsToPaint compares with the local player's inventory.
 * The cost is recomputed when either picker changes, when two-color mode is toggled and when the
 * paint menu opens. The static UseTwoColors flag is reset by any scene event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ColorMenu : MonoBehaviour, SceneEventInterface
{
	/// <summary>
	/// Static, so every instance shares it; RefreshPaintCost reads it to choose single or combined
	/// costs.
	/// </summary>
	public static bool UseTwoColors;

	public CostCollection cursorCostCollection;

	public ColorPicker primaryColorPicker;

	public ColorPicker secondaryColorPicker;

	[SerializeField]
	private PatternButton patternButtonPrefab;

	[SerializeField]
	private RectTransform patternButtonParent;

	[SerializeField]
	private Image secondaryButtonImage;

	[SerializeField]
	private Sprite greenButton;

	[SerializeField]
	private Sprite redButton;

	[SerializeField]
	private CanvasGroup canvasGroupSecondary;

	[SerializeField]
	[Range(0f, 1f)]
	private float disabledAlpha;

	[SerializeField]
	private List<PrevColorButton> prevColorButtons;

	[HideInInspector]
	public CurrentPaintCost currentPaintCost;

	[SerializeField]
	private Item_Base item_redPaint;

	[SerializeField]
	private Item_Base item_bluePaint;

	[SerializeField]
	private Item_Base item_yellowPaint;

	[SerializeField]
	private Item_Base item_whitePaint;

	[SerializeField]
	private Item_Base item_blackPaint;

	[SerializeField]
	private ColorCounter redCounter;

	[SerializeField]
	private ColorCounter blueCounter;

	[SerializeField]
	private ColorCounter yellowCounter;

	[SerializeField]
	private ColorCounter whiteCounter;

	[SerializeField]
	private ColorCounter blackCounter;

	/// <summary>
	/// Static, so the pattern assets load once and are reused by later instances.
	/// </summary>
	private static SO_Pattern[] patterns;

	private List<PatternButton> patternButtons = new List<PatternButton>();

	private Network_Player localPlayer;

	private void Awake()
	{
		ComponentManager<ColorMenu>.Value = this;
		// Every Awake still builds its own set of buttons from the shared array.
		if (patterns == null)
		{
			patterns = Resources.LoadAll<SO_Pattern>("Patterns");
		}
		if (patterns == null)
		{
			return;
		}
		for (int i = 0; i < patterns.Length; i++)
		{
			PatternButton patternButton = Object.Instantiate(patternButtonPrefab, patternButtonParent);
			patternButton.AttachPattern(patterns[i]);
			patternButton.SetSelectedState(state: false);
			// The first pattern starts as the selected one.
			if (i == 0)
			{
				PatternButton.CurrentButton = patternButton;
				patternButton.SetSelectedState(state: true);
			}
			patternButtons.Add(patternButton);
		}
	}

	private void Start()
	{
		// Each color pick from either picker recomputes the cost.
		primaryColorPicker.OnPickColor += RefreshPaintCost;
		secondaryColorPicker.OnPickColor += RefreshPaintCost;
		// All counters start in the zero-cost, faded state.
		redCounter.Select(0, 0);
		blueCounter.Select(0, 0);
		yellowCounter.Select(0, 0);
		whiteCounter.Select(0, 0);
		blackCounter.Select(0, 0);
		// The player may not exist yet; the methods below fetch it again when it is null.
		localPlayer = ComponentManager<Network_Player>.Value;
		CanvasHelper.MenuOpenEvent += OnMenuOpen;
	}

	private void OnDestroy()
	{
		CanvasHelper.MenuOpenEvent -= OnMenuOpen;
	}

	private void OnMenuOpen(MenuType type)
	{
		if (type == MenuType.PaintMenu)
		{
			RefreshPaintCost();
		}
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		UseTwoColors = false;
	}

	public void Button_Secondary()
	{
		// The secondary picker only takes clicks and shows at full alpha while two-color mode is
		// on.
		UseTwoColors = !UseTwoColors;
		secondaryButtonImage.sprite = (UseTwoColors ? greenButton : redButton);
		canvasGroupSecondary.alpha = (UseTwoColors ? 1f : disabledAlpha);
		canvasGroupSecondary.blocksRaycasts = UseTwoColors;
		RefreshPaintCost();
	}

	public void Button_SwapColors()
	{
		// The primary value is cached before it is overwritten. Each SelectButtonFromColor call
		// raises OnPickColor, so the cost is recomputed.
		SO_ColorValue selectedColorValue = primaryColorPicker.SelectedColorValue;
		primaryColorPicker.SelectButtonFromColor(secondaryColorPicker.SelectedColorValue);
		secondaryColorPicker.SelectButtonFromColor(selectedColorValue);
	}

	public void Button_PrevColorPick(PrevColorButton prevColorButton)
	{
		// Slots with no stored colors are ignored; if no pattern button matches, the current
		// pattern stays selected.
		if (!(prevColorButton.primaryColor == null) && !(prevColorButton.secondaryColor == null))
		{
			primaryColorPicker.SelectButtonFromColor(prevColorButton.primaryColor);
			secondaryColorPicker.SelectButtonFromColor(prevColorButton.secondaryColor);
			foreach (PatternButton patternButton in patternButtons)
			{
				if ((bool)patternButton && patternButton.pattern == prevColorButton.pattern)
				{
					patternButton.OnClick();
					break;
				}
			}
		}
	}

	/// <summary>
	/// Records a used combination in the history row, reusing buttons in rotation.
	/// </summary>
	public void OnPaintbrushPaint(SO_ColorValue primary, SO_ColorValue secondary, uint patternIndex)
	{
		if (prevColorButtons == null)
		{
			prevColorButtons = new List<PrevColorButton>();
		}
		// A combination whose two colors both have uniqueColorIndex 0 is not recorded.
		if (primary != null && primary.uniqueColorIndex == 0 && secondary != null && secondary.uniqueColorIndex == 0)
		{
			return;
		}
		SO_Pattern patternFromIndex = GetPatternFromIndex(patternIndex);
		// A combination already in the row is not added again.
		foreach (PrevColorButton prevColorButton in prevColorButtons)
		{
			if (prevColorButton.primaryColor == primary && prevColorButton.secondaryColor == secondary && prevColorButton.pattern == patternFromIndex)
			{
				return;
			}
		}
		// The list runs from oldest to newest: the oldest button moves to the end of the list and
		// to the front of the layout. This needs at least one button in prevColorButtons.
		PrevColorButton prevColorButton2 = prevColorButtons[0];
		prevColorButtons.Remove(prevColorButton2);
		prevColorButtons.Add(prevColorButton2);
		prevColorButton2.SetColors(primary, secondary, patternFromIndex);
		prevColorButton2.transform.SetAsFirstSibling();
	}

	/// <summary>
	/// Compares inventory against the totals from the last RefreshPaintCost; false without a player
	/// or inventory, true under god mode.
	/// </summary>
	public bool HasEnoughMaterialsToPaint()
	{
		if (localPlayer == null)
		{
			localPlayer = ComponentManager<Network_Player>.Value;
		}
		if (localPlayer == null || localPlayer.Inventory == null)
		{
			return false;
		}
		if (Cheat.UseGodMode)
		{
			return true;
		}
		bool result = true;
		if (localPlayer.Inventory.GetItemCount(item_redPaint) < currentPaintCost.redCost || localPlayer.Inventory.GetItemCount(item_bluePaint) < currentPaintCost.blueCost || localPlayer.Inventory.GetItemCount(item_yellowPaint) < currentPaintCost.yellowCost || localPlayer.Inventory.GetItemCount(item_whitePaint) < currentPaintCost.whiteCost || localPlayer.Inventory.GetItemCount(item_blackPaint) < currentPaintCost.blackCost)
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Linear search that skips destroyed buttons; returns null when no pattern has the index.
	/// </summary>
	public SO_Pattern GetPatternFromIndex(uint uniquePatternIndex)
	{
		foreach (PatternButton patternButton in patternButtons)
		{
			if ((bool)patternButton && patternButton.pattern.uniquePatternIndex == uniquePatternIndex)
			{
				return patternButton.pattern;
			}
		}
		return null;
	}

	/// <summary>
	/// OnClick also updates the static PatternButton.CurrentButton.
	/// </summary>
	public void SelectPatternButtonFromIndex(uint uniquePatternIndex)
	{
		foreach (PatternButton patternButton in patternButtons)
		{
			if ((bool)patternButton && patternButton.pattern.uniquePatternIndex == uniquePatternIndex)
			{
				patternButton.OnClick();
				break;
			}
		}
	}

	public void RefreshPaintCost()
	{
		// Both pickers need a selection, even in single-color mode.
		if (primaryColorPicker.SelectedColorValue == null || secondaryColorPicker.SelectedColorValue == null)
		{
			return;
		}
		if (UseTwoColors)
		{
			// In two-color mode the list holds the merged costs of both colors.
			currentPaintCost.costs = GetCombinedCost(primaryColorPicker.SelectedColorValue, secondaryColorPicker.SelectedColorValue);
		}
		else
		{
			if (currentPaintCost.costs == null)
			{
				currentPaintCost.costs = new List<Cost>();
			}
			currentPaintCost.costs.Clear();
			foreach (Cost paintCost in primaryColorPicker.SelectedColorValue.PaintCost)
			{
				// Copies are made so the halving below doesn't change the color asset's own cost
				// list.
				currentPaintCost.costs.Add(new Cost(paintCost));
			}
		}
		currentPaintCost.redCost = 0;
		currentPaintCost.blueCost = 0;
		currentPaintCost.yellowCost = 0;
		currentPaintCost.whiteCost = 0;
		currentPaintCost.blackCost = 0;
		foreach (Cost cost in currentPaintCost.costs)
		{
			if (UseTwoColors)
			{
				// Two colors costing 3 red each merge to 6, and 6 halves to 3 here.
				cost.amount = Mathf.FloorToInt((float)cost.amount / 2f);
			}
			// Preview sides 1 and 2 halve again, rounding up: 3 becomes 2, and a single color
			// costing 5 becomes 3. Other sides keep the full amount.
			switch (PaintBrush.PreviewData.currentPreviewSide)
			{
			case 1:
			case 2:
				cost.amount = Mathf.CeilToInt((float)cost.amount / 2f);
				break;
			}
			// Costs for any other item stay in the list but add to none of the five totals.
			if (cost.item == item_redPaint)
			{
				currentPaintCost.redCost += cost.amount;
			}
			else if (cost.item == item_bluePaint)
			{
				currentPaintCost.blueCost += cost.amount;
			}
			else if (cost.item == item_yellowPaint)
			{
				currentPaintCost.yellowCost += cost.amount;
			}
			else if (cost.item == item_whitePaint)
			{
				currentPaintCost.whiteCost += cost.amount;
			}
			else if (cost.item == item_blackPaint)
			{
				currentPaintCost.blackCost += cost.amount;
			}
		}
		if (localPlayer == null)
		{
			localPlayer = ComponentManager<Network_Player>.Value;
		}
		// Counters are only updated while the red counter is active in the hierarchy and an
		// inventory exists.
		if (redCounter.canvasgroup.gameObject.activeInHierarchy && localPlayer != null && localPlayer.Inventory != null)
		{
			redCounter.Select(currentPaintCost.redCost, localPlayer.Inventory.GetItemCount(item_redPaint.UniqueName));
			blueCounter.Select(currentPaintCost.blueCost, localPlayer.Inventory.GetItemCount(item_bluePaint.UniqueName));
			yellowCounter.Select(currentPaintCost.yellowCost, localPlayer.Inventory.GetItemCount(item_yellowPaint.UniqueName));
			whiteCounter.Select(currentPaintCost.whiteCost, localPlayer.Inventory.GetItemCount(item_whitePaint.UniqueName));
			blackCounter.Select(currentPaintCost.blackCost, localPlayer.Inventory.GetItemCount(item_blackPaint.UniqueName));
		}
	}

	public void RefreshCursorCostCollection()
	{
		// The cursor shows the adjusted amounts, since RefreshPaintCost writes them into the list.
		RefreshPaintCost();
		if (currentPaintCost.costs != null)
		{
			cursorCostCollection.ShowCost(currentPaintCost.costs);
		}
	}

	/// <summary>
	/// Copies colorA's costs, then adds each of colorB's amounts to the matching item or appends a
	/// copy. For example, {red 2, blue 1} and {red 1, white 3} give {red 3, blue 1, white 3}.
	/// </summary>
	private List<Cost> GetCombinedCost(SO_ColorValue colorA, SO_ColorValue colorB)
	{
		if (colorA == null || colorB == null)
		{
			return null;
		}
		List<Cost> paintCost = colorA.PaintCost;
		List<Cost> paintCost2 = colorB.PaintCost;
		List<Cost> list = new List<Cost>();
		foreach (Cost item in paintCost)
		{
			list.Add(new Cost(item.item, item.amount));
		}
		foreach (Cost item2 in paintCost2)
		{
			Cost cost = list.Find((Cost c) => c.item == item2.item);
			if (cost != null)
			{
				cost.amount += item2.amount;
			}
			else
			{
				list.Add(new Cost(item2));
			}
		}
		return list;
	}

	/// <summary>
	/// As a struct, reading currentPaintCost from outside gives a copy of the totals, while the
	/// costs list is shared by reference.
	/// </summary>
	public struct CurrentPaintCost
	{
		public List<Cost> costs;

		public int redCost;

		public int blueCost;

		public int yellowCost;

		public int whiteCost;

		public int blackCost;
	}
}
