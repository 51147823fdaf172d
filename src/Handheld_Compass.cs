using UnityEngine;

// Token: 0x02000244 RID: 580
public class Handheld_Compass : MonoBehaviour
{
	// Token: 0x06000E61 RID: 3681 RVA: 0x0005CF28 File Offset: 0x0005B128
	private void Update()
	{
		Vector3 v = Vector3.forward;
		if (this.invert)
		{
			v = -v;
		}
		this.pointer.rotation = Quaternion.LookRotation(v, this.compass.up);
		this.targetAngle = this.pointer.localEulerAngles.y;
		int b = (Mathf.LerpAngle(this.currentAngle, this.targetAngle, Time.deltaTime) > this.currentAngle) ? 1 : -1;
		this.acceleration = Mathf.Lerp(this.acceleration, this.maxAcceleration * (float)b, Time.deltaTime * this.accelerationSpeed);
		this.currentAngle += this.acceleration;
		if (this.currentAngle < 0f)
		{
			this.currentAngle += 360f;
		}
		else if (this.currentAngle > 360f)
		{
			this.currentAngle -= 360f;
		}
		this.pointer.localEulerAngles = new Vector3(0f, this.currentAngle, 0f);
	}

	// Token: 0x04000DB6 RID: 3510
	public Transform pointer;

	// Token: 0x04000DB7 RID: 3511
	public Transform compass;

	// Token: 0x04000DB8 RID: 3512
	[SerializeField]
	private bool invert;

	// Token: 0x04000DB9 RID: 3513
	[SerializeField]
	private float accelerationSpeed = 5f;

	// Token: 0x04000DBA RID: 3514
	[SerializeField]
	private float maxAcceleration = 5f;

	// Token: 0x04000DBB RID: 3515
	[SerializeField]
	private float acceleration;

	// Token: 0x04000DBC RID: 3516
	[SerializeField]
	private float currentAngle;

	// Token: 0x04000DBD RID: 3517
	[SerializeField]
	private float targetAngle;
}
