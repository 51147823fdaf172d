using UnityEngine;

// Token: 0x02000254 RID: 596
public class MeleeWeapon : UsableTool
{
	// Token: 0x06000EDD RID: 3805 RVA: 0x0005EAB0 File Offset: 0x0005CCB0
	protected override void Start()
	{
		base.Start();
		this.hostNetwork = ComponentManager<Network_Host>.Value;
	}

	// The swing runs while the use button is held; its hit is the clip's animation event.
	protected override bool Update()
	{
		bool canUse = base.Update();
		if (this.playerNetwork != null && this.playerNetwork.IsLocalPlayer)
		{
			this.playerAnimator.anim.SetBool("ItemHit", canUse && MyInput.GetButton("LMB"));
		}
		return canUse;
	}

	protected override void OnToolDeSelect()
	{
		base.OnToolDeSelect();
		if (this.playerAnimator != null)
		{
			this.playerAnimator.anim.SetBool("ItemHit", false);
		}
	}

	// Token: 0x06000EDE RID: 3806 RVA: 0x0005EAC3 File Offset: 0x0005CCC3
	public virtual void OnMeleeStart()
	{
		FMODUnity.RuntimeManager.PlayOneShotAttached(this.eventRef_weaponSwing, base.gameObject);
	}

	// Token: 0x06000EDF RID: 3807 RVA: 0x0005EADB File Offset: 0x0005CCDB
	public virtual void OnMeleeHit()
	{
		if (this.playerNetwork.IsLocalPlayer)
		{
			RaycastHit raycastHit;
			this.OnMeleeWeaponSuccesfullRayHit(out raycastHit);
		}
	}

	// Token: 0x06000EE0 RID: 3808 RVA: 0x0005EAF8 File Offset: 0x0005CCF8
	public virtual void OnMeleeWeaponSuccesfullRayHit(out RaycastHit hit)
	{
		bool flag = false;
		if (!this.useSphereCast)
		{
			if (Helper.HitAtCursor(out hit, this.attackRange, this.attackMask, QueryTriggerInteraction.UseGlobal))
			{
				flag = true;
			}
		}
		else if (Helper.SphereHitAtCursor(out hit, this.attackRange, this.sphereRadius, this.attackMask))
		{
			flag = true;
		}
		if (flag)
		{
			Network_Entity_Redirect componentInParent = hit.collider.transform.GetComponentInParent<Network_Entity_Redirect>();
			if (componentInParent != null)
			{
				Network_Entity entity = componentInParent.entity;
				if (entity != null)
				{
					this.OnHitEntity(hit, entity);
				}
			}
		}
	}

	// Token: 0x06000EE1 RID: 3809 RVA: 0x0005EB98 File Offset: 0x0005CD98
	public virtual void OnMeleeWeaponSuccesfullRayHitAll(out RaycastHit[] hit)
	{
		bool flag = false;
		if (!this.useSphereCast)
		{
			if (Helper.HitAllAtCursor(out hit, this.attackRange, this.attackMask))
			{
				flag = true;
			}
		}
		else if (Helper.SphereHitAllAtCursor(out hit, this.attackRange, this.sphereRadius, this.attackMask))
		{
			flag = true;
		}
		if (flag)
		{
			float num = float.MaxValue;
			RaycastHit hit2 = default(RaycastHit);
			Network_Entity network_Entity = null;
			for (int i = 0; i < hit.Length; i++)
			{
				Network_Entity_Redirect componentInParent = hit[i].collider.transform.GetComponentInParent<Network_Entity_Redirect>();
				if (componentInParent != null)
				{
					Network_Entity entity = componentInParent.entity;
					if (entity != null && entity.gameObject != this.playerNetwork.gameObject)
					{
						float num2 = Vector3.Distance(base.transform.position, hit[i].collider.transform.position);
						if (num2 < num)
						{
							num = num2;
							hit2 = hit[i];
							network_Entity = entity;
						}
					}
				}
			}
			if (network_Entity != null)
			{
				this.OnHitEntity(hit2, network_Entity);
			}
		}
	}

	// Token: 0x06000EE2 RID: 3810 RVA: 0x0005EC9C File Offset: 0x0005CE9C
	public virtual void OnHitEntity(RaycastHit hit, Network_Entity entity)
	{
		if (entity != null)
		{
			if (this.goThroughInvurnability && entity.IsInvurnerable)
			{
				entity.IsInvurnerable = false;
			}
			this.hostNetwork.DamageEntity(entity, hit.transform, (float)this.damage, hit.point, hit.normal, EntityType.Player, null);
			if (!entity.IsInvurnerable && entity.removesDurabilityWhenHit)
			{
				this.playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
			}
		}
	}

	// Token: 0x04000E0A RID: 3594
	public LayerMask attackMask;

	// Token: 0x04000E0B RID: 3595
	public LayerMask obstacleMask = LayerMasks.MASK_Obstruction;

	// Token: 0x04000E0C RID: 3596
	[SerializeField]
	private float attackRange = 3f;

	// Token: 0x04000E0D RID: 3597
	[SerializeField]
	private int damage = 5;

	// Token: 0x04000E0E RID: 3598
	[SerializeField]
	private bool goThroughInvurnability;

	// Token: 0x04000E0F RID: 3599
	[SerializeField]
	private bool useSphereCast;

	// Token: 0x04000E10 RID: 3600
	[SerializeField]
	private float sphereRadius = 0.25f;

	// Token: 0x04000E11 RID: 3601
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_weaponSwing = string.Empty;

	// Token: 0x04000E12 RID: 3602
	private Network_Host hostNetwork;
}
