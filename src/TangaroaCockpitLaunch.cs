/*
 * Launches a cockpit away from the raft along curve-driven motion and keeps peers and saves in
 * step. The host starts a launch when its keypad code completes. It computes a target offset, runs
 * Launch locally and sends the target to the other peers, whose Deserialize runs the same
 * coroutine with that target. Launch moves normalized time from 0 to 1 over totalCurveTime and
 * fires effects at set points. SetCockpitInTimeline turns any normalized time into a pose and
 * updates launched, so loads and re-enables can jump straight to the end pose.
 */
using System;
using System.Collections;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class TangaroaCockpitLaunch : MonoBehaviour_ID_Network
{
	private void Awake()
	{
		// Every pose is an offset from this resting position, so it must be captured before any
		// launch moves the transform.
		this.startPosition = this.transformToMove.localPosition;
	}

	private void Start()
	{
		this.network = ComponentManager<Raft_Network>.Value;
		if (Raft_Network.IsHost)
		{
			// Only the host reacts to the keypad; clients get the launch through Deserialize.
			this.launchKeypad.OnCodeComplete += this.OnKeypadCodeComplete;
		}
	}

	private void OnEnable()
	{
		if (this.launched)
		{
			this.SetCockpitInTimeline(1f, this.latestLaunchTargetLocalPositionXZ);
			this.flotationObject.SetActiveSafe(true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		this.launchKeypad.OnCodeComplete -= this.OnKeypadCodeComplete;
	}

	private void OnKeypadCodeComplete()
	{
		this.LaunchCockpitNetworked();
	}

	private void LaunchNetworked_Editor()
	{
		if (!Application.isPlaying)
		{
			Debug.Log("Can't launch cockpit when game is not running");
		}
		// Clearing launched lets the guard in LaunchCockpitNetworked allow a relaunch.
		base.StopAllCoroutines();
		this.launched = false;
		this.LaunchCockpitNetworked();
	}

	private void Reset_Editor()
	{
		if (!Application.isPlaying)
		{
			Debug.Log("Can't launch cockpit when game is not running");
			return;
		}
		base.StopAllCoroutines();
		this.launched = false;
		// At time 0, SetCockpitInTimeline sets launched to false, and the pose takes each curve's
		// value at 0.
		Vector3 targetLocalPositionXZ = this.GetTargetLocalPositionXZ();
		this.SetCockpitInTimeline(0f, targetLocalPositionXZ);
	}

	public void LaunchCockpitNetworked()
	{
		// launched only becomes true once SetCockpitInTimeline sees a time above 0. Because the
		// first loop pass runs in the same frame with an elapsed time of 0, that happens from the
		// second frame of a launch.
		if (!Raft_Network.IsHost || this.launched)
		{
			return;
		}
		Vector3 targetLocalPositionXZ = this.GetTargetLocalPositionXZ();
		this.latestLaunchTargetLocalPositionXZ = targetLocalPositionXZ;
		base.StopAllCoroutines();
		base.StartCoroutine(this.Launch(targetLocalPositionXZ));
		if (this.network == null)
		{
			this.network = ComponentManager<Raft_Network>.Value;
		}
		// The target is sent as hundredths, so clients launch with X and Z truncated to two
		// decimals while the host uses full precision.
		Message_TangaroaCockpitLaunch message = new Message_TangaroaCockpitLaunch(Messages.Tangaroa_CockpitLaunch, this.network.NetworkIDManager, this.ObjectIndex, targetLocalPositionXZ.x, targetLocalPositionXZ.z);
		this.network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
	}

	public RGD_LandmarkItem GetRGDSave()
	{
		if (!this.launched)
		{
			return new RGD_LandmarkItem(base.GetComponent<LandmarkItem>());
		}
		// An unlaunched cockpit saves a plain landmark record; a launched one also saves the
		// target X and Z.
		return new RGD_LandmarkItem_TangaroaCockpitLaunch(base.GetComponent<LandmarkItem>(), this.latestLaunchTargetLocalPositionXZ.x, this.latestLaunchTargetLocalPositionXZ.z);
	}

	public void RestoreRGDSave(RGD_LandmarkItem_TangaroaCockpitLaunch rgd)
	{
		if (rgd != null)
		{
			// Y is stored as 0 because only X and Z are saved; the height comes from
			// yPositionCurve.
			this.latestLaunchTargetLocalPositionXZ = new Vector3(rgd.TargetLocalX, 0f, rgd.TargetLocalZ);
			this.SetCockpitInTimeline(1f, this.latestLaunchTargetLocalPositionXZ);
			this.flotationObject.SetActiveSafe(true);
		}
	}

	private IEnumerator Launch(Vector3 targetLocalPositionXZ)
	{
		if (this.particle_sparks != null)
		{
			this.particle_sparks.Play();
		}
		if (this.emitter_Launch != null)
		{
			this.emitter_Launch.Play();
		}
		ScreenEffectManager screenEffectManager = ComponentManager<ScreenEffectManager>.Value;
		// The camera only shakes for a local player within 50 units of the cockpit.
		if (this.sparkShakeSetting != null && screenEffectManager != null && Helper.LocalPlayerIsWithinDistance(base.transform.position, 50f))
		{
			screenEffectManager.ShakeCamera(this.sparkShakeSetting);
		}
		bool hasPlayedWaterSplash = false;
		bool hasPlayedLaunch = false;
		float startTime = Time.time;
		float normalizedTime = 0f;
		while (normalizedTime < 1f)
		{
			// For example, with totalCurveTime 4 and 2 seconds elapsed, normalizedTime is 0.5. The
			// loop ends on the frame it reaches 1, after the final pose has been applied.
			normalizedTime = Mathf.Clamp01((Time.time - startTime) / this.totalCurveTime);
			this.SetCockpitInTimeline(normalizedTime, targetLocalPositionXZ);
			// Each effect fires once, on the first frame at or past its threshold. A frame that
			// skips past both thresholds fires both.
			if (this.particle_waterSplash != null && !hasPlayedWaterSplash && normalizedTime >= this.playWaterSplashTimeline)
			{
				hasPlayedWaterSplash = true;
				this.particle_waterSplash.transform.position = this.transformToMove.position;
				this.particle_waterSplash.Play();
				this.flotationObject.SetActiveSafe(true);
			}
			if (!hasPlayedLaunch && normalizedTime >= this.playLaunchTimeline)
			{
				hasPlayedLaunch = true;
				ParticleSystem particleSystem = this.particle_launch;
				if (particleSystem != null)
				{
					particleSystem.PlaySafe();
				}
				ParticleSystem particleSystem2 = this.particle_smokeTrail;
				if (particleSystem2 != null)
				{
					particleSystem2.PlaySafe();
				}
				ParticleSystem particleSystem3 = this.particle_sparks;
				if (particleSystem3 != null)
				{
					particleSystem3.StopSafe();
				}
				if (this.launchShakeSetting != null && screenEffectManager != null && Helper.LocalPlayerIsWithinDistance(base.transform.position, 50f))
				{
					screenEffectManager.ShakeCamera(this.launchShakeSetting);
				}
			}
			yield return null;
		}
		ParticleSystem particleSystem4 = this.particle_smokeTrail;
		if (particleSystem4 != null)
		{
			particleSystem4.StopSafe();
		}
		// Every peer that runs Launch, whether host or client, unlocks the achievement locally.
		AchievementHandler.UnlockAchievement(AchievementType.ach_tangaroa_cockpitLaunch);
		yield break;
	}

	private void SetCockpitInTimeline(float normalizedTime, Vector3 targetLocalPositionXZ)
	{
		// The offset curve gives the share of the target XZ that has been covered; a value of 0.25
		// with a target of (8, y, -4) gives (2, y, -1). The lerped Y is then replaced by
		// yPositionCurve.
		Vector3 b = Vector3.Lerp(Vector3.zero, targetLocalPositionXZ, this.offsetVelocityCurve.Evaluate(normalizedTime));
		b.y = this.yPositionCurve.Evaluate(normalizedTime);
		this.transformToMove.localPosition = this.startPosition + b;
		this.transformToMove.localEulerAngles = new Vector3(this.xRotationCurve.Evaluate(normalizedTime), this.yRotationCurve.Evaluate(normalizedTime), this.zRotationCurve.Evaluate(normalizedTime));
		this.launched = (normalizedTime > 0f);
		// Only the end pose opens the moved object's animator, so a restore to time 1 also shows
		// it open.
		if (normalizedTime >= 1f)
		{
			Transform transform = this.transformToMove;
			if (transform != null)
			{
				Animator component = transform.GetComponent<Animator>();
				if (component != null)
				{
					component.SetBool("Open", true);
				}
			}
		}
	}

	private Vector3 GetTargetLocalPositionXZ()
	{
		// The direction from the raft to this object, after XZOnly and normalizing, is scaled by
		// offsetFromCenter and added to this object's position. For example, with the raft at
		// (0,0,0), this object at (10,0,0) and an offset of 20, the point is (30,0,0). That point
		// is then converted into transformToMove's parent space.
		return this.transformToMove.parent.InverseTransformPoint(base.transform.position + -(ComponentManager<Raft>.Value.transform.position - base.transform.position).XZOnly().normalized * this.offsetFromCenter);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type != Messages.Tangaroa_CockpitLaunch)
		{
			return base.Deserialize(msg, remoteID);
		}
		Message_TangaroaCockpitLaunch message_TangaroaCockpitLaunch = msg as Message_TangaroaCockpitLaunch;
		// Any launch already running is stopped, so only the target just received drives the
		// motion.
		base.StopAllCoroutines();
		this.latestLaunchTargetLocalPositionXZ = new Vector3(message_TangaroaCockpitLaunch.TargetLocalX, 0f, message_TangaroaCockpitLaunch.TargetLocalZ);
		base.StartCoroutine(this.Launch(this.latestLaunchTargetLocalPositionXZ));
		return false;
	}

	[SerializeField]
	private float totalCurveTime;

	[SerializeField]
	private float offsetFromCenter;

	[SerializeField]
	private AnimationCurve yPositionCurve;

	[SerializeField]
	private AnimationCurve offsetVelocityCurve;

	[SerializeField]
	private AnimationCurve xRotationCurve;

	[SerializeField]
	private AnimationCurve yRotationCurve;

	[SerializeField]
	private AnimationCurve zRotationCurve;

	[SerializeField]
	private ParticleSystem particle_sparks;

	[SerializeField]
	private ParticleSystem particle_smokeTrail;

	[SerializeField]
	private ParticleSystem particle_launch;

	[Range(0f, 1f)]
	[SerializeField]
	private float playLaunchTimeline;

	[SerializeField]
	private ParticleSystem particle_waterSplash;

	[Range(0f, 1f)]
	[SerializeField]
	private float playWaterSplashTimeline;

	[SerializeField]
	private Keypad launchKeypad;

	[SerializeField]
	private Transform transformToMove;

	[SerializeField]
	private GameObject flotationObject;

	[SerializeField]
	private SO_CameraShaker launchShakeSetting;

	[SerializeField]
	private SO_CameraShaker sparkShakeSetting;

	[SerializeField]
	private StudioEventEmitter emitter_Launch;

	private Vector3 startPosition;

	private Vector3 latestLaunchTargetLocalPositionXZ;

	private Raft_Network network;

	private bool launched;
}
