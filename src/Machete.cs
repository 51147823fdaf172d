using UnityEngine;

// Token: 0x02000253 RID: 595
public class Machete : MeleeWeapon
{
	// Token: 0x06000ED7 RID: 3799 RVA: 0x0005EA1F File Offset: 0x0005CC1F
	public override void OnMeleeStart()
	{
		base.OnMeleeStart();
	}

	// Token: 0x06000ED8 RID: 3800 RVA: 0x0005EA27 File Offset: 0x0005CC27
	public override void OnMeleeHit()
	{
		base.OnMeleeHit();
	}

	// Token: 0x06000ED9 RID: 3801 RVA: 0x0005EA30 File Offset: 0x0005CC30
	public override void OnMeleeWeaponSuccesfullRayHit(out RaycastHit hit)
	{
		base.OnMeleeWeaponSuccesfullRayHit(out hit);
		if (hit.collider != null)
		{
			this.CheckForMacheteInteractableViableTarget(hit);
		}
	}

	// Token: 0x06000EDA RID: 3802 RVA: 0x0005EA49 File Offset: 0x0005CC49
	private void CheckForMacheteInteractableViableTarget(RaycastHit hit)
	{
		if (hit.transform.tag == this.macheteInteractTagName)
		{
			QuestEventBase questEvent = hit.collider.transform.GetComponentInParent<QuestEventBase>();
			if (questEvent != null)
			{
				this.MacheteInteractWithQuest(questEvent);
			}
		}
	}

	// Token: 0x06000EDB RID: 3803 RVA: 0x0005EA77 File Offset: 0x0005CC77
	private void MacheteInteractWithQuest(QuestEventBase qEntity)
	{
		this.playerNetwork.Inventory.RemoveDurabillityFromHotSlot(1);
		qEntity.SendOnInteractNetwork(this.playerNetwork, false);
	}

	// Token: 0x04000E09 RID: 3593
	[SerializeField]
	private string macheteInteractTagName = "MacheteInteract";
}
