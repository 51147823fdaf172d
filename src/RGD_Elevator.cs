using System;
using System.Runtime.Serialization;
using UnityEngine;

// Token: 0x02000771 RID: 1905
[Serializable]
public class RGD_Elevator : SerializableBehaviour
{
	// Token: 0x1700041A RID: 1050
	// (get) Token: 0x0600445A RID: 17498 RVA: 0x001E4ED1 File Offset: 0x001E30D1
	// (set) Token: 0x0600445B RID: 17499 RVA: 0x001E4ED9 File Offset: 0x001E30D9
	public int CurrentFloor
	{
		get
		{
			return this.c;
		}
		set
		{
			this.c = value;
		}
	}

	// Token: 0x0600445C RID: 17500 RVA: 0x001E4EE2 File Offset: 0x001E30E2
	public RGD_Elevator(Elevator elevator)
	{
		this.CurrentFloor = elevator.CurrentFloor;
	}

	// Token: 0x0600445D RID: 17501 RVA: 0x001E4EF6 File Offset: 0x001E30F6
	public override void GetObjectData(SerializationInfo info, StreamingContext sc)
	{
		base.GetObjectData(info, sc);
		info.AddValue("CurrentFloor", this.CurrentFloor);
	}

	// Token: 0x0600445E RID: 17502 RVA: 0x001E3420 File Offset: 0x001E1620
	public RGD_Elevator(SerializationInfo info, StreamingContext sc) : base(info, sc)
	{
		foreach (SerializationEntry serializationEntry in info)
		{
			string name = serializationEntry.Name;
			if (name == "CurrentFloor")
			{
				this.CurrentFloor = Helper.ObjToValue<int>(serializationEntry.Value);
			}
		}
	}

	// Token: 0x0600445F RID: 17503 RVA: 0x001E4F17 File Offset: 0x001E3117
	protected override void SetDefaults(StreamingContext sc)
	{
		base.SetDefaults(sc);
		this.CurrentFloor = -1;
	}

	// Token: 0x04004195 RID: 16789
	public int c;
}
