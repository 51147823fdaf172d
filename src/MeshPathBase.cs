/*
 * Lets the local player drag a path between two bases. Aiming at a base and pressing Interact
 * stores it in the static StartBase and marks the player busy. Pressing Interact while aiming at
 * another base that is not yet connected finishes the path. The in-progress state, aimed-at base,
 * slack values and finish callback are static, so only one path can be in progress at a time, and
 * AbortCreatingMeshPath restores them after every finish. The host creates the path and then sends
 * it on; a client only sends a request.
 */
using System;
using UnityEngine;

public class MeshPathBase : MonoBehaviour_ID_Network, IRaycastable, SceneEventInterface
{
	// Serialized Fields
	public Transform connectPoint;
	public MeshPath pathPrefab;
	public string termStartDraggingRope = "Game/Zipline/StartRope";
	public string termEndDraggingRope = "Game/Zipline/AbortRope";
	public bool isPathSlackModifyable = true;

	// Static
	public static bool RecentlyCreatedMeshPath = false;
	public static bool MeshPathCreationIsObstructed = false;
	public static MeshPathBase StartBase = null;
	public static MeshPathBase CurrentlyAimedAtBase = null;

	public static Action OnFinishedCreatingMeshPath;
	public static bool IsCreatingMeshPath => StartBase != null;

	public static float CurrentSlackSetting = DefaultSlackSetting;
	/// <summary>
	/// Static initializers run in textual order, so CurrentSlackSetting already holds the default
	/// when this copies it.
	/// </summary>
	public static float TargetSlackSetting = CurrentSlackSetting;

	// Constants
	public const float DefaultSlackSetting = -0.5f;

	// Fields
	protected CanvasHelper canvas;
	private Network_Player localPlayer;

	private void Start()
	{
		canvas = ComponentManager<CanvasHelper>.Value;
		localPlayer = ComponentManager<Network_Player>.Value;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Destroying a base also destroys every path attached to it.
		MeshPath.RemovePathsFromBase(this);

		// Stop creating math path if we are destroying this
		if (IsCreatingMeshPath && StartBase == this)
			AbortCreatingMeshPath();
	}

	void IRaycastable.OnIsRayed()
	{
		// Nothing happens without a local player or while any menu is open.
		if (localPlayer == null || CanvasHelper.ActiveMenu != MenuType.None)
			return;

		CurrentlyAimedAtBase = this;

		// Check if we already are busy creating a zipline
		if (IsCreatingMeshPath && StartBase != this)
		{
			// Check if creation is obstrcuted or if taken
			if (MeshPathCreationIsObstructed == false && MeshPath.DoesConnectionExist(StartBase, this) == false)
			{
				// Show text
				canvas.displayTextManager.ShowText(Helper.GetTerm(termEndDraggingRope, false), MyInput.Keybinds["Interact"].MainKey, 0, 0, false);

				// Stop dragging
				if (MyInput.GetButtonDown("Interact"))
				{
					// Reached only when the path is not obstructed and the two bases are not yet
					// connected.
					FinishCreatingZipline();

					// Hide text
					canvas.displayTextManager.HideDisplayTexts();
				}
			}
		}
		else if (CanStartCreatingPath())
		{
			// Show text
			canvas.displayTextManager.ShowText(Helper.GetTerm(termStartDraggingRope, false), MyInput.Keybinds["Interact"].MainKey, 0, 0, true);

			// Start dragging
			if (MyInput.GetButtonDown("Interact"))
			{
				// StartCreatingZipline does nothing if a path is already in progress.
				StartCreatingZipline();

				// Hide text
				canvas.displayTextManager.HideDisplayTexts();
			}
		}
	}

	void IRaycastable.OnRayEnter()
	{

	}

	void IRaycastable.OnRayExit()
	{
		if (canvas != null)
			canvas.displayTextManager.HideDisplayTexts();

		// Clears the aimed-at base only if it is still this one, so a newer target set by another
		// base is kept.
		if (CurrentlyAimedAtBase == this)
			CurrentlyAimedAtBase = null;
	}

	void SceneEventInterface.OnSceneEvent(SceneEvent sceneEvent)
	{
		if (sceneEvent == SceneEvent.Cleanup)
		{
			StartBase = null;
			CurrentlyAimedAtBase = null;
			RecentlyCreatedMeshPath = false;
			MeshPathCreationIsObstructed = false;
			OnFinishedCreatingMeshPath = null;
		}

		// Runs for every scene event, not only Cleanup.
		CurrentSlackSetting = DefaultSlackSetting;
	}

	public static void AbortCreatingMeshPath()
	{
		// Also runs after every finish, which clears the busy flag set when dragging started.
		PlayerItemManager.IsBusy = false;
		StartBase = null;
		MeshPathCreationIsObstructed = false;
		TargetSlackSetting = DefaultSlackSetting;
		CurrentSlackSetting = DefaultSlackSetting;

	}

	/// <summary>
	/// Called on the starting base after a local, non-replicated creation; empty here.
	/// </summary>
	public virtual void OnPathSucessfullyCreated(MeshPathBase baseB, MeshPathConnection pathConnection)
	{

	}

	protected virtual bool CanStartCreatingPath()
	{
		return !PlayerItemManager.IsBusy;
	}

	protected virtual void FinishCreatingZipline()
	{
		if (IsCreatingMeshPath)
		{
			Message_MeshPath msg = new Message_MeshPath(Messages.MeshPath_Create, localPlayer.Network.NetworkIDManager, StartBase, this, TargetSlackSetting);
			// The host creates first and broadcasts only on success, so a refused duplicate pair
			// is never sent.
			if (Raft_Network.IsHost)
			{
				bool createdMeshPath = MeshPath.CreateMeshPath(StartBase, this, TargetSlackSetting, false);
				if (createdMeshPath)
					localPlayer.Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}
			else
			{
				// A client creates nothing here and only sends the request to the host.
				localPlayer.SendP2P(msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			}

			RecentlyCreatedMeshPath = true;
			// RecentlyCreatedMeshPath stays true for 0.2 seconds after a finish.
			Invoke(nameof(ResetRecentlyCreatedMeshPath), 0.2f);

			OnFinishedCreatingMeshPath?.Invoke();
		}

		// Runs even when no path was in progress.
		AbortCreatingMeshPath();
	}

	private void StartCreatingZipline()
	{
		if (!IsCreatingMeshPath)
		{
			PlayerItemManager.IsBusy = true;
			StartBase = this;
			RecentlyCreatedMeshPath = false;
		}
	}

	private void ResetRecentlyCreatedMeshPath()
	{
		RecentlyCreatedMeshPath = false;
	}
}
