/*
 * An animal state machine subclass that adds no members of its own.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using FMODUnity;


public class AI_StateMachine_Dolphin : AI_StateMachine_Animal
{

}
