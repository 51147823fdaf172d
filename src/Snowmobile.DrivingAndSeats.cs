/*
 * Seats players on the snowmobile, takes them off again, and turns the local input into rigidbody
 * velocity and rotation. TryTakingSeat picks or checks a seat index in attachPlayerScripts, with
 * only the host choosing free seats. Seat 0 also restarts the engine emitter and copies the
 * current transform into networkPosition and networkEuler. The LeaveSeat overloads undo the carry
 * and call TriggerQue on the engine emitter once no seat is filled. HandleDrivingUpdate relies on
 * grounded, prevGrounded and notGroundedTimer being set before it runs, and PlayImpactSound either
 * plays locally or goes through the host.
 */
using UnityEngine;

public partial class Snowmobile {

    /// <summary>
    /// Empties each occupied seat through LeaveSeat(AttachPlayer), so a local rider gets mouse look
    /// back and the engine emitter gets TriggerQue after the last seat is left.
    /// </summary>
    public void MakeAllPlayersLeave() {
        foreach (var seat in attachPlayerScripts) {
            if (seat.HasPlayerAttached) {
                this.LeaveSeat(seat);
            }
        }
    }

    /// <summary>
    /// Zeroes the whole velocity, including the vertical part. It then makes the stored network
    /// pose equal the current transform.
    /// </summary>
    public void ResetToDefaults() {
        this.simulatedInput = Vector3.zero;

        this.body.velocity = Vector3.zero;
        this.notGroundedTimer = 0;
        this.detroyedByWater = false;

        if (this.emitter_engine != null) {
            emitter_engine.Stop();
        }

        this.ResetNetworkPropertiesToSnowmobile();
    }

