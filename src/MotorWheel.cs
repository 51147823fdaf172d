/*
 * Motor wheel block that burns tank fuel while its engine switch is on, pushes the raft along its
 * flattened forward axis, and drives the wheel spin, engine sounds, particles and animators. On a
 * button press, the host applies the change and relays it, while a client only forwards it to the
 * host; incoming messages are applied in Deserialize. The MotorState getter recomputes the running
 * state on every read and fires the dirty callbacks when it changes. Because Update reads it each
 * frame, that is where toggles and empty tanks turn into sound and animation changes. Nothing runs
 * until OnBlockPlaced registers the wheel.
 */
using System;
using FMODUnity;
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(RaycastInteractable))]
public class MotorWheel : MonoBehaviour_ID_Network
{
	public enum WeightStrength
	{
		StrongEnough,
		Weak,
		NotStrongEnough
	}

	public Action OnMotorDirty;

	private bool _motorState;

	[SerializeField]
	private int _motorStrenght = 10;

	[SerializeField]
	private int _extraMotorStrength = 5;

	[SerializeField]
	private float _raftSpeed = 0.1f;

	[SerializeField]
	private float timePerFuel = 60f;

	public MotorwheelFuelTank FuelTank;

	[SerializeField]
	private InteractionMotorWheelPowerButton button_EngineOnOff;

	[SerializeField]
	private BlockButton button_ChangeDirection;

	[SerializeField]
	private Transform motorWheel;

	[SerializeField]
	private float wheelRotationSpeed = 15f;

	private float currentRotationSpeed = 1f;

	public bool rotatesForward;

	public bool engineSwitchOn;

	[SerializeField]
	private float waterParticleTimer = 0.4f;

	[SerializeField]
	private float waterParticleInterval = 0.4f;

	[SerializeField]
	private Animator animator_engine;

	[SerializeField]
	private Animator animator_wheel;

	[SerializeField]
	private ParticleSystem[] waterParticles;

	[SerializeField]
	[Range(0f, 1f)]
	private float jitterChance = 0.4f;

	[SerializeField]
	[EventRef]
	protected string eventRef_lever = string.Empty;

	[SerializeField]
	protected StudioEventEmitterSustain eventEmitter_boiler;

	[SerializeField]
	protected StudioEventEmitterSustain eventEmitter_engine;

	[SerializeField]
	protected StudioEventEmitterSustain eventEmitter_waterWheel;

	private DisplayTextManager displayText;

	private Raft_Network network;

	private bool isDisplayingText;

	private bool hasBeenPlaced;

	/// <summary>
	/// Reads MotorState, so checking it can itself fire the dirty callbacks.
	/// </summary>
	public bool CanStartEngine => FuelTank.CurrentTankAmount > 0f && !MotorState;

	/// <summary>
	/// This and the next two properties report zero whenever the motor is not running, so callers
	/// never need their own on/off check.
	/// </summary>
	public int MotorStrength
	{
		get
		{
			if (!MotorState)
			{
				return 0;
			}
			return _motorStrenght;
		}
	}

	public int ExtraMotorStrength
	{
		get
		{
			if (!MotorState)
			{
				return 0;
			}
			return _extraMotorStrength;
		}
	}

	public float RaftSpeed
	{
		get
		{
			if (!MotorState)
			{
				return 0f;
			}
			return _raftSpeed;
		}
	}

	/// <summary>
	/// The getter has side effects. It derives the state from fuel above zero and the switch, and
	/// calls SendOnMotorDirty only when the result differs from the cached value, so the event
	/// fires once per change. The setter writes the cache without firing anything.
	/// </summary>
	public bool MotorState
	{
		get
		{
			bool motorState = _motorState;
			if (FuelTank.CurrentTankAmount <= 0f || !engineSwitchOn)
			{
				_motorState = false;
			}
			else if (engineSwitchOn)
			{
				_motorState = true;
			}
			if (motorState != _motorState)
			{
				SendOnMotorDirty();
			}
			return _motorState;
		}
		set
		{
			_motorState = value;
		}
	}

	public Vector3 PushDirection
	{
		get
		{
			// Example: a forward vector of (0, 0.5, 1) becomes (0, 0, 1), and is flipped to (0, 0,
			// -1) when rotatesForward is set.
			if (!engineSwitchOn || !MotorState)
			{
				return Vector3.zero;
			}
			Vector3 result = base.transform.forward;
			result.y = 0f;
			if (rotatesForward)
			{
				return -result;
			}
			return result;
		}
	}

