/*
 * Base for states that choose the next state; DecideState is an empty hook for subclasses to
 * override.
 */
using UnityEngine;

public class AI_State_DecideState : AI_State
{ 
	public virtual void DecideState()
	{
	}
}
