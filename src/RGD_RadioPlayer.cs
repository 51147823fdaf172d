/*
 * Saved radio: whether it plays, which cassette is in it, where that cassette is, and the radio's
 * object index. RadioPlayer fills and reads the fields.
 */
using System;

[Serializable]
public class RGD_RadioPlayer
{
	public bool onState;

	public int cassetteIndex;

	public int timelinePosition;

	public uint objectIndex;
}
