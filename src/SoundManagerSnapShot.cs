/*
 * Wraps an FMOD event instance that Initialize creates from the serialized reference and that
 * Destroy stops at once and releases. The ambient subclass adds the sound type that SoundManager
 * matches against current subregions.
 */
using System;
using FMOD.Studio;
using UnityEngine;

[Serializable]
public class SoundManagerSnapshot
{
	[FMODUnity.EventRef]
	[SerializeField]
	private string eventRef = string.Empty;

	public FMOD.Studio.EventInstance snapShot;

	public void Initialize()
	{
		snapShot = FMODUnity.RuntimeManager.CreateInstance(eventRef);
	}

	public void Destroy()
	{
		snapShot.stopReleaseClear(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}
}

[Serializable]
public class SoundManagerSnaphshot_Ambient : SoundManagerSnapshot
{
	public SubregionComponent_SoundType soundType;
}
