/*
 * Decay state that also deactivates an assigned GameObject when decay begins, after the base
 * setup.
 */
#nullable disable
public class AI_State_Decay_Domestic : AI_State_Decay 
{

    public UnityEngine.GameObject gameObjectToDisable;

	public override void EnterState()
	{
		base.EnterState();
		if (this.gameObjectToDisable != null)
		{
			this.gameObjectToDisable.SetActiveSafe(value: false);
		}
	}
   

}
