/*
 * Turns this transform from mouse movement on the chosen axes. Input adds up into target angles,
 * and the shown angles ease toward those targets each frame. Input is ignored while a menu is
 * open, and a lock pins the local rotation to the value captured when locking. Sensitivity and Y
 * inversion come from the Settings found in Start. Other code can set targets, reset the angles,
 * copy them to another MouseLook, or resync the targets with the transform.
 */
using UnityEngine;

public class MouseLook : MonoBehaviour 
{
	public RotationAxes axes;

	public float minimumX = -360f;
	public float maximumX = 360f;
	public float minimumY = -60f;
	public float maximumY = 60F;
	public float lerpSpeed = 3F;
	public float fallbackSensitivity = 1f;
	public bool clampX, clampY;
	public bool isChild;
	/// <summary>
	/// A lerpSpeed of zero or less makes rotation follow the target in the same frame.
	/// </summary>
	public bool Lerp => lerpSpeed > 0;

	/// <summary>
	/// rotX is yaw (Euler y) and rotY is pitch (Euler x).
	/// </summary>
	public float rotX { get; private set; }
	public float rotY { get; private set; }

	float targetRotX, targetRotY;
	private bool rotationLocked;

	private Vector3 lockedEulerRoation;

	private Settings settings;

	private void Start()
	{
		settings = ComponentManager<Settings>.Value;
	}

