/*
 * Defines the dolphin's network behaviour, adding nothing beyond AI_NetworkBehaviour_Animal.
 */
using UnityEngine;

public class AI_NetworkBehaviour_Dolphin : AI_NetworkBehaviour_Animal {

}
