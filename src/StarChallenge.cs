/*
 * Runs a networked telescope puzzle whose state is a grid position bounded on each axis by
 * inspector limits. Networked button presses step the position one cell through Move. Each frame,
 * Update eases the UI background, telescope and dome toward the pose for the current position. The
 * position is written to and read from save data as two integers.
 */
using FMODUnity;
using UnityEngine;

public class StarChallenge : MonoBehaviour_ID_Network
{
	[SerializeField]
	private Interval_Int horizontalIndexLimit;

	[SerializeField]
	private Interval_Int verticalIndexLimit;

	[SerializeField]
	private Vector2 positionIndex;

	[SerializeField]
	private Transform telescope;

	[SerializeField]
	private Transform dome;

	[SerializeField]
	private float telescopeRotationAmount;

	[SerializeField]
	private float domeRotationAmount;

	[SerializeField]
	private float rotateSpeed;

	[SerializeField]
	private RectTransform ui_background;

	[SerializeField]
	private Vector2 ui_MoveAmount;

	[SerializeField]
	private float moveSpeed;

	[EventRef]
	[SerializeField]
	private string eventRef_tilt;

	[EventRef]
	[SerializeField]
	private string eventRef_rotate;

	private InteractableButton_Network_Forwarder buttonForwarder;

	private void Awake()
	{
		buttonForwarder = new InteractableButton_Network_Forwarder(GetComponentsInChildren<InteractableButton_Networked>(true));
	}

	private void Update()
	{
		// The background slides opposite to the index: index (1, -1) with move amounts (100, 50)
		// targets (-100, 50). The z value from the Vector3 is dropped.
		Vector2 target = new Vector3((0f - positionIndex.x) * ui_MoveAmount.x, (0f - positionIndex.y) * ui_MoveAmount.y);
		ui_background.anchoredPosition = Vector3.Lerp(ui_background.anchoredPosition, target, Time.deltaTime * moveSpeed);
		Vector3 localEulerAngles = telescope.localEulerAngles;
		// Only x turns the telescope and dome. LerpAngle eases along the shorter way around, so
		// crossing 0/360 does not cause a full spin.
		localEulerAngles.y = Mathf.LerpAngle(localEulerAngles.y, telescopeRotationAmount * positionIndex.x, Time.deltaTime * rotateSpeed);
		telescope.localEulerAngles = localEulerAngles;
		localEulerAngles = dome.localEulerAngles;
		localEulerAngles.y = Mathf.LerpAngle(localEulerAngles.y, domeRotationAmount * positionIndex.x, Time.deltaTime * rotateSpeed);
		dome.localEulerAngles = localEulerAngles;
	}

	private bool ButtonPress(int buttonIndex)
	{
		// Button indices 0 to 3 map to up, right, down and left. Any other index is rejected.
		switch (buttonIndex)
		{
		case 0:
			return Move(Vector2.up);
		case 1:
			return Move(Vector2.right);
		case 2:
			return Move(Vector2.down);
		case 3:
			return Move(Vector2.left);
		default:
			return false;
		}
	}

	private bool Move(Vector2 direction)
	{
		Vector2 vector = positionIndex + direction;
		// A move outside the limits fails with no sound and no change, for example stepping right
		// from x = 2 when the maximum is 2.
		if ((float)horizontalIndexLimit.minValue > vector.x || (float)horizontalIndexLimit.maxValue < vector.x)
		{
			return false;
		}
		if ((float)verticalIndexLimit.minValue > vector.y || (float)verticalIndexLimit.maxValue < vector.y)
		{
			return false;
		}
		// A vertical step plays the tilt sound and a horizontal step plays the rotate sound.
		if (vector.y != positionIndex.y)
		{
			RuntimeManager.PlayOneShotSafe(eventRef_tilt, telescope.transform.position + Vector3.up * 5f);
		}
		if (vector.x != positionIndex.x)
		{
			RuntimeManager.PlayOneShotSafe(eventRef_rotate, telescope.transform.position + Vector3.up * 5f);
		}
		positionIndex = vector;
		return true;
	}

	public override bool Deserialize(Message_NetworkBehaviour msg, Steamworks.CSteamID remoteID)
	{
		if (msg.Type == Messages.InteractableButtonPress)
		{
			Message_InteractableButtonPress message_InteractableButtonPress = msg as Message_InteractableButtonPress;
			buttonForwarder.HandleMessage(message_InteractableButtonPress);
			// The forwarder runs first. A press it marked as successful is then overwritten with
			// whether the move actually happened.
			if (message_InteractableButtonPress.success)
			{
				message_InteractableButtonPress.success = ButtonPress(message_InteractableButtonPress.buttonIndex);
			}
			return true;
		}
		return base.Deserialize(msg, remoteID);
	}

	public RGD_LandmarkItem_StarChallenge GetRGDSave()
	{
		// The indices are truncated to int for saving.
		return new RGD_LandmarkItem_StarChallenge(GetComponent<LandmarkItem>())
		{
			xIndex = (int)positionIndex.x,
			yIndex = (int)positionIndex.y
		};
	}

	public void RestoreRGDSave(RGD_LandmarkItem_StarChallenge rgd)
	{
		if (rgd != null)
		{
			positionIndex = new Vector2(rgd.xIndex, rgd.yIndex);
		}
	}
}