	void Update () 
	{
		// Returning here leaves the targets untouched, so mouse movement while a menu is open is
		// dropped, not queued.
		if (CanvasHelper.ActiveMenu != MenuType.None) { return; }

		if (rotationLocked)
		{
			// Rewritten every frame, so rotations from other code are undone while locked; the
			// lock always uses local angles, even when isChild is false.
			transform.localEulerAngles = lockedEulerRoation;
			return;
		}

		if (axes == RotationAxes.MouseX)
		{
			targetRotX += Input.GetAxis ("Mouse X") * Sensitivity;
			if (clampX) { targetRotX = Mathf.Clamp(targetRotX, minimumX, maximumX); }

			// Each frame closes deltaTime times lerpSpeed of the remaining gap; at 60 fps with
			// lerpSpeed 3, that is 5% per frame.
			if (Lerp) { rotX = Mathf.Lerp(rotX, targetRotX, Time.deltaTime * lerpSpeed); }
			else{ rotX = targetRotX; }

			if (isChild)
			{
				transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, rotX, transform.localEulerAngles.z);
			}
			else
			{
				transform.eulerAngles = new Vector3 (transform.eulerAngles.x, rotX, transform.eulerAngles.z);
			}
		} 
		else if (axes == RotationAxes.MouseY) 
		{
			// Unless inverted, moving the mouse up gives a negative pitch, which tilts the view up
			// in Unity.
			targetRotY += Input.GetAxis ("Mouse Y") * Sensitivity * (InvertMouseY ? 1 : -1);
			if (clampY) { targetRotY = Mathf.Clamp(targetRotY, minimumY, maximumY); }

			if (Lerp) { rotY = Mathf.Lerp(rotY, targetRotY, Time.deltaTime * lerpSpeed); }
			else{ rotY = targetRotY; }

			if (isChild)
			{
				transform.localEulerAngles = new Vector3 (rotY, transform.localEulerAngles.y, transform.localEulerAngles.z);
			}
			else
			{
				transform.eulerAngles = new Vector3 (rotY, transform.eulerAngles.y, transform.eulerAngles.z);
			}
		} 
		else if (axes == RotationAxes.MouseXAndY) 
		{
			targetRotY += Input.GetAxis ("Mouse Y") * Sensitivity * (InvertMouseY ? 1 : -1);
			if (clampY) { targetRotY = Mathf.Clamp(targetRotY, minimumY, maximumY); }

			if (Lerp) { rotY = Mathf.Lerp(rotY, targetRotY, Time.deltaTime * lerpSpeed); }
			else{ rotY = targetRotY; }



			targetRotX += Input.GetAxis ("Mouse X") * Sensitivity;
			if (clampX) { targetRotX = Mathf.Clamp(targetRotX, minimumX, maximumX); }

			if (Lerp) { rotX = Mathf.Lerp(rotX, targetRotX, Time.deltaTime * lerpSpeed); }
			else{ rotX = targetRotX; }

			if (isChild)
			{
				transform.localEulerAngles = new Vector3(rotY, rotX, transform.localEulerAngles.z);
			}
			else
			{
				transform.eulerAngles = new Vector3 (rotY, rotX, transform.eulerAngles.z);
			}
		}
	}

	public float Sensitivity
	{
		get
		{
			// Settings is null before Start or when none is registered, and then
			// fallbackSensitivity is used.
			if (settings != null) { return settings.controls.MouseSensitivity; }
			return fallbackSensitivity;
		}
	}
	public bool InvertMouseY => settings != null && settings.controls.InvertMouseY;

	/// <summary>
	/// Lets later input continue from the current pose instead of easing back to an old target.
	/// </summary>
	public void SetTargetRotToCurrentRotation()
	{
		SetTargetRotXToCurrentRotation();
		SetTargetRotYToCurrentRotation();
	}

	public void SetTargetRotYToCurrentRotation()
	{
		if (isChild)
		{
			targetRotY = Mathf.Clamp(transform.localEulerAngles.x, minimumY, maximumY);
		}
		else
		{
			targetRotY = Mathf.Clamp(transform.eulerAngles.x, minimumY, maximumY);
		}
	}

	public void SetTargetRotXToCurrentRotation()
	{
		if (isChild)
		{
			targetRotX = Mathf.Clamp(transform.localEulerAngles.y, minimumX, maximumX);
		}
		else
		{
			targetRotX = Mathf.Clamp(transform.eulerAngles.y, minimumX, maximumX);
		}
	}

	/// <summary>
	/// With applyInstantly, easing is skipped: the shown angle is set and written to the transform
	/// now.
	/// </summary>
	public void SetTargetRotX(float newTarget, bool applyInstantly = false)
	{
		targetRotX = Mathf.Clamp(newTarget, minimumX, maximumX);

		if (applyInstantly)
		{
			rotX = targetRotX;
			ApplyRotations();
		}
	}

	public void SetTargetRotY(float newTarget, bool applyInstantly = false)
	{
		targetRotY = Mathf.Clamp(newTarget, minimumY, maximumY);

		if (applyInstantly)
		{
			rotY = targetRotY;
			ApplyRotations();
		}
	}

	public void ResetRotations()
	{
		// Zeroes both shown and target angles, so easing does not pull back toward an old target.
		rotY = targetRotX = targetRotY = rotX = 0;

		ApplyRotations();
	}

	public void CopyRotationToOther(MouseLook other)
	{
		// Sets the other instance's angles and targets, while ApplyRotations here writes this
		// instance's own angles.
		other.rotX = rotX;
		other.rotY = rotY;
		other.targetRotX = targetRotX;
		other.targetRotY = targetRotY;

		ApplyRotations();
	}

	public void CopyXRotationToOther(MouseLook other)
	{
		other.rotX = rotX;
		other.targetRotX = targetRotX;

		ApplyRotations();
	}

	public void CopyYRotationToOther(MouseLook other)
	{
		other.rotY = rotY;
		other.targetRotY = targetRotY;

		ApplyRotations();
	}

	public void ApplyRotations()
	{
		// Starts from the current angles so that any axis not written keeps its value.
		Vector3 euler = (isChild) ? transform.localEulerAngles : transform.eulerAngles;

		switch (axes)
		{
			case RotationAxes.MouseX:
				euler.y = rotX;
				break;
			case RotationAxes.MouseY:
				euler.x = rotY;
				break;
			case RotationAxes.MouseXAndY:
				euler.x = rotY;
				euler.y = rotX;
				break;
		}

		if (isChild)
		{
			transform.localEulerAngles = euler;
		}
		else
		{
			transform.eulerAngles = euler;
		}
	}

	public void SetLocked(bool locked) 
	{
		// Captures the pose only on the change from unlocked to locked, so repeated lock calls
		// keep the first pose.
		if (locked && !rotationLocked)
		{
			lockedEulerRoation = transform.localEulerAngles;
		}

		rotationLocked = locked;
	}

	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}
}
