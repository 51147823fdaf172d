/*
 * Inspector data for one tier row: a label, a lock image and an integer limit.
 */
using System;
using UnityEngine.UI;

[Serializable]
public class TierUnlock
{
    public Text text;
    public Image lockImage;
    public int limit;
}
