using UnityEngine;

/*
 * Sits on an NPC's model and names its bones that scripts attach things to: the hand that holds
 * the item of an interest point (AI_State_InteractWithInterest).
 */
public class NPC_Model : MonoBehaviour
{
	public Transform handParent;
}
