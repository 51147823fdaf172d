/*
 * Adds a drop-into-water phase to floating. Activate turns on gravity, stops surface following and
 * zeroes lerpSpeed. LateUpdate then watches for the object going more than 0.1 below the smoothed
 * surface height. On that hit it unparents the object, turns off gravity, raises OnHitWater and
 * drags a rigidbody's velocity down until it is nearly still, then makes it kinematic and resumes
 * surface following. Meanwhile lerpSpeed climbs back toward its original value, quickly when the
 * fall started in the air. DeActivate and Reset return the body to a kinematic, non-floating
 * state.
 */
using System;
using UnityEngine;

public class WaterFloatDravelin_Rigidbody : WaterFloatOxygenBounds
{
    [SerializeField]
    private Rigidbody body = null;

    [HideInInspector]
    public float originalLerpSpeed;
    [SerializeField]
    bool active = true;
    [SerializeField]
    private float waterDrag = 3f;

    public bool HitWater { get; private set; }
    private bool _isVelocityZero = false;
    public bool IsVelocityZero {
        // With a rigidbody the flag comes from velocity (squared speed under 0.1); without one it
        // is whatever was last set.
        get => body == null ? _isVelocityZero : body.velocity.sqrMagnitude < 0.1f;
        set { if (body == null) _isVelocityZero = value; }
    }
    public Action OnHitWater;
    protected virtual bool CanBeSetToSurface => true;

    protected override void Awake() {
        base.Awake();
        originalLerpSpeed = lerpSpeed;
    }

    protected override void OnEnable() {
        base.OnEnable();
        if (active)
            Activate();
    }
    private bool cameFromAir = false;
    protected override void LateUpdate() {
        if (!active) {
            SetToSurface();
            return;
        }
        if (setToSurface && lerpSpeed != originalLerpSpeed) {
            // Speed of recovery per second: after a fall from the air, a lerpSpeed of 10 is
            // restored from 0 in 5 seconds; otherwise, at 0.1 per second, it takes 100 seconds.
            float lerpAmount = cameFromAir ? 2f : 0.1f;
            lerpSpeed = Mathf.MoveTowards(lerpSpeed, originalLerpSpeed, Time.deltaTime * lerpAmount);
        }

        base.LateUpdate();

        if (body == null || !body.isKinematic) {
            // Hit handling is skipped for a kinematic body, so once the body has settled it does
            // not run again until Activate.
            if (transform.position.y < PrevYPos - 0.1f) {
                if (transform.parent != null)
                    transform.SetParent(null);

                if (body != null) {
                    if (body.useGravity) {
                        // Because gravity is cleared here, OnHitWater fires only once per fall for
                        // a rigidbody.
                        body.useGravity = false;

                        if (CanBeSetToSurface)
                            OnHitWater?.Invoke();
                    }
                
                    body.velocity = Vector3.Lerp(body.velocity, Vector3.zero, Time.deltaTime * waterDrag);
                    if (body.velocity.sqrMagnitude < 0.1f && CanBeSetToSurface) {
                        body.velocity = Vector3.zero;
                        body.isKinematic = true;
                        setToSurface = true;
                    }
                }
                else {
                    if (!HitWater) {
                        HitWater = true;
                        OnHitWater?.Invoke();
                    }
                    if (IsVelocityZero && CanBeSetToSurface) {
                        setToSurface = true;
                    }
                }
            }
        }
    }

    public bool IsAboveWaterLevel() => transform.position.y > PrevYPos;


    public bool IsActive() {
        return active;
    }

    public void Activate() {
        active = true;
        if (body != null) {
            body.isKinematic = false;
            body.useGravity = true;
        }
        setToSurface = false;
        // Anything above -0.2 counts as a fall from the air; starting lower counts as already in
        // water, so HitWater starts true and, without a body, no hit event fires.
        cameFromAir = transform.position.y > -0.2f;
        HitWater = !cameFromAir;
        lerpSpeed = 0;
    }

    public void DeActivate() {
        active = false;
        Reset();
    }

    public void Reset() {
        if (body != null) {
            body.isKinematic = true;
            body.useGravity = false;
        }
        setToSurface = false;
        cameFromAir = false;
        HitWater = false;
        IsVelocityZero = false;
        lerpSpeed = 0;
    }

    public void SetBody(Rigidbody body) {
        this.body = body;
    }
}
