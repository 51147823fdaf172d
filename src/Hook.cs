/*
 * Marks a throwable as the hook (Seagull looks for it on nearby throwables to know a hook is
 * coming). The throwing itself is done by the Throwable beside it.
 */
using UnityEngine;

public class Hook : MonoBehaviour
{
}