    /// <summary>
    /// The emitter's velocity parameter is normalizedVelocity times 10, so 0.4 gives 4. The message
    /// carries the unscaled value.
    /// </summary>
    public void PlayImpactSound(float normalizedVelocity, bool networked) {
        float impactSpeed = normalizedVelocity * 10f;

        if (networked) {
            var msg = new Message_NetworkBehaviour_ID_Float(
                Messages.Snowmobile_Impact,
                Network.NetworkIDManager,
                ObjectIndex, normalizedVelocity);

            // The host broadcasts to the others and also plays here. A client only sends to the
            // host and plays nothing in this call.
            if (Raft_Network.IsHost) {
                Network.RPC(msg, Target.Other, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
                emitter_impact.SetParameter("velocity", impactSpeed);
                emitter_impact.Play();
            }
            else {
                Network.SendP2P(Network.HostID, msg, Steamworks.EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
            }
        }
        else {
            emitter_impact.SetParameter("velocity", impactSpeed);
            emitter_impact.Play();
        }
    }

    private void SetCustomPivot() {
        if (body != null) {
            body.centerOfMass = cutomCenterOfMass;
        }
    }

    private void SetEmissionAndLights(bool lightsOn) {
        if (light != null) {
            var targetIntensity = lightsOn ? 2f : 0f;
            // Moves a fraction of the remaining gap toward 2 or 0 each frame. With lightLerpSpeed
            // 5 at 60 fps, that is about 8% per frame. The light is disabled below 0.1, so a
            // fade-out ends switched off.
            light.intensity = Mathf.Lerp(light.intensity, targetIntensity, Time.deltaTime * lightLerpSpeed);
            light.enabled = light.intensity > 0.1f;

            if (snowmobileRenderer != null) {
                if (matPropBlock == null) {
                    matPropBlock = new MaterialPropertyBlock();
                }

                var mrn = snowmobileRenderer;
                // NOTE: Do not use renderer.material at anytime - that will instantiate the material!
                mrn.GetPropertyBlock(matPropBlock, 0);
                // The block was just read from material slot 0, so other overrides on that slot
                // are kept. The emission flips at once, unlike the fading light.
                matPropBlock.SetFloat("_EmissionSwitch", lightsOn ? 1 : 0);
                mrn.SetPropertyBlock(matPropBlock, 0);
            }
        }
    }

    private void HandleDrivingUpdate() {

        float thresholdToResetSimulatedInput = 0.15f;

        // Normalizing makes a diagonal press length 1 rather than about 1.41. No input stays at
        // zero.
        Vector3 targetInput = new Vector3(MyInput.GetAxis("Strafe"), 0f, MyInput.GetAxis("Walk"));
        targetInput.Normalize();

        // The smoothed value drives throttle and air control. Ground steering, the animation and
        // the gauge use the raw targetInput.
        simulatedInput = Vector3.Lerp(simulatedInput, targetInput, Time.deltaTime * simulatedInputSpeed);


        if (prevGrounded && !grounded && notGroundedTimer >= thresholdToResetSimulatedInput) {
            // NOTE: Must be after bool "grounded" re-assignment
            // if we fell off, reset the state, otherwise the snowmobile keeps driving unnaturally smooth the next time we activate it
            simulatedInput = Vector3.zero;
        }

        this.HandleAnimation(targetInput.x);

        if (speedGauge != null) {
            speedGauge.MapToGaugeTargetAngle(targetInput.z);
        }

        // Reversing means the local forward speed is below -0.1. This chooses the speed cap and
        // flips the sign of the turn.
        bool isReversing = body.transform.InverseTransformDirection(body.velocity).z < -0.1f;
        if (grounded) {
            Vector3 forward = transform.forward;
            Vector3 accelerationVelocity = simulatedInput.z * forward * this.acceleration * Time.deltaTime;

            Vector3 newVelocity = this.body.velocity + accelerationVelocity;
            float maxSpeed = isReversing ? maxReverseSpeed : this.maxSpeed;
            // Only horizontal speed is capped and the vertical part is kept, so falling is not
            // slowed. For example, a horizontal speed of 12 with a cap of 10 is scaled to 10 in
            // the same direction.
            Vector3 clampedVelocity = Vector3.ClampMagnitude(newVelocity.XZOnly(), maxSpeed);
            this.body.velocity = new Vector3(clampedVelocity.x, newVelocity.y, clampedVelocity.z);
        }

        if (grounded) {
            // Turn rate follows turnVsSpeedCurve, evaluated at the current speed.
            float rotationSpeed = maxRotationSpeed * turnVsSpeedCurve.Evaluate(velocityCalc.velocityMagnitude);

            if (isReversing) {
                rotationSpeed *= -1;
            }

            Vector3 rotationAdditive = Vector3.up * targetInput.x * rotationSpeed * Time.deltaTime;
            if (rotationAdditive != Vector3.zero) {
                body.MoveRotation(Quaternion.Euler(body.rotation.eulerAngles + rotationAdditive));
            }
        }
        else if (notGroundedTimer > thresholdToResetSimulatedInput) {
            // After 0.15 s in the air, forward input pitches the body at three quarters of
            // airControlSpeed. Sideways input rolls it at full airControlSpeed, with the roll sign
            // opposite to the input.
            Vector3 rotationAdditive = Vector3.right * simulatedInput.z * (airControlSpeed * 0.75f) * Time.deltaTime +
                                       Vector3.forward * -simulatedInput.x * (airControlSpeed) * Time.deltaTime;
            if (rotationAdditive != Vector3.zero) {
                body.MoveRotation(Quaternion.Euler(body.rotation.eulerAngles + rotationAdditive));
            }
        }
    }

    private void HandleAnimation(float xInput) {
        var driver = this.DrivingPlayer;
        if (animator != null && driver != null) {
            // Only for the local driver is the steer value smoothed and copied to the player's
            // VelocityX. Otherwise xInput is set directly.
            if (driver.IsLocalPlayer) {
                float steerx = animator.GetFloat("Steer");
                steerx = Mathf.Lerp(steerx, xInput, Time.deltaTime * animationSpeed);
                animator.SetFloat("Steer", steerx);
                DrivingPlayer.Animator.anim.SetFloat("VelocityX", steerx);
            }
            else {
                animator.SetFloat("Steer", xInput);
            }
        }
    }

    /// <summary>
    /// Host assigns new players a free seat and refuses occupied ones.
    /// A client accepts the seat index it is given.
    /// </summary>
    private bool TryTakingSeat(Network_Player player, ref int seatIndex) {
        AttachPlayer seat = null;
        // Only the host with a negative index searches, and it takes the lowest free seat. If
        // every seat is taken, seatIndex stays negative and the call returns false.
        if (Raft_Network.IsHost && seatIndex < 0) {
            for (int i = 0; i < attachPlayerScripts.Length; i++) {
                if (!attachPlayerScripts[i].HasPlayerAttached) {
                    seatIndex = i;
                    break;
                }
            }
        }

        if (seatIndex >= 0 && seatIndex < this.attachPlayerScripts.Length) {
            var tmpSeat = this.attachPlayerScripts[seatIndex];
            // A client accepts the index even if its copy shows the seat taken, while the host
            // refuses an occupied seat. An out-of-range index fails for both.
            if (!Raft_Network.IsHost || !tmpSeat.HasPlayerAttached) {
                seat = tmpSeat;
            }
        }

        if (seat == null) {
            return false;
        }

        if (seatIndex == 0) {
            if (emitter_engine != null) {
                emitter_engine.Stop();
                emitter_engine.Play();
            }

            this.ResetNetworkPropertiesToSnowmobile();
        }

        seat.StartCarryingPlayer(player, true);
        // Clears leftover external velocity and pivot offset before riding. For the local player,
        // mouse look becomes child-relative, the idle animation is set and canLeave is cleared.
        player.PersonController.externalVelocity = Vector3.zero;
        player.PersonController.ResetPlayerPivotToOriginal();
        if (player.IsLocalPlayer) {
            player.PlayerScript.mouseLookXScript.isChild = true;
            player.PlayerScript.mouseLookXScript.ResetRotations();

            player.Animator.SetAnimation(PlayerAnimation.Index_0_Idle, false);
            this.canLeave = false;
        }

        return true;
    }

    /// <summary>
    /// Returns false when the player is null or sits in no seat.
    /// </summary>
    private bool LeaveSeat(Network_Player player) {
        if (player == null) { return false; }
        foreach (var seat in this.attachPlayerScripts) {
            if (seat != null && seat.carriedPlayer == player) {
                return this.LeaveSeat(seat);
            }
        }

        return false;
    }

    private bool LeaveSeat(AttachPlayer attachScript) {
        if (attachScript == null || attachScript.carriedPlayer == null) return false;

        Network_Player player = attachScript.carriedPlayer;

        attachScript.StopCarryingPlayer(true, false);
        if (player.IsLocalPlayer) {
            player.PlayerScript.mouseLookXScript.isChild = false;

            player.PlayerScript.mouseLookXScript.SetTargetRotXToCurrentRotation();
        }

        // Counted after StopCarryingPlayer, so the last rider to leave sees zero.
        if (this.GetPlayerCountInSeats() == 0 && emitter_engine != null) {
            emitter_engine.TriggerQue();
        }

        return true;
    }

    private void ResetNetworkPropertiesToSnowmobile() {
        networkPosition = transform.position;
        networkEuler = transform.eulerAngles;
    }

    /// <summary>
    /// Null or empty seat entries are not counted.
    /// </summary>
    private int GetPlayerCountInSeats() {
        if (attachPlayerScripts == null) return 0;

        int count = 0;

        for (int i = 0; i < attachPlayerScripts.Length; i++) {
            AttachPlayer attachScript = attachPlayerScripts[i];
            if (attachScript != null && attachScript.HasPlayerAttached) {
                count++;
            }
        }

        return count;
    }
}
