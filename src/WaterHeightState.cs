/*
 * The depth offset, in metres from the water surface, at which a circling shark picks its points
 * (AI_State_Circulate_Shark adds the value to the water height).
 */
public enum WaterHeightState
{
	WaterHeight_NoTarget = -2
}
