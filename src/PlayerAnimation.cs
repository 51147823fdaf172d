/*
 * Player animations set through PlayerAnimator.SetAnimation, which parses the names:
 * "Index_N_Name" selects the held-item animation N, "Trigger_Name" fires the trigger Name.
 */
public enum PlayerAnimation
{
	None,
	Index_0_Idle,
	Index_1_Point,
	Index_2_Hook,
	Index_7_CarryPlayer,
	Index_29_Notebook,
	Index_33_Firework,
	Trigger_Jump,
	Trigger_GrabItem,
	Trigger_ItemHitTrigger,
	Trigger_DamageLight,
	Trigger_FishingRetract,
	Trigger_Plant,
	Trigger_PointPlace
}
