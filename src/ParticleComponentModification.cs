/*
 * What a quest interaction does to a particle system (QuestInteractable_ComponentData_Particles).
 */
public enum ParticleComponentModification
{
	Enable_Emission,
	Disable_Emission,
	Play,
	Stop,
	Unparent,
	PlayAndUnparent
}
