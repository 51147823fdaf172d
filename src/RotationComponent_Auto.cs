/*
 * Spins a RotationComponent at a constant speed every frame and keeps networked copies in step in
 * one of two ways. In Automatic mode, the host rotates through RotateNetworked while other peers
 * rotate locally. In Parameters mode, every peer rotates locally and the host periodically sends
 * its local Euler angles; receivers apply them only when the local player is farther away than a
 * set distance.
 */
using Steamworks;
using UnityEngine;

[RequireComponent(typeof(Challenge_Pipe))]
[RequireComponent(typeof(LandmarkItem_ChallengePipe))]
public class RotationComponent_Auto : RotationComponent {
    public float automaticRotationSpeed = 1f;

    [SerializeField]
    private NetworkUpdateMode networkUpdateMode;

    [SerializeField]
    private float networkSendRateSeconds = 1f;

    /// <summary>
    /// Receivers snap to the host's angles only when the local player's feet are farther than this
    /// from the rotating transform; at 0, any positive distance snaps.
    /// </summary>
    [SerializeField]
    private float clientSideMinimumPlayerDistanceToSnapToHostRotation;

    private float lastSendTimeStamp;

    private void Update() {
        var rotationSpeed = GetRotationSpeed();

        if (invertRotation) {
            rotationSpeed *= -1f;
        }

        if (networkUpdateMode == NetworkUpdateMode.Automatic && Raft_Network.IsHost) {
            RotateNetworked(rotationSpeed * Time.deltaTime);
        } else {
            Rotate(rotationSpeed * Time.deltaTime);
        }

        if (Raft_Network.IsHost && networkUpdateMode == NetworkUpdateMode.Parameters) {
            HandleHostSending();
        }
    }

    public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID) {
        var messageType = msg.Type;

        if (messageType == Messages.RotationComponentRequestRotation) {
            var requestMessage = msg as Message_RotationComponentSetRotation;
            // The message is handled here and then still passed on to the base class.
            HandleClientSideRotationRequest(requestMessage);
        }

        return base.Deserialize(msg, remoteID);
    }

    private void HandleHostSending() {
        // Example: with the default rate of 1 s, a host frame at 3.02 s after a send at 2.0 s
        // sends again; at most one send goes out per frame.
        if (Time.time - lastSendTimeStamp > networkSendRateSeconds) {
            lastSendTimeStamp = Time.time;
            // Uses the set-rotation message class under the RotationComponentRequestRotation type,
            // which Deserialize checks on the receiving side.
            var message = new Message_RotationComponentSetRotation(Messages.RotationComponentRequestRotation, network.NetworkIDManager, targetTrackedNetworkID.ObjectIndex, rotationTransform.localEulerAngles);
            network.RPC(message, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
        }
    }

    private float GetRotationSpeed() {
        return automaticRotationSpeed;
    }

    private void HandleClientSideRotationRequest(Message_RotationComponentSetRotation msg) {
        if (networkUpdateMode == NetworkUpdateMode.Parameters) {
            // Without a local player, there is no distance to compare, so the host's angles are
            // ignored.
            if (localPlayer == null) {
                return;
            }

            if (Vector3.Distance(localPlayer.FeetPosition, rotationTransform.position) > clientSideMinimumPlayerDistanceToSnapToHostRotation) {
                SetRotation(msg.Euler);
            }
        } else {
            Debug.LogError($"Somehow rotation compnent set to update reciever, rotation request message, this is not intented", gameObject); ;
        }
    }

    private enum NetworkUpdateMode {
        Automatic,
        Parameters
    }

    private enum RotationMode {
        Linear,
        AnimationCurve
    }
}