	protected void Awake()
	{
		// Only the host pushes gauge changes out to the other players.
		if (Raft_Network.IsHost)
		{
			FuelTank.tankGauge.OnGaugeUpdateAction += SendUpdateGuageMeterNetworked;
		}
		if (button_EngineOnOff != null)
		{
			button_EngineOnOff.OnButtonPressed += OnButtonPressed_ToggleEngine;
			button_ChangeDirection.OnButtonPressed += OnButtonPressed_ChangeDirection;
		}
		currentRotationSpeed = wheelRotationSpeed;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Network ID and velocity manager cleanup applies only to wheels that OnBlockPlaced
		// registered.
		if (hasBeenPlaced)
		{
			button_EngineOnOff.OnButtonPressed -= OnButtonPressed_ToggleEngine;
			button_ChangeDirection.OnButtonPressed -= OnButtonPressed_ChangeDirection;
			NetworkIDManager.RemoveNetworkID(this);
			RaftVelocityManager.RemoveMotor(this);
		}
	}

	public void Update()
	{
		if (!hasBeenPlaced)
		{
			return;
		}
		if (MotorState)
		{
			// An overloaded raft still spins the wheel but burns no fuel. With timePerFuel at 60,
			// a running wheel drains one tank unit per 60 seconds.
			if (RaftVelocityManager.MotorWheelWeightStrength != WeightStrength.NotStrongEnough)
			{
				FuelTank.ModifyTank(null, (0f - Time.deltaTime) / timePerFuel);
			}
			RotateWheel();
			SimulateWaterInteraction();
			HandleWeightStrengthAnimation();
		}
	}

	private void OnBlockPlaced()
	{
		network = ComponentManager<Raft_Network>.Value;
		displayText = ComponentManager<DisplayTextManager>.Value;
		// hasBeenPlaced gates both Update and the cleanup in OnDestroy.
		hasBeenPlaced = true;
		InitializeFuel();
		NetworkIDManager.AddNetworkID(this);
		RaftVelocityManager.AddMotor(this);
	}

