using UnityEngine;

// Token: 0x02000262 RID: 610
public class NetCanisterPart : MonoBehaviour
{
	// Token: 0x06000F34 RID: 3892 RVA: 0x00060B0C File Offset: 0x0005ED0C
	public void OnCollisionEnter(Collision collision)
	{
		this.netParent.SendMessage("OnCollisionEnter", collision);
	}

	// Token: 0x04000E28 RID: 3624
	[SerializeField]
	private Transform netParent;
}
