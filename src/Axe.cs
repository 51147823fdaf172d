/*
 * Handles the local player's axe. Each frame it outlines the non-placeable block under the cursor
 * and adds up the time LMB is held. When that time reaches chopBlockTime divided by the game
 * mode's remove multiplier, it asks for the block to be removed: the host broadcasts and removes
 * it directly, while a client sends the request. OnAxeHit carries out one hit: the host harvests a
 * non-depleted tree, the hot slot loses durability, and effects play on the host. aimedAtBlock,
 * currentBlockToRemove and chopTimer are shared between Update, DestroyBlock and OnDeSelect.
 */
using FMODUnity;
using Steamworks;
using UnityEngine;

public class Axe : MonoBehaviour
{
	[SerializeField]
	[EventRef]
	private string eventRef_swing = string.Empty;

	public AxeMode mode;

	public LayerMask hitmask;

	/// <summary>
	/// Seconds of holding needed before a block is removed, before the game-mode remove multiplier
	/// is applied.
	/// </summary>
	public float chopBlockTime = 2f;

	[SerializeField]
	private ParticleController woodParticles;

	[SerializeField]
	private StudioEventEmitter axeSoundEmitter;

	private PlayerAnimator playerAnimator;

	private Network_Player playerNetwork;

	private PlayerInventory playerInventory;

	private CanvasHelper canvas;

	private float chopTimer;

	/// <summary>
	/// The block that currently has its outline on. The outline must be switched off before this is
	/// replaced or cleared.
	/// </summary>
	private Block aimedAtBlock;

	private Block currentBlockToRemove;

	private HarvestableTree currentTreeToChop;

	private RaycastHit rayHit;

	private void Start()
	{
		canvas = ComponentManager<CanvasHelper>.Value;
		playerNetwork = GetComponentInParent<Network_Player>();
		playerAnimator = playerNetwork.Animator;
		playerInventory = playerNetwork.Inventory;
		// Detaches the particles from the axe. PlayEffect parents them to the effect parent again
		// on each hit.
		woodParticles.particleParent.parent = null;
	}

