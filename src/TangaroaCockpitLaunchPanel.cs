/*
 * A component whose Start is empty, so it adds no behavior of its own.
 */
using UnityEngine;

public class TangaroaCockpitLaunchPanel : MonoBehaviour
{
	private void Start()
	{
	}
}
