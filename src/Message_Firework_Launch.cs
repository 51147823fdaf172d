using System;
using UnityEngine;

// Token: 0x02000241 RID: 577
[Serializable]
public class Message_Firework_Launch : Message_NetworkBehaviour
{
	// Token: 0x06000E3A RID: 3642 RVA: 0x0005CB2A File Offset: 0x0005AD2A
	public Message_Firework_Launch(Messages type, MonoBehaviour_Network behaviour, Vector3 startPosition, Vector3 startDirection, float lifeTime, bool removeItemFromInventory, int colorValueIndex, uint fireworkObjectIndex) : base(type, behaviour)
	{
		this.StartPosition = startPosition;
		this.StartDirection = startDirection;
		this.LifeTime = lifeTime;
		this.RemoveItemFromInventory = removeItemFromInventory;
		this.FireworkObjectIndex = fireworkObjectIndex;
		this.ColorValueIndex = colorValueIndex;
	}

	// Token: 0x17000096 RID: 150
	// (get) Token: 0x06000E3B RID: 3643 RVA: 0x0005CB60 File Offset: 0x0005AD60
	// (set) Token: 0x06000E3C RID: 3644 RVA: 0x0005CB82 File Offset: 0x0005AD82
	public Vector3 StartPosition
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

	// Token: 0x17000097 RID: 151
	// (get) Token: 0x06000E3D RID: 3645 RVA: 0x0005CBB8 File Offset: 0x0005ADB8
	// (set) Token: 0x06000E3E RID: 3646 RVA: 0x0005CBDA File Offset: 0x0005ADDA
	public Vector3 StartDirection
	{
		get
		{
			return new Vector3((float)this.a / 100f, (float)this.bb / 100f, (float)this.c / 100f);
		}
		set
		{
			this.a = (int)(value.x * 100f);
			this.bb = (int)(value.y * 100f);
			this.c = (int)(value.z * 100f);
		}
	}

	// Token: 0x17000098 RID: 152
	// (get) Token: 0x06000E3F RID: 3647 RVA: 0x0005CC10 File Offset: 0x0005AE10
	// (set) Token: 0x06000E40 RID: 3648 RVA: 0x0005CC29 File Offset: 0x0005AE29
	public float LifeTime
	{
		get
		{
			return (float)this.l / 100f;
		}
		set
		{
			this.l = (int)(value * 100f);
		}
	}

	// Token: 0x17000099 RID: 153
	// (get) Token: 0x06000E41 RID: 3649 RVA: 0x0005CC3A File Offset: 0x0005AE3A
	// (set) Token: 0x06000E42 RID: 3650 RVA: 0x0005CC42 File Offset: 0x0005AE42
	public bool RemoveItemFromInventory
	{
		get
		{
			return this.r;
		}
		set
		{
			this.r = value;
		}
	}

	// Token: 0x1700009A RID: 154
	// (get) Token: 0x06000E43 RID: 3651 RVA: 0x0005CC4B File Offset: 0x0005AE4B
	// (set) Token: 0x06000E44 RID: 3652 RVA: 0x0005CC53 File Offset: 0x0005AE53
	public uint FireworkObjectIndex
	{
		get
		{
			return this.f;
		}
		set
		{
			this.f = value;
		}
	}

	// Token: 0x1700009B RID: 155
	// (get) Token: 0x06000E45 RID: 3653 RVA: 0x0005CC5C File Offset: 0x0005AE5C
	// (set) Token: 0x06000E46 RID: 3654 RVA: 0x0005CC64 File Offset: 0x0005AE64
	public int ColorValueIndex
	{
		get
		{
			return this.v;
		}
		set
		{
			this.v = value;
		}
	}

	// Token: 0x04000DA2 RID: 3490
	public int x;

	// Token: 0x04000DA3 RID: 3491
	public int y;

	// Token: 0x04000DA4 RID: 3492
	public int z;

	// Token: 0x04000DA5 RID: 3493
	public int a;

	// Token: 0x04000DA6 RID: 3494
	public int bb;

	// Token: 0x04000DA7 RID: 3495
	public int c;

	// Token: 0x04000DA8 RID: 3496
	[SerializeField]
	private int l;

	// Token: 0x04000DA9 RID: 3497
	[SerializeField]
	private bool r;

	// Token: 0x04000DAA RID: 3498
	[SerializeField]
	private uint f;

	// Token: 0x04000DAB RID: 3499
	[SerializeField]
	private int v;
}
