/*
 * A jump obstacle that sinks along its up axis and rises again when something enters its trigger
 * box, kept in step across players. Only the host listens to the trigger. It starts the animation
 * locally and, if that actually started, sends a reliable StartSinkingJumpObstacle message, which
 * clients handle in Deserialize by running the same animation. Disabling the object snaps it back
 * to its resting position.
 */
using System.Collections;
using FMODUnity;
using Steamworks;
using UnityEngine;

public class SinkingObstacle : MonoBehaviour_ID_Network {
	[SerializeField]
	private Transform sinkTransform;

	[SerializeField]
	private float sinkDepth = 1f;

	[SerializeField]
	private float animationTime = 1f;

	[SerializeField]
	private bool sinking;

	[SerializeField]
	private TriggerBoxEnterAction triggerBoxEnter;

	[SerializeField]
	private ParticleController particleController;

	[SerializeField]
	private StudioEventEmitter sinkingEmitter;

	private Raft_Network network;

	private Vector3 startPosition;

	private void OnDisable() {
		ResetSink();
	}

	private void Awake() {
		// The resting position is captured once; ResetSink and the end of Sink both return to it.
		startPosition = sinkTransform.localPosition;
		if (Raft_Network.IsHost) {
			triggerBoxEnter.OnTriggerAction += OnTriggerBoxEnter;
		}
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		if (Raft_Network.IsHost) {
			triggerBoxEnter.OnTriggerAction -= OnTriggerBoxEnter;
		}
	}

	private void Start() {
		network = ComponentManager<Raft_Network>.Value;
	}

	private void OnTriggerBoxEnter(Collider other) {
		RPC_StartSinking();
	}

	private void RPC_StartSinking() {
		// The message goes out only when StartSinking returns true, so triggers that arrive while
		// the obstacle is already sinking are not broadcast.
		if (Raft_Network.IsHost && StartSinking()) {
			Message_NetworkBehaviour_ID message = new Message_NetworkBehaviour_ID(Messages.StartSinkingJumpObstacle, network.NetworkIDManager, ObjectIndex);
			network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
		}
	}

	private bool StartSinking() {
		// The busy check applies only on the host; a client receiving the message always restarts
		// from the resting position.
		if (Raft_Network.IsHost && sinking) {
			return false;
		}
		// Stops any running Sink and snaps back before starting a new one.
		ResetSink();
		StartCoroutine(Sink());
		if (particleController != null) {
			particleController.PlayParticles();
		}
		return true;
	}

	private void ResetSink() {
		StopAllCoroutines();
		sinkTransform.localPosition = startPosition;
		sinking = false;
	}

	/// <summary>
	/// Each half takes animationTime/2: down from the start position to endPosition, then back up.
	/// E.g. with animationTime 1, at 0.25 s num is 0.5 and the platform is halfway down; at 0.5 s
	/// it reaches the bottom and the timer restarts for rising. Lerp clamps num above 1, so the
	/// overshooting frame lands exactly on the endpoint.
	/// </summary>
	private IEnumerator Sink() {
		sinking = true;
		float startTime = Time.time;
		float halfAnimationTime = animationTime / 2f;
		bool rising = false;
		Vector3 endPosition = sinkTransform.localPosition - sinkTransform.up * sinkDepth;
		sinkingEmitter.PlaySafe();
		while (true) {
			float num = (Time.time - startTime) / halfAnimationTime;
			// The depth parameter runs from 0 to 1 in each half, restarting when rising begins.
			sinkingEmitter.SetParameter("depth", num);
			Vector3 vector = (rising ? endPosition : startPosition);
			Vector3 vector2 = (rising ? startPosition : endPosition);
			sinkTransform.localPosition = Vector3.Lerp(vector, vector2, num);
			if (num >= 1f) {
				if (rising) {
					break;
				}
				rising = true;
				startTime = Time.time;
			}
			yield return null;
		}
		sinkTransform.localPosition = startPosition;
		sinking = false;
		if (particleController != null) {
			particleController.StopParticles();
		}
		sinkingEmitter.StopSafe();
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
		Messages type = msg.Type;
		if (type == Messages.StartSinkingJumpObstacle) {
			return StartSinking();
		}
		return base.Deserialize(msg, remoteID);
	}
}
