/*
 * An object thrown from the hand on a line and pulled back (fishing bobber, shark bait, anchor).
 * The local player throws it with the left mouse button while it is in hand and CanThrow is set:
 * it leaves the hand with throwForce along the camera's forward direction, CanThrow is cleared
 * and Action_OnThrow fires. When it reaches the sea surface it is InWater and Action_OnWaterHit
 * fires (remote copies check through LookForWaterHitRemoteClient). Hitting something solid stops
 * it. PickupThrowable puts it back in the hand; IsLocked blocks throwing.
 */
using System;
using UnityEngine;

public class Throwable : MonoBehaviour
{
	public Transform throwableObject;
	public Rigidbody throwableObjectBody;
	public Collider throwablePhysicsCollider;
	public WaterFloatDravelin2 waterFloat;
	public float throwForce = 10f;
	public float waterSurfaceHeight;
	[HideInInspector]
	public bool setThrowableToSurface = true;

	public Action Action_OnThrow;
	public Action Action_OnWaterHit;

	public bool CanThrow { get; set; } = true;
	public bool IsLocked { get; set; }
	public bool InHand { get; private set; } = true;
	public bool InWater { get; private set; }

	private Network_Player playerNetwork;
	private Transform handParent;
	private Vector3 handLocalPosition;
	private Quaternion handLocalRotation;
	private int pickupFrame = -1;

	private void Awake()
	{
		if (throwableObject != null)
		{
			handParent = throwableObject.parent;
			handLocalPosition = throwableObject.localPosition;
			handLocalRotation = throwableObject.localRotation;
		}
	}

	private void Start()
	{
		playerNetwork = GetComponentInParent<Network_Player>();
	}

	private void Update()
	{
		if (playerNetwork == null || !playerNetwork.IsLocalPlayer || throwableObject == null)
		{
			return;
		}
		if (InHand)
		{
			if (CanThrow && !IsLocked && pickupFrame != Time.frameCount && CanvasHelper.ActiveMenu == MenuType.None && MyInput.GetButtonDown("LMB"))
			{
				Throw(playerNetwork.CameraTransform.forward * throwForce);
			}
		}
		else if (!InWater)
		{
			CheckWaterHit();
		}
	}

	/// <summary>
	/// Out of the hand with the given force: the local player's throw is along the camera; the other
	/// players' copies repeat it with the force that was sent (Hook).
	/// </summary>
	public void Throw(Vector3 force)
	{
		InHand = false;
		InWater = false;
		CanThrow = false;
		throwableObject.SetParent(null);
		if (throwableObjectBody != null)
		{
			throwableObjectBody.isKinematic = false;
			throwableObjectBody.AddForce(force, ForceMode.Impulse);
		}
		Action_OnThrow?.Invoke();
	}

	public void LookForWaterHitRemoteClient()
	{
		CheckWaterHit();
	}

	private void CheckWaterHit()
	{
		if (throwableObject == null || throwableObject.position.y > waterSurfaceHeight)
		{
			return;
		}
		InWater = true;
		if (waterFloat != null)
		{
			waterFloat.setToSurface = setThrowableToSurface;
		}
		Action_OnWaterHit?.Invoke();
	}

	public void OnThrowablePhysicsImpact(Collision collision)
	{
		if (InHand || InWater || throwableObjectBody == null)
		{
			return;
		}
		throwableObjectBody.velocity = Vector3.zero;
		throwableObjectBody.isKinematic = true;
	}

	/// <summary>
	/// Back into the hand; with resetPosition it also goes back to its place in the hand.
	/// </summary>
	public void PickupThrowable(bool resetPosition)
	{
		InHand = true;
		InWater = false;
		// The button press that pulled it back must not throw it again in the same frame.
		pickupFrame = Time.frameCount;
		if (throwableObject == null)
		{
			return;
		}
		if (throwableObject.parent != handParent && handParent != null)
		{
			throwableObject.SetParent(handParent);
		}
		if (resetPosition)
		{
			throwableObject.localPosition = handLocalPosition;
			throwableObject.localRotation = handLocalRotation;
		}
		if (throwableObjectBody != null)
		{
			throwableObjectBody.isKinematic = true;
		}
	}

	public void ResetCanThrow()
	{
		CanThrow = true;
	}
}
