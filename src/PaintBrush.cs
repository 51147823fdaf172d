/*
 * Lets the local player paint blocks, with a live preview. Each frame, Update finds the aimed
 * block and the side that would be painted, and previews it through the static PreviewData, which
 * stores the block's real colors so the preview can be undone. On use, OnToolUse undoes the
 * preview, checks the paint and sends a Message_PaintBlock. The host relays it and calls
 * PaintBlock itself, while a client only sends it. Sides are 0 for none, 1 and 2 for each side,
 * and 3 for both.
 */
using FMODUnity;
using Steamworks;
using UnityEngine;

public class PaintBrush : UsableTool
{
	/// <summary>
	/// Holds a snapshot of one block's real colors and patterns, plus the side being previewed (-1
	/// for none). PreviewData is a static field of this struct type, so calls on it change the
	/// field in place. Copying it into a local variable would lose those changes.
	/// </summary>
	public struct PreviewPaintData
	{
		public Block block;

		public SO_ColorValue colorA;

		public SO_ColorValue colorB;

		public SO_ColorValue patternColorA;

		public SO_ColorValue patternColorB;

		public uint patternIndex1;

		public uint patternIndex2;

		public int currentPreviewSide;

		/// <summary>
		/// Expects a non-null block, as PreviewPaint passes. Changing blocks undoes the old preview
		/// and snapshots the new block. Changing sides on the same block restores the old side
		/// before the new one is drawn, so earlier previews don't linger.
		/// </summary>
		public void PreviewSide(Block block, SO_ColorValue primary, SO_ColorValue secondary, int paintSide, uint patternIndex)
		{
			if (this.block != block)
			{
				if (currentPreviewSide != -1)
				{
					ResetPreview();
				}
				if (block != null)
				{
					this.block = block;
					colorA = block.currentColorA;
					colorB = block.currentColorB;
					patternColorA = block.currentPatternColorA;
					patternColorB = block.currentPatternColorB;
					patternIndex1 = block.currentPatternIndex1;
					patternIndex2 = block.currentPatternIndex2;
					currentPreviewSide = -1;
				}
			}
			if (this.block != null)
			{
				if (currentPreviewSide != paintSide)
				{
					if (currentPreviewSide != -1)
					{
						ResetPreview();
					}
					currentPreviewSide = paintSide;
				}
				if (this.block != null)
				{
					this.block.SetInstanceColorAndPattern(primary, secondary, paintSide, patternIndex);
				}
			}
		}

		/// <summary>
		/// Writes the snapshot back for the previewed side, with side 3 restoring both A and B,
		/// then clears all state. With side -1 or 0, nothing is written back.
		/// </summary>
		public void ResetPreview()
		{
			if (block == null)
			{
				return;
			}
			if (currentPreviewSide == 1)
			{
				block.SetInstanceColorAndPattern(colorA, patternColorA, 1, patternIndex1);
			}
			if (currentPreviewSide == 2)
			{
				block.SetInstanceColorAndPattern(colorB, patternColorB, 2, patternIndex2);
			}
			if (currentPreviewSide == 3)
			{
				block.SetInstanceColorAndPattern(colorA, patternColorA, 1, patternIndex1);
				block.SetInstanceColorAndPattern(colorB, patternColorB, 2, patternIndex2);
			}
			block = null;
			currentPreviewSide = -1;
			colorA = null;
			colorB = null;
			patternColorA = null;
			patternColorB = null;
			patternIndex1 = 0u;
			patternIndex2 = 0u;
		}

		/// <summary>
		/// Called after a real paint so the snapshot holds the new colors; otherwise a later
		/// ResetPreview would roll the paint back.
		/// </summary>
		public void OnBlockPainted()
		{
			colorA = block.currentColorA;
			colorB = block.currentColorB;
			patternColorA = block.currentPatternColorA;
			patternColorB = block.currentPatternColorB;
			patternIndex1 = block.currentPatternIndex1;
			patternIndex2 = block.currentPatternIndex2;
		}
	}

