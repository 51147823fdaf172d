/*
 * Writes a floor index as plain text to this object's TextMeshPro, which is fetched on first use.
 */
using I2.Loc;
using Steamworks;
using TMPro;
using UnityEngine;

public class ElevatorFloorDisplay : MonoBehaviour
{
	private TextMeshPro display;

	public void SetFloorIndex(int floorIndex)
	{
		if (display == null)
		{
			display = GetComponent<TextMeshPro>();
		}
		display.text = floorIndex.ToString();
	}
}