	private void Update()
	{
		if (playerNetwork.IsLocalPlayer)
		{
			// Runs before the menu check, so the bool turns false as soon as a menu opens.
			playerAnimator.anim.SetBool("ItemHit", CanvasHelper.ActiveMenu == MenuType.None && MyInput.GetButton("LMB"));
		}
		if (CanvasHelper.ActiveMenu != 0 || !playerNetwork.IsLocalPlayer)
		{
			return;
		}
		Block block = null;
		bool flag = Helper.HitAtCursor(out rayHit, 5f, hitmask);
		// Trees are never block targets; only OnAxeHit deals with them.
		if (flag && rayHit.transform.tag != "Tree")
		{
			block = rayHit.transform.GetComponentInParent<Block>();
			if (block != null)
			{
				// Placeable blocks are not axe targets. Clearing block lets the outline removal
				// below run.
				if (block.buildableItem.settings_buildable.Placeable)
				{
					block = null;
				}
				else if (aimedAtBlock == null)
				{
					aimedAtBlock = block;
					aimedAtBlock.SetInstanceOutline(outlineState: true);
				}
				else if (aimedAtBlock != block)
				{
					aimedAtBlock.SetInstanceOutline(outlineState: false);
					aimedAtBlock = block;
					aimedAtBlock.SetInstanceOutline(outlineState: true);
				}
			}
		}
		// The outline is dropped when the ray misses or hits a tree, a non-block, or a placeable
		// block.
		if (block == null && aimedAtBlock != null)
		{
			aimedAtBlock.SetInstanceOutline(outlineState: false);
			aimedAtBlock = null;
		}
		if (MyInput.GetButton("LMB"))
		{
			if (flag)
			{
				// When the ray hits a tree, the timer and load circle are left unchanged.
				if (rayHit.transform.tag != "Tree")
				{
					if (aimedAtBlock != null && !aimedAtBlock.buildableItem.settings_buildable.Placeable)
					{
						if (Application.isEditor)
						{
							// The editor charges four times faster. With a threshold of 2 seconds,
							// removal takes 0.5 seconds in the editor.
							chopTimer += Time.deltaTime * 4f;
						}
						else
						{
							chopTimer += Time.deltaTime;
						}
						// A new target resets the timer, which discards the time added this frame.
						if (aimedAtBlock != currentBlockToRemove || currentBlockToRemove == null)
						{
							chopTimer = 0f;
							currentBlockToRemove = aimedAtBlock;
						}
						// With chopBlockTime 2 and removeSpeedMultiplier 2, the threshold is 1
						// second.
						float num = chopBlockTime / GameModeValueManager.GetCurrentGameModeValue().toolVariables.removeSpeedMultiplier;
						if (chopTimer >= num)
						{
							chopTimer = 0f;
							Message_BlockCreator_RemoveBlock message_BlockCreator_RemoveBlock = new Message_BlockCreator_RemoveBlock(Messages.Axe_RemoveBlock, playerNetwork, new CSteamID(0uL), currentBlockToRemove, updateBounds: true);
							// The host broadcasts the message and destroys the block itself. A
							// client only sends the request; because the timer resets, it would
							// send again after another full interval if still holding.
							if (Raft_Network.IsHost)
							{
								playerNetwork.Network.RPC(message_BlockCreator_RemoveBlock, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
								DestroyBlock(currentBlockToRemove, true);
							}
							else
							{
								playerNetwork.SendP2P(message_BlockCreator_RemoveBlock, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
							}
						}
						// The first call sets visibility and the second sets the fill fraction.
						// Right after a removal the timer is 0, so the circle hides.
						canvas.SetLoadCircle(chopTimer > 0f);
						canvas.SetLoadCircle(chopTimer / num);
					}
					else
					{
						chopTimer = 0f;
						currentBlockToRemove = null;
						canvas.SetLoadCircle(_active: false);
					}
				}
			}
			else
			{
				chopTimer = 0f;
				canvas.SetLoadCircle(_active: false);
			}
		}
		else if (currentBlockToRemove != null)
		{
			// The timer is not reset here, but it is zeroed on the next target because
			// currentBlockToRemove is now null.
			currentBlockToRemove = null;
			canvas.SetLoadCircle(_active: false);
		}
	}

	public void OnAxeStart()
	{
		if (base.gameObject.activeInHierarchy)
		{
			RuntimeManager.PlayOneShotAttached(eventRef_swing, base.gameObject);
		}
	}

	/// <summary>
	/// playerNetwork is fetched again in case this runs before Start. The message is sent on any
	/// ray hit within 5 units, and treeObjectIndex stays -1 when no tree is hit.
	/// </summary>
	public void OnAxeHit()
	{
		if (!playerNetwork)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}
		if (!playerNetwork.IsLocalPlayer || !base.gameObject.activeInHierarchy)
		{
			return;
		}
		currentTreeToChop = null;
		if (Helper.HitAtCursor(out rayHit, 5f, hitmask))
		{
			if (rayHit.transform.tag == "Tree")
			{
				HarvestableTree componentInParent = rayHit.transform.GetComponentInParent<HarvestableTree>();
				if (componentInParent != null && !componentInParent.Depleted)
				{
					currentTreeToChop = componentInParent;
				}
			}
			Message_AxeHit message_AxeHit = new Message_AxeHit(Messages.AxeHit, playerNetwork, playerNetwork.steamID);
			if (currentTreeToChop != null)
			{
				message_AxeHit.treeObjectIndex = (int)currentTreeToChop.PickupNetwork.ObjectIndex;
				if (Raft_Network.IsHost)
				{
					currentTreeToChop.Harvest(playerInventory);
				}
			}
			message_AxeHit.HitPoint = rayHit.point;
			message_AxeHit.HitNormal = rayHit.normal;
			// Durability is taken on every landed hit, tree or not.
			playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
			if (Raft_Network.IsHost)
			{
				playerNetwork.Network.RPC(message_AxeHit, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				// Only the host plays the effects here.
				PlayEffect(playerNetwork.transform.parent, message_AxeHit.HitPoint, message_AxeHit.HitNormal);
			}
			else
			{
				playerNetwork.SendP2P(message_AxeHit, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			currentTreeToChop = null;
			if (mode == AxeMode.Chopping)
			{
				mode = AxeMode.None;
			}
		}
	}

	/// <summary>
	/// The null checks allow this to run before Start has set these fields.
	/// </summary>
	public void OnDeSelect()
	{
		if (playerAnimator != null)
		{
			playerAnimator.anim.SetBool("ItemHit", false);
		}
		if (canvas != null)
		{
			canvas.SetLoadCircle(_active: false);
		}
		if (aimedAtBlock != null)
		{
			aimedAtBlock.SetInstanceOutline(outlineState: false);
			aimedAtBlock = null;
		}
	}

	/// <summary>
	/// Returns false only when block is null. Only the local player gets the items back and adds to
	/// the achievement count, but the block is removed in every case.
	/// </summary>
	public bool DestroyBlock(Block block, bool updateRaftBounds)
	{
		if (block == null)
		{
			return false;
		}
		if (playerInventory == null)
		{
			playerInventory = ComponentManager<Network_Player>.Value.Inventory;
		}
		if (playerNetwork == null)
		{
			playerNetwork = GetComponentInParent<Network_Player>();
		}
		if (playerNetwork.IsLocalPlayer)
		{
			RemovePlaceables.ReturnItemsFromBlock(block, playerNetwork, giveItems: true);
			AchievementHandler.AddBuildRemoveCount(1);
		}
		BlockCreator.RemoveBlock(block, playerNetwork, updateRaftBounds);
		currentBlockToRemove = null;
		return true;
	}

	/// <summary>
	/// Both the particles and the sound emitter are parented to effectParent and moved to the hit
	/// point. The particles also face along the hit normal.
	/// </summary>
	public void PlayEffect(Transform effectParent, Vector3 position, Vector3 normalRotation)
	{
		if (woodParticles != null)
		{
			woodParticles.particleParent.SetParent(effectParent);
			woodParticles.SetPosition(position);
			woodParticles.SetLookRotation(normalRotation);
			woodParticles.PlayParticles();
		}
		if (axeSoundEmitter != null)
		{
			axeSoundEmitter.transform.SetParent(effectParent);
			axeSoundEmitter.transform.position = position;
			axeSoundEmitter.Play();
		}
	}
}
