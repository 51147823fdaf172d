/*
 * OnOlofCloseBridge hides the fake bridge object and shows the real one.
 */
using UnityEngine;

public class OlofEncounter_SmallJusticeScale : MonoBehaviour
{
	public void OnOlofCloseBridge()
	{
		ExtensionMethods.SetActiveSafe(this.fakeBridge, false);
		ExtensionMethods.SetActiveSafe(this.realBridge, true);
	}

	public GameObject realBridge;

	public GameObject fakeBridge;
}
