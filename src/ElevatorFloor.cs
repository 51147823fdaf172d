/*
 * Holds one elevator floor's teleport point and display number, and sets the door animator's Open
 * flag when one is assigned.
 */
using Steamworks;
using UnityEngine;

public class ElevatorFloor : MonoBehaviour
{
	public Transform teleportPoint;
	public GizmoBox gizmoBox;

	public int displayFloorNumber;

	[SerializeField]
	private Animator doorAnimator;

	public void SetDoorState(bool state)
	{
		if (doorAnimator != null)
		{
			doorAnimator.SetBool("Open", state);
		}
	}
}