	public void OnButtonPressed_ToggleEngine()
	{
		// The host applies the toggle and relays it to everyone else; a client only sends the
		// request to the host and changes nothing locally here.
		Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.MotorWheel_PowerButton, network.NetworkIDManager, ObjectIndex);
		if (Raft_Network.IsHost)
		{
			ToggleEngine();
			network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	public void OnButtonPressed_ChangeDirection()
	{
		// Uses the same host/client split as the power button.
		Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.MotorWheel_Inverse, network.NetworkIDManager, ObjectIndex);
		if (Raft_Network.IsHost)
		{
			InversePushDirection();
			network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
		else
		{
			network.SendP2P(network.HostID, message, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private void SendUpdateGuageMeterNetworked()
	{
		FuelTank.SendTankSetValueMessage(network.GetLocalPlayer());
	}

	private void InitializeFuel()
	{
	}

	private void RotateWheel()
	{
		if (motorWheel == null)
		{
			Debug.Log("Motor wheel is null, add to inspector");
			return;
		}
		bool flag = false;
		// num scales the spin: at 1 the wheel turns at the full wheelRotationSpeed, and at 0 it
		// falls back to a quarter of that speed with random stalls.
		float num = 1f - RaftVelocityManager.MotorWheelWeightStrengthNormalized;
		// With jitterChance at 0.4, the check passes when Random.value exceeds 0.6, so about 40%
		// of frames skip the rotation.
		if (num == 0f && UnityEngine.Random.value > 1f - jitterChance)
		{
			flag = true;
		}
		float num2 = 0f;
		if (num == 0f)
		{
			// The sign follows direction and is positive unless rotatesForward is set; for
			// example, wheelRotationSpeed 15 at num 0 gives 3.75 or -3.75.
			num2 = wheelRotationSpeed * 0.25f * ((!rotatesForward) ? 1 : (-1));
		}
		else
		{
			num2 = wheelRotationSpeed * num * ((!rotatesForward) ? 1 : (-1));
		}
		// Eases toward the target at deltaTime*2 per frame, so a direction change slows the wheel
		// down before it reverses.
		currentRotationSpeed = Mathf.Lerp(currentRotationSpeed, num2, Time.deltaTime * 2f);
		float num3 = 0f;
		if (num == 1f)
		{
			num3 = 3f;
		}
		else if (num > 0f)
		{
			num3 = 1f;
		}
		// While the current spin still opposes the target after a direction change, the RPM target
		// drops to 0.
		if ((num2 > 0f && currentRotationSpeed < 0f) || (num2 < 0f && currentRotationSpeed > 0f))
		{
			num3 = 0f;
		}
		float parameter = eventEmitter_engine.eventEmitter.GetParameter("RPM");
		// RPM moves at most 4 units per second toward 0, 1 or 3, and the engine and wheel emitters
		// share the same value.
		parameter = Mathf.MoveTowards(parameter, num3, Time.deltaTime * 4f);
		eventEmitter_engine.eventEmitter.SetParameter("RPM", parameter);
		eventEmitter_waterWheel.eventEmitter.SetParameter("RPM", parameter);
		if (!flag)
		{
			motorWheel.Rotate(Vector3.forward * currentRotationSpeed * Time.deltaTime);
		}
	}

	private void SimulateWaterInteraction()
	{
		waterParticleTimer += Time.deltaTime;
		WeightStrength motorWheelWeightStrength = RaftVelocityManager.MotorWheelWeightStrength;
		// The timer keeps counting while the raft is overloaded, so splashes play on the first
		// eligible frame after the load eases.
		if (motorWheelWeightStrength != WeightStrength.NotStrongEnough && waterParticleTimer > waterParticleInterval)
		{
			waterParticleTimer = 0f;
			for (int i = 0; i < waterParticles.Length; i++)
			{
				waterParticles[i].Play();
			}
		}
	}

	/// <summary>
	/// Runs after every state change: it restarts or winds down the sounds, lets the host resend
	/// the tank value, and sets the animators' On flag from the cached state.
	/// </summary>
	private void LocalOnMotorDirty()
	{
		HandleSounds();
		if (Raft_Network.IsHost)
		{
			FuelTank.SendTankSetValueMessage();
		}
		if (animator_engine != null)
		{
			animator_engine.SetBool("On", _motorState);
		}
		if (animator_wheel != null)
		{
			animator_wheel.SetBool("On", _motorState);
		}
	}

	private void HandleWeightStrengthAnimation()
	{
		if (animator_engine != null)
		{
			animator_engine.SetFloat("HeavyAmount", 2f * RaftVelocityManager.MotorWheelWeightStrengthNormalized);
		}
	}

	private void HandleSounds()
	{
		if (_motorState)
		{
			// Stopping before playing restarts any emitters that were still playing.
			eventEmitter_engine.eventEmitter.Stop();
			eventEmitter_waterWheel.eventEmitter.Stop();
			eventEmitter_boiler.eventEmitter.Stop();
			eventEmitter_engine.eventEmitter.Play();
			eventEmitter_waterWheel.eventEmitter.Play();
			eventEmitter_boiler.eventEmitter.Play();
		}
		else
		{
			eventEmitter_engine.eventEmitter.TriggerQue();
			eventEmitter_boiler.eventEmitter.TriggerQue();
			eventEmitter_waterWheel.eventEmitter.TriggerQue();
		}
	}

	public void RestoreMotor(RGD_MotorWheel rgd_motor)
	{
		// The animators' On flag below uses the cached _motorState, which the next MotorState read
		// recomputes.
		rotatesForward = rgd_motor.isRotatingForward;
		engineSwitchOn = rgd_motor.isEngineTurnedOn;
		if (rgd_motor.rgdTank != null)
		{
			rgd_motor.rgdTank.RestoreTank(FuelTank);
		}
		if (animator_engine != null)
		{
			animator_engine.SetBool("On", _motorState);
			animator_engine.SetBool("Lever", engineSwitchOn);
		}
		if (animator_wheel != null)
		{
			animator_wheel.SetBool("On", _motorState);
			// The wheel's Lever flag is the inverse of rotatesForward, matching
			// InversePushDirection.
			animator_wheel.SetBool("Lever", !rotatesForward);
		}
	}

	public void SendOnMotorDirty()
	{
		OnMotorDirty?.Invoke();
		LocalOnMotorDirty();
	}

	public void ToggleEngine()
	{
		// Flipping the switch alone fires no dirty event; the next MotorState read, normally in
		// Update, picks up the change.
		engineSwitchOn = !engineSwitchOn;
		if (animator_engine != null)
		{
			animator_engine.SetBool("Lever", engineSwitchOn);
		}
		RuntimeManager.PlayOneShotSafe(eventRef_lever, button_EngineOnOff.transform.position);
	}

	public void InversePushDirection()
	{
		rotatesForward = !rotatesForward;
		// A direction change does not alter MotorState, so the host fires the dirty event here to
		// restart the sounds and resend the tank value.
		if (Raft_Network.IsHost)
		{
			SendOnMotorDirty();
		}
		if (animator_wheel != null)
		{
			animator_wheel.SetBool("Lever", !rotatesForward);
		}
		RuntimeManager.PlayOneShotSafe(eventRef_lever, button_ChangeDirection.transform.position);
	}

	public override RGD Serialize_Save()
	{
		return new RGD_MotorWheel(RGDType.Block_Motor_Wheel, this);
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		switch (msg.Type)
		{
		case Messages.MotorWheel_PowerButton:
			ToggleEngine();
			return true;
		case Messages.MotorWheel_Inverse:
			InversePushDirection();
			return true;
		// Tank messages are passed to the fuel tank; the set-value case always reports false.
		case Messages.Tank:
			return FuelTank.OnTankModifyMessage(msg as Message_Tank);
		case Messages.Tank_SetValue:
			FuelTank.OnTankSetValueMessage(msg as Message_Tank);
			return false;
		default:
			return false;
		}
	}
}