	/// <summary>
	/// Shared by every PaintBrush instance.
	/// </summary>
	public static PreviewPaintData PreviewData;

	public ParticleSystem paintParticles;

	[SerializeField]
	[EventRef]
	private string eventRef_paint;

	public MeshRenderer blob_primary;

	public MeshRenderer blob_primary_half;

	public MeshRenderer blob_secondary;

	public MeshRenderer blob_secondary_half;

	private CanvasHelper canvas;

	private ColorMenu colorMenu;

	private ParticleSystem[] particleSystems;

	private Block aimedAtBlock;

	private Transform lockedPivot;

	private MaterialPropertyBlock propertyBlock;

	/// <summary>
	/// Toggled by the PaintOneSide key. While false, painting targets side 3.
	/// </summary>
	private bool singleSidedPainting;

	protected override void Start()
	{
		base.Start();
		canvas = ComponentManager<CanvasHelper>.Value;
		lockedPivot = SingletonGeneric<GameManager>.Singleton.lockedPivot;
		particleSystems = paintParticles.GetComponentsInChildren<ParticleSystem>();
	}

	/// <summary>
	/// Returns false for remote players, so only the local copy handles input, preview and blobs.
	/// </summary>
	protected override bool Update()
	{
		if (!playerNetwork.IsLocalPlayer)
		{
			return false;
		}
		if (colorMenu == null)
		{
			colorMenu = ComponentManager<ColorMenu>.Value;
		}
		// The cost display is shown while the brush is held and hidden while any menu is open.
		// Otherwise its costs are refreshed each frame.
		if (!colorMenu.cursorCostCollection.gameObject.activeInHierarchy)
		{
			colorMenu.cursorCostCollection.gameObject.SetActive(true);
		}
		if (CanvasHelper.ActiveMenu != MenuType.None && colorMenu.cursorCostCollection.gameObject.activeInHierarchy)
		{
			colorMenu.cursorCostCollection.gameObject.SetActive(false);
		}
		else
		{
			colorMenu.RefreshCursorCostCollection();
		}
		if (CanvasHelper.ActiveMenu == MenuType.None)
		{
			canvas.displayTextManager.ShowText(Helper.GetTerm("Game/ColorMenu/MoreColors"), MyInput.Keybinds["RMB"].MainKey);
			// Pressing RMB opens the paint menu, and releasing it while that menu is open closes
			// it further down, so the menu stays up only while the button is held.
			if (MyInput.GetButtonDown("RMB"))
			{
				canvas.OpenMenuCloseOther(MenuType.PaintMenu, false);
			}
			else
			{
				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/ColorMenu/PaintOneSide"), MyInput.Keybinds["PaintOneSide"].MainKey, 2);
				if (MyInput.GetButtonDown("PaintOneSide"))
				{
					singleSidedPainting = !singleSidedPainting;
					RuntimeManager.PlayOneShot(eventRef_paint, base.transform.position);
				}
				// On a miss, hitInfo stays default. aimedAtBlock is then null, so
				// GetPaintSideFromPaintAxis returns 0 before reading hitInfo.
				if (Helper.HitAtCursor(out var hitInfo, Player.UseDistance * 1.5f, LayerMasks.MASK_Block, QueryTriggerInteraction.UseGlobal))
				{
					aimedAtBlock = hitInfo.transform.GetComponentInParent<Block>();
				}
				else
				{
					aimedAtBlock = null;
				}
				if (aimedAtBlock != null)
				{
					if (aimedAtBlock.buildableItem.settings_buildable.PrimaryPaintAxis != Axis.None)
					{
						canvas.displayTextManager.ShowText(Helper.GetTerm("Controls/ColorPick"), MyInput.Keybinds["ColorPick"].MainKey, 3);
					}
					else
					{
						canvas.displayTextManager.HideDisplayTexts(3);
					}
					// Color pick ignores the single-sided toggle, so it reads the side actually
					// aimed at even in two-sided mode.
					if (MyInput.GetButtonDown("ColorPick"))
					{
						PreviewData.ResetPreview();
						ColorPickFromBlock(aimedAtBlock, GetPaintSideFromPaintAxis(aimedAtBlock, hitInfo, careAboutSingleSidedSetting: false));
					}
				}
				else
				{
					canvas.displayTextManager.HideDisplayTexts(3);
				}
				PreviewPaint(aimedAtBlock, GetPaintSideFromPaintAxis(aimedAtBlock, hitInfo));
			}
		}
		else if (MyInput.GetButtonUp("RMB") && CanvasHelper.ActiveMenu == MenuType.PaintMenu)
		{
			canvas.CloseMenu(MenuType.PaintMenu);
			canvas.displayTextManager.HideDisplayTexts(1);
			canvas.displayTextManager.HideDisplayTexts(2);
			canvas.displayTextManager.HideDisplayTexts(3);
		}
		HandleBlobs();
		return true;
	}

