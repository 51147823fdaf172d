using Steamworks;
using UnityEngine;

// Token: 0x020007CB RID: 1995
public class Carry_InterestPoint : Carry
{
	// Token: 0x06004592 RID: 17810 RVA: 0x001E90C7 File Offset: 0x001E72C7
	protected override void ShowStopCarryText()
	{
		if (this.ShouldDisplayDropText())
		{
			if (this.carryNetworkedInterest.aimedAtInterestPoint == null)
			{
				base.ShowStopCarryText();
				return;
			}
			this.textManager.ShowText(Helper.GetTerm("Game/InsertCogwheel", false), MyInput.Keybinds["Interact"].MainKey, 0, 0, false);
		}
	}

	// Token: 0x040041D1 RID: 16849
	[SerializeField]
	private CarryNetworked_InterestPoint carryNetworkedInterest;
}
