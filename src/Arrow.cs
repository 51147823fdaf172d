using UnityEngine;

// Token: 0x02000228 RID: 552
public class Arrow : Throwable_Object
{
	// Token: 0x06000DB4 RID: 3508 RVA: 0x000598A7 File Offset: 0x00057AA7
	public bool IsExpended
	{
		get
		{
			return this.isExpended;
		}
	}

	// Token: 0x06000DB5 RID: 3509 RVA: 0x000598B0 File Offset: 0x00057AB0
	protected override void OnCollisionEvent(Collision collision, Network_Entity entity)
	{
		if (this.isExpended)
		{
			return;
		}
		base.OnCollisionEvent(collision, entity);
		if (!this.throwableComponent.playerNetwork.IsLocalPlayer)
		{
			return;
		}
		if (entity != null && !entity.IsInvurnerable)
		{
			ComponentManager<Network_Host>.Value.DamageEntity(entity, collision.transform, this.damage, collision.contacts[0].point, collision.contacts[0].normal, EntityType.Player, null);
			this.isExpended = true;
		}
	}

	// Token: 0x06000DB6 RID: 3510 RVA: 0x00059948 File Offset: 0x00057B48
	public override void HandleCollision(Vector3 collisionPosition, Vector3 normal, ParentType parentType, Network_Entity entity)
	{
		if (entity != null)
		{
			if (!entity.IsInvurnerable)
			{
				base.HandleCollision(collisionPosition, normal, parentType, entity);
			}
			else
			{
				this.invurnabilityHits++;
				if (this.invurnabilityHits >= this.maxInvurnabilityHits)
				{
					base.HandleCollision(collisionPosition, normal, parentType, entity);
				}
			}
		}
		else
		{
			base.HandleCollision(collisionPosition, normal, parentType, entity);
		}
		if (entity != null)
		{
			if (this.throwableComponent.playerNetwork.IsLocalPlayer)
			{
				if (entity.IsInvurnerable)
				{
					FMODUnity.RuntimeManager.PlayOneShot(this.eventRef_hitInvurnerable, default(Vector3));
				}
				else
				{
					FMODUnity.RuntimeManager.PlayOneShot(this.eventRef_hitMarker, default(Vector3));
				}
			}
		}
		else
		{
			ParticleManager.PlaySystem("Particle_ProjectileHit", base.transform.position, Quaternion.LookRotation(normal), true);
		}
	}

	// Token: 0x06000DB7 RID: 3511 RVA: 0x00059A50 File Offset: 0x00057C50
	protected override void Update()
	{
		base.Update();
		if (this.trailRenderer != null)
		{
			if (!this.hitSomething)
			{
				this.trailRenderer.enabled = !this.underWater;
				return;
			}
			if (this.trailRenderer.enabled)
			{
				this.trailRenderer.enabled = false;
				return;
			}
		}
	}

	// Token: 0x04000D2B RID: 3371
	[SerializeField]
	private TrailRenderer trailRenderer;

	// Token: 0x04000D2C RID: 3372
	[SerializeField]
	private float damage = 1f;

	// Token: 0x04000D2D RID: 3373
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_hitMarker = string.Empty;

	// Token: 0x04000D2E RID: 3374
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_hitInvurnerable = string.Empty;

	// Token: 0x04000D2F RID: 3375
	[SerializeField]
	private bool isExpended;

	// Token: 0x04000D30 RID: 3376
	private int maxInvurnabilityHits = 8;

	// Token: 0x04000D31 RID: 3377
	private int invurnabilityHits;
}
