using System;
using Steamworks;
using UnityEngine;

// Token: 0x0200023E RID: 574
public class Firework : MonoBehaviour_ID_Network
{
	// Token: 0x06000E1F RID: 3615 RVA: 0x0005C1F4 File Offset: 0x0005A3F4
	private void Awake()
	{
		this.InitializeCollider();
		this.body = base.GetComponent<Rigidbody>();
		this.body.AddForce(base.transform.forward * this.initialForce, ForceMode.VelocityChange);
	}

	// Token: 0x06000E20 RID: 3616 RVA: 0x0005C234 File Offset: 0x0005A434
	private void Start()
	{
		this.network = ComponentManager<Raft_Network>.Value;
	}

	// Token: 0x06000E21 RID: 3617 RVA: 0x0005C244 File Offset: 0x0005A444
	private void Update()
	{
		if (Raft_Network.IsHost)
		{
			this.lifeTime -= Time.deltaTime;
			if (this.lifeTime <= 0f && !this.exploded)
			{
				this.ExplodeRPC();
			}
		}
		this.body.AddForce(base.transform.forward * this.constantForce, ForceMode.Acceleration);
	}

	// Token: 0x06000E22 RID: 3618 RVA: 0x0005C2B8 File Offset: 0x0005A4B8
	private void OnCollisionEnter(Collision collision)
	{
		if (Raft_Network.IsHost && !this.exploded)
		{
			this.TryToDamageEntity(collision.transform);
			this.ExplodeRPC();
		}
	}

	// Token: 0x06000E23 RID: 3619 RVA: 0x0005C2E0 File Offset: 0x0005A4E0
	public void SetColor(int uniqueColorIndex)
	{
		SO_ColorValue soColorValue = null;
		if (uniqueColorIndex >= 0)
		{
			soColorValue = ColorPicker.GetColorFromUniqueIndex((uint)uniqueColorIndex);
		}
		if (soColorValue == null)
		{
			soColorValue = this.defaultColor;
		}
		this.currentColor = soColorValue;
	}

	// Token: 0x06000E24 RID: 3620 RVA: 0x0005C308 File Offset: 0x0005A508
	private void ExplodeRPC()
	{
		if (Raft_Network.IsHost)
		{
			Message_Firework_Explode message_Firework_Explode = new Message_Firework_Explode(Messages.Firework_Explode, this.network.NetworkIDManager, base.ObjectIndex, base.transform.position, UnityEngine.Random.Range(0, this.particleSystemPrefabs.Length));
			this.network.RPC(message_Firework_Explode, Target.Other, EP2PSend.k_EP2PSendReliable, NetworkChannel.Channel_Game);
			this.Explode(message_Firework_Explode.Position, message_Firework_Explode.particlePrefabIndex);
		}
	}

	// Token: 0x06000E25 RID: 3621 RVA: 0x0005C370 File Offset: 0x0005A570
	private void Explode(Vector3 position, int particlePrefabIndex)
	{
		if (particlePrefabIndex < 0 || particlePrefabIndex >= this.particleSystemPrefabs.Length)
		{
			particlePrefabIndex = 0;
		}
		this.exploded = true;
		ParticleSystem particleSystem = UnityEngine.Object.Instantiate<ParticleSystem>(this.particleSystemPrefabs[particlePrefabIndex], position, Quaternion.identity);
		ParticleSystem.MainModule main = particleSystem.main;
		main.startColor = this.currentColor.buttonColor;
		particleSystem.Play(true);
		if (this.smokeTrail != null)
		{
			this.smokeTrail.SetParentSafe(null);
			if (this.smokeTrail != null && this.smokeTrail.gameObject != null)
			{
				UnityEngine.Object.Destroy(this.smokeTrail.gameObject, 6f);
			}
		}
		FMODUnity.RuntimeManager.PlayOneShotSafe(this.eventRef_explode, base.transform.position);
		NetworkIDManager.RemoveNetworkID(this, typeof(Firework));
		AchievementHandler.AddPlayerFireworksLaunched(1);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	// Token: 0x06000E26 RID: 3622 RVA: 0x0005C454 File Offset: 0x0005A654
	private void TryToDamageEntity(Transform transform)
	{
		Network_Entity_Redirect component = transform.GetComponent<Network_Entity_Redirect>();
		if (component != null && component.entity != null)
		{
			Network_Host value = ComponentManager<Network_Host>.Value;
			if (value != null)
			{
				value.DamageEntity(component.entity, transform, this.damage, transform.position, Vector3.up, EntityType.Environment, null);
			}
		}
	}

	// Token: 0x06000E27 RID: 3623 RVA: 0x0005C4AE File Offset: 0x0005A6AE
	private void InitializeCollider()
	{
		this.fireworkCollider.enabled = false;
		if (Raft_Network.IsHost)
		{
			base.Invoke("EnableCollider", 0.1f);
		}
	}

	// Token: 0x06000E28 RID: 3624 RVA: 0x0005C4D3 File Offset: 0x0005A6D3
	private void EnableCollider()
	{
		this.fireworkCollider.enabled = Raft_Network.IsHost;
	}

	// Token: 0x06000E29 RID: 3625 RVA: 0x0005C4E8 File Offset: 0x0005A6E8
	public override bool Deserialize(Message_NetworkBehaviour msg, CSteamID remoteID)
	{
		Messages type = msg.Type;
		if (type != Messages.Firework_Explode)
		{
			return base.Deserialize(msg, remoteID);
		}
		Message_Firework_Explode message_Firework_Explode = msg as Message_Firework_Explode;
		this.Explode(message_Firework_Explode.Position, message_Firework_Explode.particlePrefabIndex);
		return false;
	}

	// Token: 0x04000D89 RID: 3465
	[SerializeField]
	public Interval_Float lifeTimeInterval;

	// Token: 0x04000D8A RID: 3466
	[SerializeField]
	private float initialForce = 5f;

	// Token: 0x04000D8B RID: 3467
	[SerializeField]
	private float constantForce = 5f;

	// Token: 0x04000D8C RID: 3468
	[SerializeField]
	private SO_ColorValue defaultColor;

	// Token: 0x04000D8D RID: 3469
	[SerializeField]
	private Collider fireworkCollider;

	// Token: 0x04000D8E RID: 3470
	[SerializeField]
	private ParticleSystem[] particleSystemPrefabs;

	// Token: 0x04000D8F RID: 3471
	[SerializeField]
	private Transform smokeTrail;

	// Token: 0x04000D90 RID: 3472
	[SerializeField]
	private float damage = 20f;

	// Token: 0x04000D91 RID: 3473
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef_explode = string.Empty;

	// Token: 0x04000D92 RID: 3474
	[HideInInspector]
	public float lifeTime = 1f;

	// Token: 0x04000D93 RID: 3475
	private SO_ColorValue currentColor;

	// Token: 0x04000D94 RID: 3476
	private Rigidbody body;

	// Token: 0x04000D95 RID: 3477
	private bool exploded;

	// Token: 0x04000D96 RID: 3478
	private Raft_Network network;
}
