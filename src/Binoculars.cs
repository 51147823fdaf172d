using System.Collections;
using UnityEngine;

// Token: 0x02000235 RID: 565
public class Binoculars : UsableTool
{
	// Token: 0x06000DF3 RID: 3571 RVA: 0x0005B4B6 File Offset: 0x000596B6
	protected override void Start()
	{
		base.Start();
		this.canvas = ComponentManager<CanvasHelper>.Value;
		this.settings = ComponentManager<Settings>.Value;
		this.maxFOV = Mathf.Clamp(this.defaultFOV - 10f, this.minFOV, this.defaultFOV);
		this.defaultMouseSensitivity = this.settings.controls.MouseSensitivity;
	}

	// Token: 0x06000DF4 RID: 3572 RVA: 0x0005B4F8 File Offset: 0x000596F8
	protected override bool Update()
	{
		if (!this.playerNetwork.IsLocalPlayer || CanvasHelper.ActiveMenu != MenuType.None)
		{
			return false;
		}
		if (MyInput.GetButtonDown("LMB"))
		{
			this.SetState(true);
		}
		else if (MyInput.GetButtonUp("LMB"))
		{
			this.SetState(false);
		}
		float num = Helper.NormalizeValue(this.activeFOV, this.minFOV, this.maxFOV);
		if (this.active)
		{
			float axis = Input.GetAxis("Mouse ScrollWheel");
			if (axis < 0f)
			{
				this.targetFOV += this.zoomAmount * Time.deltaTime;
			}
			else if (axis > 0f)
			{
				this.targetFOV -= this.zoomAmount * Time.deltaTime;
			}
			this.targetFOV = Mathf.Clamp(this.targetFOV, this.minFOV, this.maxFOV);
			this.activeFOV = Mathf.Lerp(this.activeFOV, this.targetFOV, Time.deltaTime * this.zoomSpeed);
			if (this.canvas.binocularImage.activeSelf)
			{
				this.settings.controls.MouseSensitivity = this.defaultMouseSensitivity * Helper.MapValue(0f, 1f, num, this.sensitivityMultiplier, 1f);
				this.playerNetwork.Camera.fieldOfView = this.activeFOV;
			}
		}
		return true;
	}

	// Token: 0x06000DF5 RID: 3573 RVA: 0x0005B636 File Offset: 0x00059836
	protected override void OnToolDeSelect()
	{
		if (!this.playerNetwork.IsLocalPlayer)
		{
			return;
		}
		base.OnToolDeSelect();
		base.StopAllCoroutines();
		this.ResetBinoculars();
		this.active = false;
		this.canvas.genericBlackFade.SetAlpha(0f);
	}

	// Token: 0x06000DF6 RID: 3574 RVA: 0x0005B674 File Offset: 0x00059874
	private void ResetBinoculars()
	{
		PlayerItemManager.IsBusy = false;
		if (this.playerAnimator != null)
		{
			this.playerAnimator.anim.SetBool("ItemHit", false);
		}
		this.SetRenderState(true);
		if (this.canvas == null)
		{
			this.canvas = ComponentManager<CanvasHelper>.Value;
		}
		if (this.canvas != null && this.canvas.binocularImage != null)
		{
			this.canvas.binocularImage.SetActive(false);
		}
		if (this.playerNetwork != null && this.playerNetwork.Camera != null)
		{
			this.playerNetwork.Camera.fieldOfView = this.defaultFOV;
		}
		if (this.settings != null)
		{
			this.settings.controls.MouseSensitivity = this.defaultMouseSensitivity;
		}
	}

	// Token: 0x06000DF7 RID: 3575 RVA: 0x0005B750 File Offset: 0x00059950
	private void SetState(bool state)
	{
		if (this.active == state)
		{
			return;
		}
		this.active = state;
		PlayerItemManager.IsBusy = this.active;
		this.playerAnimator.anim.SetBool("ItemHit", this.active);
		base.StopAllCoroutines();
		if (this.active)
		{
			base.StartCoroutine(this.Activate());
			return;
		}
		base.StartCoroutine(this.Deactivate());
	}

	// Token: 0x06000DF8 RID: 3576 RVA: 0x0005B7BC File Offset: 0x000599BC
	private void SetRenderState(bool state)
	{
		this.binocularModel.enabled = state;
		this.playerNetwork.currentModel.SetArmMeshState(state);
	}

	// Token: 0x06000DF9 RID: 3577 RVA: 0x0005B7D6 File Offset: 0x000599D6
	private IEnumerator Activate()
	{
		yield return base.StartCoroutine(this.canvas.genericBlackFade.FadeToAlpha(1f, this.fadeSpeed));
		this.SetRenderState(false);
		this.canvas.binocularImage.SetActive(true);
		this.playerNetwork.Camera.fieldOfView = (this.targetFOV = this.activeFOV);
		this.settings.controls.MouseSensitivity = this.defaultMouseSensitivity * this.sensitivityMultiplier;
		yield return base.StartCoroutine(this.canvas.genericBlackFade.FadeToAlpha(0f, this.fadeSpeed));
		yield break;
	}

	// Token: 0x06000DFA RID: 3578 RVA: 0x0005B7E5 File Offset: 0x000599E5
	private IEnumerator Deactivate()
	{
		yield return base.StartCoroutine(this.canvas.genericBlackFade.FadeToAlpha(1f, this.fadeSpeed * 2f));
		this.ResetBinoculars();
		yield return base.StartCoroutine(this.canvas.genericBlackFade.FadeToAlpha(0f, this.fadeSpeed * 2f));
		yield break;
	}

	// Token: 0x04000D62 RID: 3426
	[SerializeField]
	private float minFOV;

	// Token: 0x04000D63 RID: 3427
	[SerializeField]
	private float activeFOV = 30f;

	// Token: 0x04000D64 RID: 3428
	[SerializeField]
	private float zoomAmount;

	// Token: 0x04000D65 RID: 3429
	[SerializeField]
	private float zoomSpeed;

	// Token: 0x04000D66 RID: 3430
	[SerializeField]
	private float fadeSpeed = 1f;

	// Token: 0x04000D67 RID: 3431
	[SerializeField]
	private float sensitivityMultiplier = 0.5f;

	// Token: 0x04000D68 RID: 3432
	[SerializeField]
	private MeshRenderer binocularModel;

	// Token: 0x04000D69 RID: 3433
	private CanvasHelper canvas;

	// Token: 0x04000D6A RID: 3434
	private Settings settings;

	// Token: 0x04000D6B RID: 3435
	private float defaultFOV = 50f;

	// Token: 0x04000D6C RID: 3436
	private float maxFOV;

	// Token: 0x04000D6D RID: 3437
	private float targetFOV = 50f;

	// Token: 0x04000D6E RID: 3438
	private bool active;

	// Token: 0x04000D6F RID: 3439
	private float defaultMouseSensitivity;
}
