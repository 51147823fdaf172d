/*
 * Enable stores the camera's parent, local pose, yaw and pitch, detaches it to world space and
 * locks the body's movement. Update then turns and moves it each frame, and Disable restores the
 * stored pose under the old parent and frees movement again. Disable returns at once while the
 * component is off, so the stored pose is only used after an Enable.
 */
using UnityEngine;

/*
 * Noclip: the local player's camera leaves the body and flies freely (WASD, Space up, Ctrl down,
 * Shift faster, mouse to look) while the body stands still. Disable puts the camera back, and
 * optionally moves the body to where the camera flew.
 */
public class FlightCamera : MonoBehaviour
{
	[SerializeField] private float speed = 10f;
	[SerializeField] private float fastSpeedMultiplier = 4f;
	[SerializeField] private float lookSensitivity = 3f;

	private Network_Player player;
	private Transform originalParent;
	private Vector3 originalLocalPosition;
	private Quaternion originalLocalRotation;
	private float yaw;
	private float pitch;

	private void Awake()
	{
		player = GetComponentInParent<Network_Player>();
		// Starting disabled keeps Update from running until Toggle turns the camera on.
		enabled = false;
	}

	public void Toggle(bool movePlayerOnDisable)
	{
		if (enabled)
		{
			Disable(movePlayerOnDisable);
		}
		else
		{
			Enable();
		}
	}

	private void Enable()
	{
		originalParent = transform.parent;
		originalLocalPosition = transform.localPosition;
		originalLocalRotation = transform.localRotation;
		yaw = transform.eulerAngles.y;
		pitch = transform.eulerAngles.x;
		// worldPositionStays true keeps the view exactly where it was at the moment of detaching.
		transform.SetParent(null, true);
		if (player != null)
		{
			player.PersonController.IsMovementFree = false;
		}
		enabled = true;
	}

	public void Disable(bool movePlayer)
	{
		if (!enabled)
		{
			return;
		}
		enabled = false;
		if (player != null && movePlayer)
		{
			// The body is moved before the camera is reparented, while the camera still holds its
			// flown world position.
			player.transform.position = transform.position;
		}
		transform.SetParent(originalParent, true);
		transform.localPosition = originalLocalPosition;
		transform.localRotation = originalLocalRotation;
		if (player != null)
		{
			player.PersonController.IsMovementFree = true;
		}
	}

	private void Update()
	{
		// Looking is skipped while a menu is open so the cursor can be used there; movement keys
		// still apply.
		if (CanvasHelper.ActiveMenu == MenuType.None)
		{
			yaw += Input.GetAxis("Mouse X") * lookSensitivity;
			// Pitch is clamped to ±89 degrees so the view cannot flip over the vertical.
			pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * lookSensitivity, -89f, 89f);
			transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
		}
		Vector3 move = transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal");
		if (Input.GetKey(KeyCode.Space))
		{
			move += Vector3.up;
		}
		if (Input.GetKey(KeyCode.LeftControl))
		{
			move += Vector3.down;
		}
		float currentSpeed = Input.GetKey(KeyCode.LeftShift) ? speed * fastSpeedMultiplier : speed;
		// unscaledDeltaTime keeps flight working when Time.timeScale is 0 or slowed; speed 10 with
		// Shift held gives 40 units per second.
		transform.position += move * currentSpeed * Time.unscaledDeltaTime;
	}
}
