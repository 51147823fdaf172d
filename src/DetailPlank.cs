/*
 * Lets the local player lay a plank between two aimed points. A first click on a block fixes point
 * A, a second click anywhere fixes point B, and the plank is then built. Both points are kept in
 * the space of the shared locked pivot, so they move with it between frames. While the player
 * aims, the lengthSetter preview is repositioned each frame, and the plank's length comes from the
 * points while its rotation comes from the preview. Creating the plank happens on the host, which
 * then relays it to the others; a client only sends its request to the host.
 */
using UnityEngine;
using Steamworks;

public class DetailPlank : UsableTool {
	[SerializeField]
    private float rotationDegrees = 1.0f;

    [SerializeField]
    private float scrollIndexLength = 0.05f;

    private float _cameraOffset;

    [SerializeField]
    private Block plankPrefab;

    [SerializeField]
    private DetailPlankLength lengthSetter;

    [SerializeField]
    private Interval_Float scrollLengthInterval;

    [SerializeField]
    private Interval_Float plankLengthInterval;

    private Transform lockedPivot;

    private Vector3 localPointA = Vector3.zero;

    private Vector3 worldAimPoint = Vector3.zero;

    private float rotation;

    private float CameraOffset
    {
        get { return this._cameraOffset; }
        // The setter clamps every change, so scrolling and raycast distances always stay within
        // scrollLengthInterval.
        set { this._cameraOffset = Mathf.Clamp(value, scrollLengthInterval.minValue, scrollLengthInterval.maxValue); }
    }

    /// <summary>
    /// Vector3.zero serves as the "no point A yet" marker, so assigning zero to localPointA is how
    /// a placement is cancelled.
    /// </summary>
    public bool IsPlacingPointB => localPointA != Vector3.zero;

    protected override void Start() {
        base.Start();
        
        lockedPivot = GameManager.Singleton.lockedPivot;

        // Parenting the preview to the pivot makes its localRotation relative to the pivot, which
        // CreatePlank sends together with pivot-local positions.
        lengthSetter.transform.SetParentSafe(lockedPivot);
    }

    private void OnDisable() {
        if(playerNetwork != null && playerNetwork.IsLocalPlayer) {
            lengthSetter.gameObject.SetActiveSafe(false);
        }
    }

    protected override bool Update() {
        if(base.Update() && playerNetwork != null && !playerNetwork.BedComponent.Sleeping) {
            float axisScrollWheel = Input.GetAxis("Mouse ScrollWheel");

            if(axisScrollWheel > 0f) {
                // Each frame with wheel movement shifts the free-aim distance by one step (0.05 by
                // default), clamped by CameraOffset.
                CameraOffset += scrollIndexLength;
            } else if(axisScrollWheel < 0f) {
                CameraOffset -= scrollIndexLength;
            }

            RaycastHit raycastHit;

            bool hitAtCursor = Helper.HitAtCursor(out raycastHit, Player.UseDistance * 2f, LayerMasks.MASK_Block);

            if(hitAtCursor) { //Raycast to block
                if(IsPlacingPointB) {
                    // With point A set, the hit point is pulled into the allowed plank length
                    // measured from A.
                    worldAimPoint = this.ClampPointToMaxLength(raycastHit.point);
                } else {
                    worldAimPoint = raycastHit.point;
                }

                // Remembering the hit distance means that when the ray later misses, the free-aim
                // point continues at that same distance along the camera's forward direction.
                CameraOffset = Vector3.Distance(Helper.MainCamera.transform.position, worldAimPoint);
            } else { //Raycast to forward point
                Vector3 forward = Helper.MainCamera.transform.forward;

                Vector3 forwardPoint = Helper.MainCamera.transform.position + forward * _cameraOffset;
                    
                if(IsPlacingPointB) {
                    worldAimPoint = this.ClampPointToMaxLength(forwardPoint);
                } else {
                    worldAimPoint = forwardPoint;
                }
            }

            // Point A can only be placed on a block, because it needs a hit; point B can also be
            // placed in free air.
            if(MyInput.GetButtonDown("LMB") && (IsPlacingPointB || hitAtCursor)) {
                AddPoint(lockedPivot.InverseTransformPoint(worldAimPoint));
            }

            if(!IsPlacingPointB) { //Show just a pre-pose for placing point A
                if(base.isActiveAndEnabled) {
                    lengthSetter.gameObject.SetActiveSafe(hitAtCursor);
                }

                if(hitAtCursor) {
                    lengthSetter.transform.position = worldAimPoint;
                    lengthSetter.SetLength(0.1f);

                    // Skips the rotation when the camera sits exactly on the aim point, because
                    // LookRotation needs a non-zero direction.
                    if(Helper.MainCamera.transform.position - lengthSetter.transform.position != Vector3.zero) {
                        lengthSetter.transform.rotation = Quaternion.LookRotation(Helper.MainCamera.transform.position - lengthSetter.transform.position, lockedPivot.up);
                    }
                }
            } else {
                if(MyInput.GetButtonDown("RMB")) {
                    Abort();
                }

                else {
                    // Mouse look is turned off while Rotate is held, so that Mouse X rolls the
                    // plank and does not turn the camera; it is turned back on when the button is
                    // released or in Abort.
                    if(MyInput.GetButtonDown("Rotate")) {
                        playerNetwork.PlayerScript.SetMouseLookScripts(false);
                    } else if(MyInput.GetButtonUp("Rotate")) {
                        playerNetwork.PlayerScript.SetMouseLookScripts(true);
                    }

                    if(MyInput.GetButton("Rotate")) {
                        float axisMouseX = Input.GetAxis("Mouse X");

                        // Example: with rotation at 179, Mouse X at 3 and rotationDegrees at 1,
                        // the result 182 is clamped to 180. Abort does not reset the roll, so it
                        // carries over to the next plank.
                        this.rotation = Mathf.Clamp(this.rotation + axisMouseX * this.rotationDegrees, -180f, 180f);
                    }

                    // This converts the stored point A back to world space; the preview starts
                    // there and stretches towards the aim point.
                    Vector3 localPointAVec3 = lockedPivot.TransformPoint(localPointA);
                    Vector3 aimPointVec3 = this.worldAimPoint - localPointAVec3;

                    lengthSetter.transform.position = localPointAVec3;
                    lengthSetter.SetLength(aimPointVec3.magnitude);
					// The preview first faces from A towards the aim point, and the roll is then
					// applied around its own forward axis, so the roll never changes which way the
					// plank points.
					lengthSetter.transform.rotation = Quaternion.LookRotation(aimPointVec3, lockedPivot.up);
					lengthSetter.transform.Rotate(Vector3.forward, this.rotation, Space.Self);
                    lengthSetter.gameObject.SetActiveSafe(true);
                }
            }

            return true;
        }

        return false;
    }

