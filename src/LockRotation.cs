/*
 * Pins the chosen Euler axes of this transform to lockrotation every frame, leaving other axes
 * free.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour {
	public bool lockX;
	public bool lockY;
	public bool lockZ;

	[Space(10)]
	public Vector3 lockrotation;

	void Start(){
	}

	void Update () {
		// With no axis locked the component disables itself, so flags set later need it
		// re-enabled.
		if (!lockX && !lockY && !lockZ) {
			this.enabled = false;
			return;
		}			

		var r = this.transform.eulerAngles;
		if (lockX) r.x = lockrotation.x;
		if (lockY) r.y = lockrotation.y;
		if (lockZ) r.z = lockrotation.z;
		this.transform.eulerAngles = r;

	}
}
