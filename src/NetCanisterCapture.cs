using System;
using UnityEngine;

// Token: 0x02000261 RID: 609
[RequireComponent(typeof(Collider))]
public class NetCanisterCapture : MonoBehaviour
{
	// Token: 0x06000F2E RID: 3886 RVA: 0x00060A04 File Offset: 0x0005EC04
	private void OnCollisionEnter(Collision other)
	{
		if (!this.isNetValid)
		{
			return;
		}
		if (Helper.ObjectIsOnLayer(other.gameObject, this.capturableLayer))
		{
			CaptureAnimal captureAnimal = this.CheckIfObjectIsCapturableAnimal(other.transform);
			if (ExtensionMethods.IsNotNull(captureAnimal) && captureAnimal.IsCapturable)
			{
				captureAnimal.IsCaptured = true;
				this.OnCaptureTarget();
				return;
			}
		}
		else
		{
			base.Invoke("DeactiveateCapturablility", 0.5f);
		}
	}

	// Token: 0x06000F2F RID: 3887 RVA: 0x00060A70 File Offset: 0x0005EC70
	private void DeactiveateCapturablility()
	{
		this.isNetValid = false;
	}

	// Token: 0x06000F30 RID: 3888 RVA: 0x00060A79 File Offset: 0x0005EC79
	private void OnCaptureTarget()
	{
		UnityEngine.Object.Destroy(base.transform.gameObject);
		FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_captureAnimal, base.transform.position);
		this.DisplayParticleEffect();
	}

	// Token: 0x06000F31 RID: 3889 RVA: 0x00060AA8 File Offset: 0x0005ECA8
	private void DisplayParticleEffect()
	{
		if (this.smokeParticleEffect != null)
		{
			ParticleManager.PlaySystem(this.smokeParticleEffect, base.transform.position, Quaternion.identity, null);
		}
	}

	// Token: 0x06000F32 RID: 3890 RVA: 0x00060AD4 File Offset: 0x0005ECD4
	private CaptureAnimal CheckIfObjectIsCapturableAnimal(Transform p_other)
	{
		CaptureAnimal componentInParent = p_other.transform.GetComponentInParent<CaptureAnimal>();
		if (componentInParent != null)
		{
			return componentInParent;
		}
		return null;
	}

	// Token: 0x04000E24 RID: 3620
	public LayerMask capturableLayer;

	// Token: 0x04000E25 RID: 3621
	public GameObject smokeParticleEffect;

	// Token: 0x04000E26 RID: 3622
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_captureAnimal;

	// Token: 0x04000E27 RID: 3623
	private bool isNetValid = true;
}
