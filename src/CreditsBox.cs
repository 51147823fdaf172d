/*
 * A menu box that adds nothing to the MenuBox base.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditsBox : MenuBox
{
}
