/*
 * Shows the notebook notification with the animated show and timed hide, unchanged.
 */
using UnityEngine;

public class Notification_NoteBook : Notification_Animated
{

}
