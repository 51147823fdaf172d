/*
 * Runs a player's zipline ride. For the local player, Update reads motor input, moves the player
 * point by point along the path through the movement-info struct and detaches on input or on
 * contact with a foundation. It also draws a red or green preview line while a path is being
 * built. For remote players it only copies the tool model, sound and tool rotation from the
 * animation state. AttachToZipline and DetachFromCurrentZipline begin and end a ride, and the
 * stored path doubles as the attached flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ZiplinePlayer : MonoBehaviour
{
	public System.Action OnZiplineAttach;
	public System.Action OnZiplineDeattach;

	public bool drawGizmos;
	public LineRenderer buildZiplineRenderer;

	// Data
	[SerializeField] private AttachPlayer attachPlayerScript = null;
	[SerializeField] private GameObject ziplineTool = null;
	[SerializeField] private GameObject ziplineToolEletric = null;
	[SerializeField] private Transform ziplineToolPivot = null;
	[SerializeField] private Transform ziplineElectricToolPivot = null;
	[SerializeField] private float zipplineYOffset = 0;
	[SerializeField] private float maxZiplineSpeed = 10f;
	[SerializeField] private float maxElectricZiplineSpeed = 10f;
	[SerializeField] private float electricZiplineSpeed = 5;
	[SerializeField] private float ziplineSpeedDamping = 1f;
	[SerializeField] private Interval_Float ziplineSpeedAcceleration = null;
	[SerializeField] private float ziplineSlackScrollSpeed = 10f;
	[SerializeField] private float ziplineSlackKeyboardSpeed = 10f;
	[SerializeField] private Interval_Float ziplineSlackInterval = null;
	[SerializeField] private LayerMask AbortCollision = new LayerMask();
	[SerializeField] private float AbortGroundOffset = 0;
	[SerializeField] private float minDistanceFromGround = 0.1f;

	private bool usingMotor = false;
	private float movementInput = 0;
	private float speedDirectionModifier = 1f;
	/// <summary>
	/// A value of 1 selects the electric tool and enables motor input; any other value selects the
	/// plain tool.
	/// </summary>
	private int currentZiplineModelIndex = 1;

	[Header("-Particles")]
	[SerializeField] private ParticleSystem particles_FP = null;
	[SerializeField] private ParticleSystem particles_TP = null;
	[SerializeField] private AnimationCurve particleEmissionCurve = null;

	[Header("Sound")]
	[SerializeField] private StudioEventEmitterSustain eventEmitter_Zipline = null;
	[SerializeField, FMODUnity.EventRef] private string eventRef_ZiplineImpact = "";
	[SerializeField] private FMODUnity.StudioEventEmitter eventEmitter_ZiplineMotor = null;

	// Components
	private SoundManager soundManager = null;
	private CanvasHelper canvas = null;

	// Script
	private MeshPath_Zipline ziplinePath = null;
	/// <summary>
	/// This is a struct field, so calls such as moveInfo.IncrementIndex change this field in place;
	/// changes made on a local copy would be lost.
	/// </summary>
	private ZiplineMovementInfo moveInfo = new ZiplineMovementInfo();
	[SerializeField] private float ziplineSpeed = 3f;
	private Network_Player player = null;
	/// <summary>
	/// The rider's position in the path's local space, without the vertical offset, which is added
	/// only when the world position is written.
	/// </summary>
	private Vector3 localPlayerZiplinePosition = Vector3.zero;
	private Transform lockedPivot = null;
	/// <summary>
	/// A bounce clears this, and an Invoke sets it again 0.25 s later, so repeated wall hits within
	/// that window don't flip the speed again.
	/// </summary>
	private bool canBounce = false;
	public bool IsAttachedToZipline { get { return ziplinePath != null; } }
	public bool ViableForMotorUsage { get { return currentZiplineModelIndex == 1; } }
	private MaterialPropertyBlock mpbLinerenderer = null;

	[SerializeField] private float motorSoundRampUpMultipier = 3f;
	/// <summary>
	/// While motor input is held, this grows by deltaTime times the ramp multiplier, capped at 10,
	/// and feeds the motor sound. With a multiplier of 3 it reaches the cap after about 3.3 s.
	/// </summary>
	private float motorActiveDuration = 0;

	private void Awake()
	{
		// The handler checks player for null, because player is only assigned later, in Start.
		MeshPathBase.OnFinishedCreatingMeshPath += OnFinishedCreatingMeshPath;
	}

	private void Start()
	{
		lockedPivot = GameManager.Singleton.lockedPivot;
		player = GetComponentInParent<Network_Player>();
		canvas = ComponentManager<CanvasHelper>.Value;
		soundManager = ComponentManager<SoundManager>.Value;

		DisableModels();

		if (player.IsLocalPlayer)
		{
			player.currentModel.thirdPersonSettings.OnThirdpersonStateChange += ThirdPersonStateChange;
		}
	}

	private void OnDrawGizmos()
	{
		if (drawGizmos)
		{
			if (IsAttachedToZipline)
			{
				Gizmos.color = Color.blue;
				Gizmos.DrawSphere(ziplinePath.transform.TransformPoint(moveInfo.forwardPosition), .1f);

				Gizmos.color = Color.red;
				Gizmos.DrawSphere(ziplinePath.transform.TransformPoint(moveInfo.backwardPosition), .1f);
			}
		}
	}

	private void Update()
	{
		// Remote players get only visual and sound mirroring, and the build preview line is forced
		// off for them.
		if (!player.IsLocalPlayer)
		{
			UpdateZiplineRemote();
			if (buildZiplineRenderer.enabled)
				buildZiplineRenderer.enabled = false;
		}
		else
		{
			if (IsAttachedToZipline)
			{
				if (ViableForMotorUsage)
				{
					movementInput = MyInput.GetAxis("Walk");
					if (movementInput != 0)
					{
						// Restarts the motor sound only on the first frame of input, not on every
						// frame the input is held.
						if (!usingMotor)
						{
							eventEmitter_ZiplineMotor.Stop();
							eventEmitter_ZiplineMotor.PlaySafe();
						}

						motorActiveDuration += Time.deltaTime * motorSoundRampUpMultipier;
						if (motorActiveDuration > 10)
							motorActiveDuration = 10;

						eventEmitter_ZiplineMotor.SetParameter("Velocity", motorActiveDuration);
						usingMotor = true;
					}
					else
					{
						motorActiveDuration = 0;
						eventEmitter_ZiplineMotor.SetParameter("Velocity", motorActiveDuration);
						usingMotor = false;
						eventEmitter_ZiplineMotor.TriggerQue();
					}
				}

				// Update zipline movement.
				UpdateZiplineMovement();

				canvas.displayTextManager.ShowText(Helper.GetTerm("Game/Zipline/Detach"), MyInput.Keybinds["Jump"].MainKey, 1, 1, false);

				// Detach from zipline.
				if (MyInput.GetButtonDown("Cancel") || MyInput.GetButtonDown("Jump"))
				{
					canvas.displayTextManager.HideDisplayTexts();
					DetachFromCurrentZipline(true);
				}

				// Checked again because the detach above clears the path.
				if (IsAttachedToZipline)
				{
					// The capsule runs from AbortGroundOffset below the player's origin up to the
					// origin, with radius 0.1. Only hits that have a Block_Foundation parent end
					// the ride.
					Collider[] hit = Physics.OverlapCapsule(player.transform.TransformPoint(new Vector3(0, -AbortGroundOffset, 0)), player.transform.position, 0.1f, AbortCollision.value);
					if (hit.Length > 0)
					{
						bool isFoundation = false;
						for (int i = 0; i < hit.Length; i++)
						{
							if (hit[i].transform.GetComponentInParent<Block_Foundation>() != null)
							{
								isFoundation = true;
								break;
							}
						}

						if (isFoundation)
							DetachFromCurrentZipline(true);
					}
				}
			}
			else if (attachPlayerScript.carriedPlayer != null)
			{
				DetachFromCurrentZipline(true);
			}

			if (buildZiplineRenderer.enabled != MeshPathBase.IsCreatingMeshPath)
				buildZiplineRenderer.enabled = MeshPathBase.IsCreatingMeshPath;

			// Update zipline creation line.
			if (buildZiplineRenderer.enabled)
			{
				MeshPathBase startBaseLocal = MeshPathBase.StartBase;
				MeshPathBase endBaseViableLocal = MeshPathBase.CurrentlyAimedAtBase;

				Vector3 startPosition = startBaseLocal.connectPoint.position;
				// With no aimed-at base, the preview ends 1.5 units ahead of the player on the
				// horizontal plane.
				Vector3 targetPosition = endBaseViableLocal == null ? player.transform.position + player.playerPivot.forward.XZOnly() * 1.5f : endBaseViableLocal.connectPoint.position;

				float magnitude = Vector3.Distance(startPosition, targetPosition);
				float max = startBaseLocal.pathPrefab.maxLength;
				bool isWithinLength = magnitude <= max;

				// An end beyond the max length is pulled back to the max length along the same
				// direction. For example, a target 30 units away with a max of 20 ends 20 units
				// along, and the preview is then marked obstructed.
				if (isWithinLength == false)
					targetPosition = startPosition + (targetPosition - startPosition).normalized * max;

				List<Vector3> previewPoints = MeshPath.CreatePointsForPath(startPosition, targetPosition, MeshPathBase.CurrentSlackSetting, 8, 20);

				buildZiplineRenderer.positionCount = previewPoints.Count;
				buildZiplineRenderer.SetPositions(previewPoints.ToArray());

				if (isWithinLength)
				{
					// The obstruction flag starts from whether the two bases are already
					// connected, and the segment checks run only when they are not.
					MeshPathBase.MeshPathCreationIsObstructed = MeshPath.DoesConnectionExist(startBaseLocal, endBaseViableLocal);
					if (MeshPathBase.MeshPathCreationIsObstructed == false)
					{
						// The loop stops two short of the end, so the final segment is not
						// linecast. The ground-clearance ray skips index 0, the start point at the
						// base.
						for (int i = 0; i < previewPoints.Count - 2; i++)
						{
							Vector3 first = previewPoints[i];
							Vector3 second = previewPoints[i + 1];

							Vector3 secondDir = second - first;

							RaycastHit hit;
							if (Physics.Linecast(first, second, out hit, LayerMasks.MASK_Block, QueryTriggerInteraction.Ignore))
							{
								MeshPathBase.MeshPathCreationIsObstructed = true;
								break;
							}

							if (i > 0)
							{
								if (Physics.Raycast(first, Vector3.down, out hit, minDistanceFromGround, LayerMasks.MASK_Block, QueryTriggerInteraction.Ignore))
								{
									MeshPathBase.MeshPathCreationIsObstructed = true;
									break;
								}
							}
						}
					}
				}
				else
				{
					MeshPathBase.MeshPathCreationIsObstructed = true;
				}

				// The block is created once and reused. Reading the renderer's current block first
				// keeps any other properties already set on it.
				if (mpbLinerenderer == null)
					mpbLinerenderer = new MaterialPropertyBlock();
				buildZiplineRenderer.GetPropertyBlock(mpbLinerenderer);
				mpbLinerenderer.SetColor("_Color1", MeshPathBase.MeshPathCreationIsObstructed ? Color.red : Color.green);
				mpbLinerenderer.SetColor("_Color2", MeshPathBase.MeshPathCreationIsObstructed ? Color.red : Color.green);
				buildZiplineRenderer.SetPropertyBlock(mpbLinerenderer);
			}

			if (MeshPathBase.IsCreatingMeshPath)
			{
				player.Animator.SetAnimation(PlayerAnimation.Index_1_Point);
				player.PlayerItemManager.HideItemInHand();
			}

			if (MeshPathBase.IsCreatingMeshPath)
			{
				if (MeshPathBase.StartBase.isPathSlackModifyable)
				{
					// Plus lowers the slack target and minus raises it, on top of the scroll
					// amount. The target is clamped to the slack interval, and the current setting
					// eases toward it at a rate of deltaTime*8 per frame.
					float scroll = Input.GetAxis("Mouse ScrollWheel") * ziplineSlackScrollSpeed * Time.deltaTime;

					if (Input.GetKey(KeyCode.Plus) || Input.GetKey(KeyCode.KeypadPlus))
					{
						scroll -= ziplineSlackKeyboardSpeed * Time.deltaTime;
					}
					else if (Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.KeypadMinus))
					{
						scroll += ziplineSlackKeyboardSpeed * Time.deltaTime;
					}

					MeshPathBase.TargetSlackSetting = Mathf.Clamp(MeshPathBase.TargetSlackSetting + scroll, ziplineSlackInterval.minValue, ziplineSlackInterval.maxValue);
					MeshPathBase.CurrentSlackSetting = Mathf.Lerp(MeshPathBase.CurrentSlackSetting, MeshPathBase.TargetSlackSetting, Time.deltaTime * 8);
				}

				canvas.displayTextManager.ShowText(Helper.GetTerm(MeshPathBase.StartBase.termEndDraggingRope), MyInput.Keybinds["Cancel"].MainKey, 1, 0, false);

				// Cancelling returns early, so particle handling is skipped for that frame.
				if (MyInput.GetButtonDown("Cancel") || MyInput.GetButtonDown("RMB"))
				{
					canvas.displayTextManager.HideDisplayTexts();
					MeshPathBase.AbortCreatingMeshPath();
					player.Inventory.hotbar.ReselectCurrentSlot();
					return;
				}
			}
		}

		HandleParticleEmission();
	}

	private void UpdateZiplineMovement()
	{
		// Movement
		Vector3 localUp = ziplinePath.transform.InverseTransformDirection(ziplinePath.transform.up);
		Vector3 localTargetPos = moveInfo.GeLocalTargetPositionFromSpeed(ziplineSpeed);
		Vector3 localPlayerMoveDir = localTargetPos - localPlayerZiplinePosition;

		// The tool faces from the first path point to the last, whatever the direction of travel.
		Quaternion lookRotation = Quaternion.LookRotation(moveInfo.lastPointPosition - moveInfo.firstPointPosition, ziplinePath.transform.up);
		ziplineToolPivot.rotation = lookRotation;
		ziplineElectricToolPivot.rotation = lookRotation;

		// Probes 0.4 units along the movement direction from the offset position. On a hit the
		// player doesn't move this frame.
		bool hasHit = Physics.Raycast(ziplinePath.transform.TransformPoint(localPlayerZiplinePosition + localUp.normalized * zipplineYOffset), localPlayerMoveDir, out RaycastHit hit, 0.4f, LayerMasks.MASK_ZiplineCollision, QueryTriggerInteraction.Ignore);
		if (!hasHit)
		{
			// The modifier is -1 when moving down toward the backward point or up toward the
			// forward point, otherwise +1. As a result, acceleration pushes the speed toward
			// whichever point is lower.
			speedDirectionModifier = 1;
			if (localPlayerMoveDir.y < 0)
			{
				if (moveInfo.backwardPosition == localTargetPos)
					speedDirectionModifier = -1f;
			}
			else
			{
				if (moveInfo.forwardPosition == localTargetPos)
					speedDirectionModifier = -1f;
			}
			// When the modifier opposes the current speed, the rider is slowing, and that slowing
			// is scaled by ziplineSpeedDamping.
			if ((speedDirectionModifier > 0 && ziplineSpeed < 0) || (speedDirectionModifier < 0 && ziplineSpeed > 0))
				speedDirectionModifier *= ziplineSpeedDamping;

			// Level or uphill steps use the minimum acceleration. Downhill steps map the vertical
			// drop to the target onto the interval, saturating at a drop of 2. For example, a y of
			// -1 gives a normalized value of 0.5.
			float speedAcceleration = ziplineSpeedAcceleration.minValue;
			if (localPlayerMoveDir.y < 0)
				speedAcceleration = ziplineSpeedAcceleration.GetValueFromNormalized(Mathf.Clamp01(localPlayerMoveDir.y / -2));

			// Add physics acceleration.
			if (!usingMotor)
			{
				ziplineSpeed += speedAcceleration * speedDirectionModifier * Time.deltaTime;
				ziplineSpeed = Mathf.Clamp(ziplineSpeed, -maxZiplineSpeed, maxZiplineSpeed);
			}
			else
			{
				// Motor direction is +1 when the player faces along the path and -1 otherwise. It
				// is multiplied by the Walk axis cast to int, so axis values strictly between -1
				// and 1 give 0.
				int direction = CalculateInitialSpeedBetweenPathAndPlayer(ziplinePath, player) > 0 ? 1 : -1;
				direction *= (int)movementInput;
				ziplineSpeed += speedAcceleration * direction * electricZiplineSpeed * Time.deltaTime;
				ziplineSpeed = Mathf.Clamp(ziplineSpeed, -maxElectricZiplineSpeed, maxElectricZiplineSpeed);
			}

			// Continue player movement.
			localPlayerZiplinePosition = Vector3.MoveTowards(localPlayerZiplinePosition, localTargetPos, Mathf.Abs(ziplineSpeed) * Time.deltaTime);
			player.transform.position = ziplinePath.transform.TransformPoint(localPlayerZiplinePosition + localUp.normalized * zipplineYOffset);
			moveInfo.lastMovedDirection = localPlayerMoveDir;
		}

		// Maps absolute speed from 0..maxZiplineSpeed to 0..10; for example, speed 5 with a max of
		// 10 gives 5.
		eventEmitter_Zipline.eventEmitter.SetParameter("velocity", Helper.MapValue(0, maxZiplineSpeed, Mathf.Abs(ziplineSpeed), 0, 10));

		// Move index if target position is reached.
		if (localPlayerZiplinePosition == localTargetPos)
			moveInfo.IncrementIndex(ziplinePath, moveInfo.forwardPosition == localTargetPos);

		if (hasHit)
		{
			// A surface whose normal points almost straight up ends the ride; steeper surfaces
			// make the rider bounce instead.
			if (hit.normal.y > 0.9f)
			{
				// Detach from zipline.
				if (soundManager != null)
					soundManager.PlayOneShotNetworked(eventRef_ZiplineImpact, transform.position);
				DetachFromCurrentZipline(true);
				return;
			}
			else
			{
				BounceZiplineSpeed();
			}
		}

		player.PersonController.HandleRotationOfPlayer();
	}

	private void UpdateZiplineRemote()
	{
		if (player != null)
		{
			// Remote attachment is read from the full-body animation, not from the path field.
			bool attached = player.Animator.IsInFullBodyAnimation(PlayerFullBodyAnimation.Ziplining_4);
			ziplineTool.SetActiveSafe(attached && !ViableForMotorUsage);
			ziplineToolEletric.SetActiveSafe(attached && ViableForMotorUsage);

			if (attached)
			{
				Vector3 movementDelta = player.MovementDeltaTracker.GetAverageLocalDeltaVector();
				// Maps the average movement-delta magnitude from 0..1 to 0..10.
				eventEmitter_Zipline.eventEmitter.SetParameter("velocity", Helper.MapValue(0, 1, Mathf.Abs(movementDelta.magnitude), 0, 10));
				if (ViableForMotorUsage)
				{
					eventEmitter_ZiplineMotor.PlaySafe();
					eventEmitter_ZiplineMotor.SetParameter("velocity", 5f);
				}

				if (ziplinePath != null)
				{
					Quaternion lookRotation = Quaternion.LookRotation(ziplinePath.GetDirectionFromStartPointToEndPoint(), ziplinePath.transform.up);
					ziplineToolPivot.rotation = lookRotation;
					ziplineElectricToolPivot.rotation = lookRotation;
				}
			}
		}
	}

	private void HandleParticleEmission()
	{
		if (particles_FP == null || particles_TP == null)
			return;

		if (player != null)
		{
			if (ziplineTool.activeInHierarchy || ziplineToolEletric.activeInHierarchy)
			{
				float speed = 0;
				if (player.IsLocalPlayer)
				{
					// Local riders use speed as a 0..1 fraction of maxZiplineSpeed, while remote
					// riders use the clamped average delta magnitude. Both go through the emission
					// curve.
					speed = Mathf.Clamp01(Mathf.Abs(ziplineSpeed) / maxZiplineSpeed);
				}
				else
				{
					speed = Mathf.Clamp01(Mathf.Abs(player.MovementDeltaTracker.GetAverageLocalDeltaVector().magnitude));
				}

				float evualuatedValue = particleEmissionCurve.Evaluate(speed);

				var emission = particles_FP.emission;
				emission.rateOverTime = evualuatedValue;

				emission = particles_TP.emission;
				emission.rateOverTime = evualuatedValue;
				return;
			}
		}

		// Reached when no tool is active, and emission drops to zero.
		if (player != null)
		{
			float emissiveValue = 0f;
			var emission = particles_FP.emission;
			emission.rateOverTime = emissiveValue;
			emission = particles_TP.emission;
			emission.rateOverTime = emissiveValue;
		}
	}

	private void ThirdPersonStateChange(bool newThirdPersonState)
	{
		// Switching view mid-ride swaps which particle system plays and hands vertical look
		// between the two mouse-look scripts.
		if (IsAttachedToZipline)
		{
			if (newThirdPersonState == true)
			{
				player.PlayerScript.SetMouseLookScripts(false);
				player.PlayerScript.mouseLookYCameraScript.ResetRotations();
				player.SetHatParentToCamera(false);
				particles_FP?.StopSafe();
				particles_TP?.PlaySafe();
			}
			else
			{
				player.PlayerScript.SetMouseLookScripts(true);
				player.PlayerScript.mouseLookYCameraScript.enabled = false;
				player.SetHatParentToCamera(true);
				particles_TP?.StopSafe();
				particles_FP?.PlaySafe();
			}
		}
	}

	private void OnFinishedCreatingMeshPath()
	{
		if (player != null)
		{
			if (player.IsLocalPlayer)
			{
				player.Inventory.hotbar.ReselectCurrentSlot();
			}
		}
	}

	public bool AttachToZipline(MeshPath_Zipline ziplinePath, int modelIndex = 1)
	{
		// For locacl we do actual stuff
		// For non local we just update animation state.
		if (player.IsLocalPlayer)
		{
			if (ziplinePath == null)
				return false;

			if (IsAttachedToZipline)
				return false;

			OnZiplineAttach?.Invoke();

			// The initial speed is computed before SetInfoFromPointIndex because its sign chooses
			// which neighbour becomes the first target.
			int pointIndex = ziplinePath.GetClosestPointIndexFromWorldPosition(player.transform.position);

			canBounce = true;
			this.ziplinePath = ziplinePath;
			ziplineSpeed = CalculateInitialSpeedBetweenPathAndPlayer(ziplinePath, player);

			moveInfo.SetInfoFromPointIndex(ziplinePath, pointIndex, ziplineSpeed);
			moveInfo.lastMovedDirection = Vector3.zero;
			moveInfo.firstPointPosition = ziplinePath.GetLocalPointPositionFromIndex(0);
			moveInfo.lastPointPosition = ziplinePath.GetLocalPointPositionFromIndex(ziplinePath.points.Count - 1);

			attachPlayerScript.firstPersonParent = ziplinePath.transform.parent == lockedPivot ? lockedPivot : null;
			attachPlayerScript.StartCarryingPlayer(player, false);

			// The player snaps onto the nearest path point, and external velocity is cleared so
			// earlier motion doesn't carry into the ride.
			localPlayerZiplinePosition = ziplinePath.GetLocalPointPositionFromIndex(pointIndex);
			player.transform.position = ziplinePath.transform.TransformPoint(localPlayerZiplinePosition + Vector3.up * zipplineYOffset);
			player.PersonController.externalVelocity = Vector3.zero;

			player.PersonController.ResetPlayerPivotToOriginal();

			// In first person, vertical look moves to the camera script with the current rotation
			// copied over; detaching reverses this.
			if (player.currentModel.thirdPersonSettings.ThirdPersonModel == false)
			{
				player.PlayerScript.mouseLookYScript.enabled = false;
				player.PlayerScript.mouseLookYCameraScript.enabled = true;
				player.PlayerScript.mouseLookYScript.CopyRotationToOther(player.PlayerScript.mouseLookYCameraScript);
				player.PlayerScript.mouseLookYScript.ResetRotations();
				player.SetHatParentToCamera(true);
			}

			player.PlayerItemManager.HideItemInHand();
			player.Animator.SetAnimation(PlayerFullBodyAnimation.Ziplining_4);

			eventEmitter_Zipline?.Play();
			(player.currentModel.thirdPersonSettings.ThirdPersonModel ? particles_TP : particles_FP)?.PlaySafe();

			// An equipped item with unique index 549 selects model 1, and any other item selects
			// 0. With no slot, the previous index stays.
			usingMotor = false;
			Slot_Equip slot = player.Inventory.GetEquipmentSlotFromEquipmentType(EquipSlotType.ZiplineTool);
			if (slot != null)
			{
				if (slot.GetItemBase().UniqueIndex == 549)
				{
					currentZiplineModelIndex = 1;
				}
				else
				{
					currentZiplineModelIndex = 0;
				}
			}

			ToggleModel(ViableForMotorUsage);
			return true;
		}
		else
		{
			// For remote players, a null path clears the attached state, and parenting is set only
			// when a path is given.
			currentZiplineModelIndex = modelIndex;
			this.ziplinePath = ziplinePath;

			if (IsAttachedToZipline)
			{
				player.transform.SetParentSafe(ziplinePath.transform.parent == lockedPivot ? lockedPivot : null);
			}

			player.PlayerItemManager.HideItemInHand();
			player.Animator.SetAnimation(PlayerFullBodyAnimation.Ziplining_4);

			if (modelIndex == 1)
			{
				ToggleModel(true);
			}
			else
			{
				ToggleModel(false);
			}

			eventEmitter_Zipline?.Play();
			particles_TP?.PlaySafe();

			return true;
		}
	}

	public void DetachFromCurrentZiplineClient()
	{
		if (player != null)
		{
			if (!player.IsLocalPlayer)
			{
				player.Animator.SetAnimation(PlayerFullBodyAnimation.None_0);
				DisableModels();
				ziplinePath = null;

				eventEmitter_Zipline?.Stop();
				particles_TP?.Stop();
			}
		}
	}

	public void DetachFromCurrentZipline(bool keepMomentum = true)
	{
		// Only the local player runs this. Momentum and the durability cost apply only when a ride
		// was active, and the rest of the reset always runs.
		if (player.IsLocalPlayer == false)
			return;

		OnZiplineDeattach?.Invoke();

		if (ziplinePath != null)
		{
			if (keepMomentum)
			{
				// Keeps the travel direction at the current speed and replaces the vertical part
				// with jump speed. For example, a world direction of (0.8, -0.6, 0) at speed 5
				// gives (4, jumpSpeed, 0).
				Vector3 momentum = moveInfo.lastMovedDirection.normalized * Mathf.Abs(ziplineSpeed);
				momentum = ziplinePath.transform.TransformDirection(momentum);
				momentum.y = player.PersonController.jumpSpeed;
				player.PersonController.externalVelocity = momentum;
			}

			player.Inventory.RemoveDurabillityFromEquipment(EquipSlotType.ZiplineTool, 1);
		}

		// Any pending bounce reset is cancelled; canBounce is set true again on the next attach.
		CancelInvoke("ResetCanBounce");
		ziplinePath = null;
		attachPlayerScript.StopCarryingPlayer(true, true);
		attachPlayerScript.firstPersonParent = null;
		DisableModels();
		player.Inventory.hotbar.ReselectCurrentSlot();
		player.Animator.SetAnimation(PlayerFullBodyAnimation.None_0);
		player.PlayerScript.mouseLookYScript.enabled = true;
		player.PlayerScript.mouseLookYCameraScript.enabled = false;
		player.PlayerScript.mouseLookYCameraScript.CopyRotationToOther(player.PlayerScript.mouseLookYScript);
		player.PlayerScript.mouseLookYCameraScript.ResetRotations();
		player.PersonController.ResetFallDuration();
		player.SetHatParentToCamera(false);
		player.SendP2P(new Message_NetworkBehaviour(Messages.ZiplineDetach, player), Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);

		eventEmitter_Zipline?.Stop();
		particles_FP?.StopSafe();
		particles_TP?.StopSafe();
	}

	public void ToggleModel(bool viableMotor)
	{
		if (viableMotor)
		{
			ziplineTool.SetActiveSafe(false);
			ziplineToolEletric.SetActiveSafe(true);
		}
		else
		{
			ziplineTool.SetActiveSafe(true);
			ziplineToolEletric.SetActiveSafe(false);
		}
	}

	private void BounceZiplineSpeed()
	{
		// Bounces only above a speed of 0.5, reversing and halving it and clamping to ±8. For
		// example, 6 becomes -3.
		if (canBounce && Mathf.Abs(ziplineSpeed) > 0.5f)
		{
			canBounce = false;
			CancelInvoke("ResetCanBounce");
			Invoke("ResetCanBounce", 0.25f);
			ziplineSpeed *= -0.5f;
			ziplineSpeed = Mathf.Clamp(ziplineSpeed, -8, 8);

			if (soundManager != null)
				soundManager.PlayOneShotNetworked(eventRef_ZiplineImpact, transform.position);
		}
	}

	private void ResetCanBounce()
	{
		canBounce = true;
	}

	// Returns Direction > 0 : player and path are looking in same direction. Direction < 0 : player and path are looking in oppesite directions.
	private float CalculateInitialSpeedBetweenPathAndPlayer(MeshPath_Zipline path, Network_Player player)
	{
		// Compares the horizontal facing with the first-to-last path direction, and beyond 90
		// degrees the sign is negative. The magnitude is 0.1 when standing, otherwise 1.25 times
		// the sprint or normal speed; for example, a normal speed of 4 while facing away returns
		// -5.
		Vector3 firstPoint = path.GetWorldPointPositionFromIndex(0);
		Vector3 lastPoint = path.GetWorldPointPositionFromIndex(path.points.Count - 1);

		Vector3 pathForward = (lastPoint - firstPoint).normalized;
		Vector3 playerForward = player.playerPivot.forward.normalized;
		pathForward.y = playerForward.y = 0;

		float angle = Vector3.Angle(playerForward, pathForward);

		int direction = 1;
		if (angle > 90)
			direction = -1;

		// Return negative value if angled away from path.
		float startSpeed = 0.1f;
		if (player.PersonController.moving)
		{
			if (player.PersonController.sprinting)
			{
				startSpeed = player.PersonController.sprintSpeed * 1.25f;
			}
			else
			{
				startSpeed = player.PersonController.normalSpeed * 1.25f;
			}
		}

		return startSpeed * direction;
	}

	private void DisableModels()
	{
		ziplineTool.SetActiveSafe(false);
		ziplineToolEletric.SetActiveSafe(false);
	}
}
