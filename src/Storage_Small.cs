/*
 * A placeable storage block that creates its own copy of an inventory prefab when placed, adds
 * itself to the global storage list, and undoes both when destroyed. While no menu is open,
 * looking at it offers an open prompt. Pressing interact makes the host broadcast the open and
 * then open the storage, while a client sends the request to the host. Open and Close drive the
 * animator flag and sounds, and show or hide the inventory UI only for the local player. Fill
 * meshes show how full the inventory is while the block is open.
 */
using Steamworks;
using System;
using UnityEngine;

public class Storage_Small : Block, IRaycastable
{
	public override void OnFinishedPlacement()
	{
		base.OnFinishedPlacement();
		StorageManager.allStorages.Add(this);
		this.canvas = ComponentManager<CanvasHelper>.Value;
		this.network = ComponentManager<Raft_Network>.Value;
		// Each placed block gets its own inventory instance under Inventory.Parent. The prefab's
		// local scale and position are copied onto it after parenting.
		this.inventoryReference = UnityEngine.Object.Instantiate<Inventory>(this.inventoryPrefab, Inventory.Parent);
		this.inventoryReference.transform.localScale = this.inventoryPrefab.transform.localScale;
		this.inventoryReference.transform.localPosition = this.inventoryPrefab.transform.localPosition;
		if (this.animatorMessageForwarder != null)
		{
			this.animatorMessageForwarder.OnAnimatorMessage += new Action<string>(this.OnAnimatorMessage);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Cleanup is skipped while the game is quitting.
		if (GameManager.IsQuittingGame)
		{
			return;
		}
		// A player who still has this storage open is closed out through their storage manager
		// before the inventory object is destroyed.
		if (this.currentPlayer != null)
		{
			this.currentPlayer.StorageManager.CloseStorage(this);
		}
		if (StorageManager.allStorages.Contains(this))
		{
			StorageManager.allStorages.Remove(this);
		}
		if (this.inventoryReference != null)
		{
			UnityEngine.Object.Destroy(this.inventoryReference.gameObject);
		}
		if (this.canvas != null)
		{
			this.canvas.displayTextManager.HideDisplayTexts(0);
		}
	}

	/// <summary>
	/// The animator forwards messages here, and only "Close" is acted on. Fillers are refreshed at
	/// that point, and because isOpen is false by then they are hidden.
	/// </summary>
	private void OnAnimatorMessage(string message)
	{
		if (message != "Close")
		{
			return;
		}
		this.UpdateStorageFillRenderers();
		// When playCloseSoundEndOfAnimation is set, the close sound plays here at the end of the
		// animation instead of in Close.
		if (this.playCloseSoundEndOfAnimation && this.inventoryReference != null)
		{
			FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_close, base.transform.position);
		}
	}

	public Inventory GetInventoryReference()
	{
		return this.inventoryReference;
	}

