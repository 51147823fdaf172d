/*
 * Game-mode settings shared by every creature kind: how hard it hits and whether it is tame
 * (does not attack).
 */
using System;

[Serializable]
public class EntityVariables
{
	public float damageMultiplier = 1f;
	public bool isTame;
}
