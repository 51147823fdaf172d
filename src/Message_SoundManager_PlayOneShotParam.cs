/*
 * Extends the one-shot sound message with one named parameter and its float value, which the
 * receiver passes along when it plays the event.
 */
using System;
using UnityEngine;
using Steamworks;

[Serializable]
public class Message_SoundManager_PlayOneShotParam : Message_SoundManager_PlayOneShot
{
	[SerializeField]
	private string n;

	[SerializeField]
	private float f;

	/// <summary>
	/// Read-only views of the parameter name and value set in the constructor.
	/// </summary>
	public string ParamName { get { return n; } }
	public float ParamValue { get { return f; } }

	public Message_SoundManager_PlayOneShotParam(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, string eventRef, Vector3 position, string paramName, float paramValue) : base(type, behaviour, networkID_ObjectIndex, eventRef, position)
	{
		s = eventRef;
		Position = position;
		n = paramName;
		f = paramValue;
	}
}