	public void Open(Network_Player player)
	{
		this.IsOpen = true;
		this.currentPlayer = player;
		FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_open, base.transform.position);
		if (this.anim != null)
		{
			this.anim.SetBool("IsOpen", this.IsOpen);
		}
		// Remote players only see the animation and hear the sounds. The UI and the busy flag
		// belong to the local player.
		if (player != null && player.IsLocalPlayer)
		{
			this.inventoryReference.Show();
			this.canvas.OpenMenuCloseOther(MenuType.Inventory, false);
			PlayerItemManager.IsBusy = true;
			// The use button cannot close the storage for 0.15 s, so the interact press that
			// opened it does not close it at once. CancelInvoke stops earlier pending calls from
			// stacking.
			this.canCloseWithUsebutton = false;
			base.CancelInvoke("AllowCloseWithUseButton");
			base.Invoke("AllowCloseWithUseButton", 0.15f);
		}
		this.UpdateStorageFillRenderers();
	}

	public void Close(Network_Player player)
	{
		if (player != null && player.IsLocalPlayer)
		{
			PlayerItemManager.IsBusy = false;
			this.canvas.CloseMenu(MenuType.Inventory);
		}
		// The backing field is written directly, bypassing the private IsOpen setter, with the
		// same effect.
		this.isOpen = false;
		this.canCloseWithUsebutton = false;
		FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_close_squeal, base.transform.position);
		if (!this.playCloseSoundEndOfAnimation)
		{
			FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_close, base.transform.position);
		}
		if (this.anim != null)
		{
			this.anim.SetBool("IsOpen", this.isOpen);
		}
		this.currentPlayer = null;
		if (player != null && player.IsLocalPlayer)
		{
			this.inventoryReference.Hide();
		}
	}

	private void UpdateStorageFillRenderers()
	{
		if (this.storageFillers == null || this.storageFillers.Length == 0)
		{
			return;
		}
		if (this.inventoryReference == null)
		{
			this.SetStorageFillers(-1f);
			return;
		}
		if (!this.isOpen)
		{
			this.SetStorageFillers(-1f);
			return;
		}
		float normalizedFullInventory = this.inventoryReference.GetNormalizedFullAmount();
		this.SetStorageFillers(normalizedFullInventory);
	}

	private void SetStorageFillers(float normalizedFullInventory)
	{
		foreach (Storage_Small.StorageFill storageFill in this.storageFillers)
		{
			// With 5 meshes, step = 0.25, and a fill of 0.6 gives floor(2.4) = 2. A fill of 1.0
			// gives index 4, and larger values clamp to the last mesh. A fill of zero or less,
			// including the -1 used when the block is closed, hides the filter. With a single mesh
			// the step is infinite, so any positive fill picks index 0.
			float step = 1f / (float)(storageFill.storageFillMeshes.Length - 1);
			int meshIndex = Mathf.FloorToInt(normalizedFullInventory / step);
			if (normalizedFullInventory <= 0f)
			{
				meshIndex = -1;
			}
			if (meshIndex >= 0)
			{
				if (meshIndex >= storageFill.storageFillMeshes.Length)
				{
					meshIndex = storageFill.storageFillMeshes.Length - 1;
				}
				storageFill.storageFillFilter.sharedMesh = storageFill.storageFillMeshes[meshIndex];
				ExtensionMethods.SetActiveSafe(storageFill.storageFillFilter.gameObject, true);
			}
			else
			{
				ExtensionMethods.SetActiveSafe(storageFill.storageFillFilter.gameObject, false);
			}
		}
	}

	private void AllowCloseWithUseButton()
	{
		this.canCloseWithUsebutton = true;
	}

	public void OnIsRayed()
	{
		if (CanvasHelper.ActiveMenu != MenuType.None)
		{
			this.canvas.displayTextManager.HideDisplayTexts();
			return;
		}
		// The first call only caches the local player's storage manager and returns, so the prompt
		// appears from the next call.
		if (this.storageManager == null)
		{
			Network_Player networkReference = ComponentManager<Network_Player>.Value;
			if (networkReference != null)
			{
				this.storageManager = networkReference.StorageManager;
			}
			return;
		}
		// The distance check allows 0.5 beyond Player.UseDistance.
		if (!this.IsOpen && !PlayerItemManager.IsBusy && this.canvas.CanOpenMenu && Helper.LocalPlayerIsWithinDistance(base.transform.position, Player.UseDistance + 0.5f))
		{
			this.canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Open", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);
			if (MyInput.GetButtonDown("Interact"))
			{
				this.canvas.displayTextManager.HideDisplayTexts();
				// The host tells the other peers first and then opens the storage itself. A client
				// only sends the request to the host and does not open anything here.
				if (Raft_Network.IsHost)
				{
					this.network.RPC(new Message_Storage(Messages.StorageManager_Open, this.storageManager, this), Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
					this.storageManager.OpenStorage(this);
					return;
				}
				this.network.SendP2P(this.network.HostID, new Message_Storage(Messages.StorageManager_Open, this.storageManager, this), EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
				return;
			}
		}
		else
		{
			this.canvas.displayTextManager.HideDisplayTexts();
		}
	}

	public void OnRayEnter()
	{
	}

	public void OnRayExit()
	{
		if (this.canvas != null && this.canvas.displayTextManager != null)
		{
			this.canvas.displayTextManager.HideDisplayTexts();
		}
	}

	public override RGD Serialize_Save()
	{
		if (!base.IsValidSerialization())
		{
			return null;
		}
		// Returns null when the base class rejects serialization. Otherwise the saved record holds
		// this block's inventory and its open state.
		return new RGD_Storage(RGDType.Block_Storage, this, base.ObjectIndex, this.inventoryReference, this.IsOpen);
	}

	public bool IsOpen
	{
		get
		{
			return this.isOpen;
		}
		private set
		{
			this.isOpen = value;
		}
	}

	public bool CanCloseWithUseButton
	{
		get
		{
			return this.canCloseWithUsebutton;
		}
		private set
		{
			this.canCloseWithUsebutton = value;
		}
	}

	public Inventory inventoryPrefab;

	public Animator anim;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_open = string.Empty;

	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_close = string.Empty;

	[SerializeField]
	[FMODUnity.EventRef]
	private string eventRef_close_squeal = string.Empty;

	[SerializeField]
	private Storage_Small.StorageFill[] storageFillers;

	[SerializeField]
	private AnimatorMessageForwarder animatorMessageForwarder;

	[SerializeField]
	private bool playCloseSoundEndOfAnimation;

	private Inventory inventoryReference;

	private CanvasHelper canvas;

	private bool isOpen;

	private bool canCloseWithUsebutton;

	private StorageManager storageManager;

	private Raft_Network network;

	private Network_Player currentPlayer;

	/// <summary>
	/// The meshes in storageFillMeshes are indexed by increasing fullness, and the chosen mesh is
	/// shown on storageFillFilter.
	/// </summary>
	[Serializable]
	public class StorageFill
	{
		public MeshFilter storageFillFilter;

		public Mesh[] storageFillMeshes;
	}
}
