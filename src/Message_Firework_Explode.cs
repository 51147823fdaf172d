using System;
using UnityEngine;

// Token: 0x02000240 RID: 576
[Serializable]
public class Message_Firework_Explode : Message_NetworkBehaviour_ID
{
	// Token: 0x06000E34 RID: 3636 RVA: 0x0005CA58 File Offset: 0x0005AC58
	public Message_Firework_Explode(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, Vector3 position, int particlePrefabIndex) : base(type, behaviour, networkID_ObjectIndex)
	{
		this.Position = position;
		this.particlePrefabIndex = particlePrefabIndex;
	}

	// Token: 0x17000095 RID: 149
	// (get) Token: 0x06000E35 RID: 3637 RVA: 0x0005CA72 File Offset: 0x0005AC72
	// (set) Token: 0x06000E36 RID: 3638 RVA: 0x0005CA94 File Offset: 0x0005AC94
	public Vector3 Position
	{
		get
		{
			return new Vector3((float)this.x / 100f, (float)this.y / 100f, (float)this.z / 100f);
		}
		set
		{
			this.x = (int)(value.x * 100f);
			this.y = (int)(value.y * 100f);
			this.z = (int)(value.z * 100f);
		}
	}

	// Token: 0x04000D9E RID: 3486
	public int x;

	// Token: 0x04000D9F RID: 3487
	public int y;

	// Token: 0x04000DA0 RID: 3488
	public int z;

	// Token: 0x04000DA1 RID: 3489
	public int particlePrefabIndex;
}