    protected override void OnToolSelect() {
        base.OnToolSelect();

        if(playerNetwork.IsLocalPlayer) {
            // Clearing point A here means that selecting the tool always starts with a fresh point
            // A.
            this.localPointA = Vector3.zero;

            lengthSetter.gameObject.SetActiveSafe(true);
            playerNetwork.PersonController.rotateWithBuoyancy = true;
        }
    }

    protected override void OnToolDeSelect() {
        base.OnToolDeSelect();

        if (playerNetwork.IsLocalPlayer) {
            Abort();

            lengthSetter.gameObject.SetActiveSafe(false);
            playerNetwork.PersonController.rotateWithBuoyancy = false;
        }
    }

    private void Abort() {
        this.localPointA = Vector3.zero;

        PlayerItemManager.IsBusy = false;
        playerNetwork.PlayerScript.SetMouseLookScripts(true);
    }

    /// <summary>
    /// The first call stores A and marks the player busy. The second call copies both points before
    /// Abort, because Abort zeroes localPointA; busy and mouse look are restored before the plank
    /// is created.
    /// </summary>
    private void AddPoint(Vector3 localPosition) {
        if(localPointA == Vector3.zero) {
            localPointA = localPosition;
            PlayerItemManager.IsBusy = true;
        } else {
            Vector3 localPointAToUse = localPointA;
            Vector3 localPointBToUse = localPosition;

            Abort();

            CreatePlank(localPointAToUse, localPointBToUse);
        }
    }

    /// <summary>
    /// Keeps the distance from A within plankLengthInterval while keeping the direction. Example:
    /// with min 0.5 and max 3, an aim 5 away ends 3 from A, and an aim 0.2 away is pushed out to
    /// 0.5. An aim exactly on A has a zero normalized vector, so it returns A itself.
    /// </summary>
    private Vector3 ClampPointToMaxLength(Vector3 worldPoint) {
        Vector3 worldPointA = lockedPivot.TransformPoint(localPointA);
        Vector3 worldPointClamped = Vector3.ClampMagnitude(worldPoint - worldPointA, plankLengthInterval.maxValue);

        if(worldPointClamped.magnitude < plankLengthInterval.minValue) { //Clamp to min
            worldPointClamped = worldPointClamped.normalized * plankLengthInterval.minValue;
        }
        
        return worldPointA + worldPointClamped;
    }

	private void CreatePlank(Vector3 localPosition, Vector3 secondLocalPosition) {
		float plankLength = (secondLocalPosition - localPosition).magnitude;

		Message_BlockCreator_PlaceBlock_DetailPlank msg = new Message_BlockCreator_PlaceBlock_DetailPlank(
			Messages.BlockCreator_PlaceBlockDetailPlank,
			playerNetwork.BlockCreator,
			plankPrefab.buildableItem.UniqueIndex,
			0,
			0,
			0,
			localPosition,
			lengthSetter.transform.localRotation.eulerAngles,
			playerNetwork.Inventory.hotbar.GetSelectedSlotIndex(),
			DPS.Default,
			plankLength
		);

		if(Raft_Network.IsHost) {
			// Only the host assigns object indices. The networked indices are given only when the
			// prefab has a networkedBehaviour, and are 0 otherwise.
			msg.blockObjectIndex = SaveAndLoad.GetUniqueObjectIndex();
			msg.networkedObjectIndex = plankPrefab.networkedBehaviour != null ? SaveAndLoad.GetUniqueObjectIndex() : 0;
			msg.networkedBehaviourIndex = plankPrefab.networkedBehaviour != null ? NetworkUpdateManager.GetUniqueBehaviourIndex() : 0;

			// The host sends the message to the other players first, then builds the same plank
			// locally with the indices it has just assigned.
			playerNetwork.Network.RPC(msg, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

			playerNetwork.BlockCreator.CreateDetailPlank(
				plankPrefab.buildableItem,
				msg.LocalPosition,
				msg.LocalEuler,
				msg.dpsType,
				msg.hotSlotIndex,
				false,
				msg.blockObjectIndex,
				msg.networkedObjectIndex,
				msg.networkedBehaviourIndex,
				msg.length
			);
		} else {
			playerNetwork.Network.SendP2P(playerNetwork.Network.HostID, msg, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}
}