	/// <summary>
	/// Clears prompts, hides the cost display and undoes any preview, so the block doesn't keep
	/// preview colors after the brush is put away.
	/// </summary>
	protected override void OnToolDeSelect()
	{
		if (playerNetwork != null && playerNetwork.IsLocalPlayer)
		{
			if (canvas != null)
			{
				canvas.CloseMenu(MenuType.PaintMenu);
				canvas.displayTextManager.HideDisplayTexts(1);
				canvas.displayTextManager.HideDisplayTexts(2);
				canvas.displayTextManager.HideDisplayTexts(3);
			}
			if (colorMenu != null)
			{
				colorMenu.cursorCostCollection.gameObject.SetActive(false);
			}
			PreviewData.ResetPreview();
		}
	}

	protected override void OnToolUse()
	{
		if (colorMenu == null)
		{
			colorMenu = ComponentManager<ColorMenu>.Value;
		}
		SO_ColorValue selectedColorValue = colorMenu.primaryColorPicker.SelectedColorValue;
		// Without two-color mode, the secondary color is the primary one. With no pattern button
		// selected, the pattern index is 0.
		SO_ColorValue selectedColorValue2 = (ColorMenu.UseTwoColors ? colorMenu.secondaryColorPicker.SelectedColorValue : selectedColorValue);
		uint patternIndex = (uint)((PatternButton.CurrentButton != null) ? PatternButton.CurrentButton.pattern.uniquePatternIndex : 0);
		if (selectedColorValue == null || selectedColorValue2 == null || !colorMenu.HasEnoughMaterialsToPaint())
		{
			return;
		}
		if (Helper.HitAtCursor(out var hitInfo, Player.UseDistance * 1.5f, LayerMasks.MASK_Block))
		{
			Block component = hitInfo.transform.GetComponentInParent<Block>();
			if (component == null)
			{
				return;
			}
			// The preview is undone before HasColor and before painting, so both start from the
			// block's own colors rather than the previewed ones.
			PreviewData.ResetPreview();
			int paintSideFromPaintAxis = GetPaintSideFromPaintAxis(component, hitInfo);
			if (!component.buildableItem.settings_buildable.Paintable || component.HasColor(selectedColorValue, selectedColorValue2, paintSideFromPaintAxis, patternIndex))
			{
				return;
			}
			// Moves the particle point 0.25 units from the hit toward the camera, then expresses
			// it in lockedPivot space. For example, with the camera straight behind along -Z, the
			// point shifts by (0, 0, -0.25).
			Vector3 insideFixVector = playerNetwork.Camera.transform.position - hitInfo.point;
			Vector3 vector = lockedPivot.InverseTransformPoint(hitInfo.point + insideFixVector.normalized * 0.25f);
			Message_PaintBlock message_PaintBlock = new Message_PaintBlock(Messages.PaintBlock, playerNetwork, component.ObjectIndex, vector, selectedColorValue, selectedColorValue2, paintSideFromPaintAxis, patternIndex);
			if (Raft_Network.IsHost)
			{
				playerNetwork.Network.RPC(message_PaintBlock, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				// The host passes true to skip the validity checks, because they already ran
				// above.
				PaintBlock(component, vector, selectedColorValue, selectedColorValue2, paintSideFromPaintAxis, patternIndex, true);
			}
			else
			{
				playerNetwork.SendP2P(message_PaintBlock, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
		}
		// Runs whenever colors are set, dyes suffice and no early return was taken, including when
		// the ray hit nothing.
		playerAnimator.SetAnimation(PlayerAnimation.Trigger_ItemHitTrigger, triggering: false);
	}

	/// <summary>
	/// Returns true only when paint is applied. Dyes are removed and the achievement is counted
	/// only on the local player's brush, and dyes are skipped in god mode.
	/// </summary>
	public bool PaintBlock(Block block, Vector3 localLockedPivotPosition, SO_ColorValue primary, SO_ColorValue secondary, int paintSide, uint patternIndex, bool skipValidChecks)
	{
		if (block == null)
		{
			return false;
		}
		if (primary == null || secondary == null)
		{
			return false;
		}
		if (!skipValidChecks && (!block.buildableItem.settings_buildable.Paintable || block.HasColor(primary, secondary, paintSide, patternIndex)))
		{
			return false;
		}
		if (playerNetwork.IsLocalPlayer)
		{
			if (!Cheat.UseGodMode)
			{
				playerNetwork.Inventory.RemoveItem("Color_Red", colorMenu.currentPaintCost.redCost);
				playerNetwork.Inventory.RemoveItem("Color_Yellow", colorMenu.currentPaintCost.yellowCost);
				playerNetwork.Inventory.RemoveItem("Color_Blue", colorMenu.currentPaintCost.blueCost);
				playerNetwork.Inventory.RemoveItem("Color_White", colorMenu.currentPaintCost.whiteCost);
				playerNetwork.Inventory.RemoveItem("Color_Black", colorMenu.currentPaintCost.blackCost);
			}
			AchievementHandler.AddBuildPaintCount(1);
		}
		block.SetInstanceColorAndPattern(primary, secondary, paintSide, patternIndex);
		// Refreshing the snapshot keeps the preview from undoing this paint on its next reset.
		if (PreviewData.block == block)
		{
			PreviewData.OnBlockPainted();
		}
		// Parenting to lockedPivot reads the message's local position in the same space it was
		// built in, and the particles then face the painting player.
		paintParticles.transform.SetParentSafe(lockedPivot);
		paintParticles.transform.localPosition = localLockedPivotPosition;
		paintParticles.transform.LookAt(playerNetwork.transform, Vector3.up);
		paintParticles.Play();
		RuntimeManager.PlayOneShot(eventRef_paint, block.transform.position);
		if (particleSystems != null && particleSystems.Length != 0)
		{
			ParticleSystem[] array = particleSystems;
			foreach (ParticleSystem particleSystem in array)
			{
				if (!(particleSystem == null))
				{
					ParticleSystem.MainModule main = particleSystem.main;
					// Particles take the primary color's button color.
					main.startColor = primary.buttonColor;
				}
			}
		}
		if (colorMenu != null)
		{
			colorMenu.OnPaintbrushPaint(primary, secondary, patternIndex);
		}
		return true;
	}

	/// <summary>
	/// A missing color leaves the preview untouched. Lack of dyes, no block or an unpaintable block
	/// undoes it. Otherwise the aimed side is previewed with the current selection.
	/// </summary>
	private void PreviewPaint(Block block, int paintSide)
	{
		SO_ColorValue selectedColorValue = colorMenu.primaryColorPicker.SelectedColorValue;
		SO_ColorValue selectedColorValue2 = (ColorMenu.UseTwoColors ? colorMenu.secondaryColorPicker.SelectedColorValue : selectedColorValue);
		uint patternIndex = (uint)((PatternButton.CurrentButton != null) ? PatternButton.CurrentButton.pattern.uniquePatternIndex : 0);
		if (selectedColorValue == null || selectedColorValue2 == null)
		{
			return;
		}
		if (colorMenu.HasEnoughMaterialsToPaint())
		{
			if (block != null)
			{
				if (block == null)
				{
					PreviewData.ResetPreview();
				}
				else if (!block.buildableItem.settings_buildable.Paintable)
				{
					PreviewData.ResetPreview();
				}
				else
				{
					PreviewData.PreviewSide(block, selectedColorValue, selectedColorValue2, paintSide, patternIndex);
				}
			}
			else
			{
				PreviewData.ResetPreview();
			}
		}
		else
		{
			PreviewData.ResetPreview();
		}
	}

	/// <summary>
	/// Returns 0 for no block and 3 in two-sided mode. Otherwise it takes the camera position
	/// (CameraPosition mode) or the hit normal (LocalNormal mode) in block space and compares it
	/// with zero on the primary axis. For example, Axis.X gives 1 at local x = 0.4 and 2 at x =
	/// -0.4, while Axis.Y gives 1 at y = -1. In any other mode the vector stays zero, so X, Y and Z
	/// give 1 and their negatives give 2.
	/// </summary>
	private int GetPaintSideFromPaintAxis(Block block, RaycastHit hit, bool careAboutSingleSidedSetting = true)
	{
		if (block == null)
		{
			return 0;
		}
		if (careAboutSingleSidedSetting && !singleSidedPainting)
		{
			return 3;
		}
		Vector3 zero = Vector3.zero;
		Vector3 zero2 = Vector3.zero;
		if (block.buildableItem.settings_buildable.PaintMode == PaintMode.CameraPosition)
		{
			zero2 = block.transform.InverseTransformPoint(playerNetwork.CameraTransform.position);
		}
		else if (block.buildableItem.settings_buildable.PaintMode == PaintMode.LocalNormal)
		{
			zero2 = block.transform.InverseTransformDirection(hit.normal);
		}
		switch (block.buildableItem.settings_buildable.PrimaryPaintAxis)
		{
		case Axis.X:
			if (zero2.x >= zero.x)
			{
				return 1;
			}
			return 2;
		case Axis.NX:
			if (zero2.x < zero.x)
			{
				return 1;
			}
			return 2;
		case Axis.Y:
			if (zero2.y <= zero.y)
			{
				return 1;
			}
			return 2;
		case Axis.NY:
			if (zero2.y > zero.y)
			{
				return 1;
			}
			return 2;
		case Axis.Z:
			if (zero2.z >= zero.z)
			{
				return 1;
			}
			return 2;
		case Axis.NZ:
			if (zero2.z < zero.z)
			{
				return 1;
			}
			return 2;
		case Axis.All:
			return 3;
		case Axis.None:
			return 0;
		default:
			return 3;
		}
	}

	/// <summary>
	/// Side 3 reads colors A and B for decoration blocks, and otherwise color B with pattern color
	/// A, both using pattern index 1. A missing color falls back to color index 0. Side 0 leaves
	/// both colors null, so both pickers get index 0 and no pattern is chosen.
	/// </summary>
	private void ColorPickFromBlock(Block block, int paintSide)
	{
		SO_ColorValue sO_ColorValue = null;
		SO_ColorValue sO_ColorValue2 = null;
		int num = -1;
		if (paintSide == 1)
		{
			sO_ColorValue = block.currentColorA;
			sO_ColorValue2 = block.currentPatternColorA;
			num = (int)block.currentPatternIndex1;
		}
		if (paintSide == 2)
		{
			sO_ColorValue = block.currentColorB;
			sO_ColorValue2 = block.currentPatternColorB;
			num = (int)block.currentPatternIndex2;
		}
		if (paintSide == 3)
		{
			if (block.buildableItem.settings_buildable.DecorationPaint)
			{
				sO_ColorValue = block.currentColorA;
				sO_ColorValue2 = block.currentColorB;
				num = (int)block.currentPatternIndex1;
			}
			else
			{
				sO_ColorValue = block.currentColorB;
				sO_ColorValue2 = block.currentPatternColorA;
				num = (int)block.currentPatternIndex1;
			}
		}
		if (sO_ColorValue != null)
		{
			colorMenu.primaryColorPicker.SelectButtonFromColor(sO_ColorValue);
		}
		else
		{
			colorMenu.primaryColorPicker.SelectButtonFromColor(ColorPicker.GetColorFromUniqueIndex(0u));
		}
		if (sO_ColorValue2 != null)
		{
			colorMenu.secondaryColorPicker.SelectButtonFromColor(sO_ColorValue2);
		}
		else
		{
			colorMenu.secondaryColorPicker.SelectButtonFromColor(ColorPicker.GetColorFromUniqueIndex(0u));
		}
		// A pattern is selected only when both colors exist and differ.
		if (num >= 0 && sO_ColorValue != null && sO_ColorValue2 != null && sO_ColorValue != sO_ColorValue2)
		{
			colorMenu.SelectPatternButtonFromIndex((uint)num);
		}
		// Turns on two-color mode when the picked colors differ and it is currently off.
		if (sO_ColorValue != sO_ColorValue2 && !ColorMenu.UseTwoColors)
		{
			colorMenu.Button_Secondary();
		}
	}

	/// <summary>
	/// Two-sided mode shows the half blobs and hides the full ones, and single-sided mode does the
	/// reverse.
	/// </summary>
	private void HandleBlobs()
	{
		if (colorMenu == null)
		{
			return;
		}
		SO_ColorValue selectedColorValue = colorMenu.primaryColorPicker.SelectedColorValue;
		SO_ColorValue sO_ColorValue = colorMenu.secondaryColorPicker.SelectedColorValue;
		if (!ColorMenu.UseTwoColors)
		{
			sO_ColorValue = selectedColorValue;
		}
		if (!singleSidedPainting)
		{
			SetBlobValue(blob_primary, null);
			SetBlobValue(blob_secondary, null);
			SetBlobValue(blob_primary_half, selectedColorValue);
			SetBlobValue(blob_secondary_half, sO_ColorValue);
		}
		else
		{
			SetBlobValue(blob_primary, selectedColorValue);
			SetBlobValue(blob_secondary, sO_ColorValue);
			SetBlobValue(blob_primary_half, null);
			SetBlobValue(blob_secondary_half, null);
		}
	}

	/// <summary>
	/// Reuses one MaterialPropertyBlock across calls. A null color or color index 0 hides the blob;
	/// otherwise both side base colors get the paint color.
	/// </summary>
	private void SetBlobValue(MeshRenderer blob, SO_ColorValue color)
	{
		if (propertyBlock == null)
		{
			propertyBlock = new MaterialPropertyBlock();
		}
		if (color == null || color.uniqueColorIndex == 0)
		{
			blob.enabled = false;
			return;
		}
		blob.enabled = true;
		blob.GetPropertyBlock(propertyBlock);
		propertyBlock.SetColor("_Side1_Base", color.paintColor);
		propertyBlock.SetColor("_Side2_Base", color.paintColor);
		propertyBlock.SetFloat("_PaintSide", 0f);
		propertyBlock.SetFloat("_DecoPaintSelect", 3f);
		blob.SetPropertyBlock(propertyBlock);
	}
}
