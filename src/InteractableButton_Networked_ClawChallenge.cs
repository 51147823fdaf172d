/*
 * A networked button that can be pressed only while the referenced claw challenge has electricity.
 */
using UnityEngine;

public class InteractableButton_Networked_ClawChallenge : InteractableButton_Networked
{
    [SerializeField] private ClawChallenge clawChallengeRef;
    protected override bool CanButtonBePressed() => clawChallengeRef.hasElectricity;
}
