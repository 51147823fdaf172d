using System.Collections;
using UnityEngine;

// Token: 0x0200025E RID: 606
public class NetCanister : Throwable_Object
{
	// Token: 0x06000F11 RID: 3857 RVA: 0x000604DC File Offset: 0x0005E6DC
	public override void Initialize(ThrowableComponent throwableComponent, uint throwableIndex, uint throwablePickupIndex, Vector3 force, bool colliderEnabled)
	{
		base.Initialize(throwableComponent, throwableIndex, throwablePickupIndex, force, colliderEnabled);
		if (this.netEnds != null)
		{
			this.OnHitWater -= this.OnWaterHit;
			this.OnHitWater += this.OnWaterHit;
			for (int i = 0; i < this.netEnds.Length; i++)
			{
				this.netEnds[i].AddForce(force);
			}
		}
		base.transform.localScale = this.startScale;
		base.StartCoroutine(this.ScaleOverTime(this.scaleTime));
	}

	// Token: 0x06000F12 RID: 3858 RVA: 0x00060554 File Offset: 0x0005E754
	private void OnWaterHit()
	{
		for (int i = 0; i < this.netEnds.Length; i++)
		{
			this.netEnds[i].drag = this.waterDrag * 2f;
		}
	}

	// Token: 0x06000F13 RID: 3859 RVA: 0x00060593 File Offset: 0x0005E793
	private IEnumerator ScaleOverTime(float time)
	{
		Vector3 originalScale = this.startScale;
		Vector3 destinationScale = this.targetScale;
		float currentTime = 0f;
		do
		{
			base.transform.localScale = Vector3.Lerp(originalScale, destinationScale, currentTime / time);
			currentTime += Time.deltaTime;
			yield return null;
		}
		while (currentTime <= time);
		yield return null;
	}

	// Token: 0x04000E1A RID: 3610
	[SerializeField]
	private Rigidbody[] netEnds;

	// Token: 0x04000E1B RID: 3611
	public Vector3 startScale = Vector3.zero;

	// Token: 0x04000E1C RID: 3612
	public Vector3 targetScale = Vector3.zero;

	// Token: 0x04000E1D RID: 3613
	public float scaleTime = 1f;
}
