/*
 * Network message that carries a sound event reference and a world position, so a one-shot sound
 * can be played on another peer.
 */
using System;
using UnityEngine;

[Serializable]
public class Message_SoundManager_PlayOneShot : Message_NetworkBehaviour_ID
{
	[SerializeField]
	protected string s;

	public int x;
	public int y;
	public int z;

	public string EventRef { get { return s; } }
	/// <summary>
	/// Position is stored in hundredths and truncated toward zero, so 1.237 is stored as 123 and
	/// reads back as 1.23.
	/// </summary>
	public Vector3 Position { get { return new Vector3(x / 100.0f, y / 100.0f, z / 100.0f); } set { x = (int)(value.x * 100.0f); y = (int)(value.y * 100.0f); z = (int)(value.z * 100.0f); } }

	public Message_SoundManager_PlayOneShot(Messages type, MonoBehaviour_Network behaviour, uint networkID_ObjectIndex, string eventRef, Vector3 position) : base(type, behaviour, networkID_ObjectIndex)
	{
		s = eventRef;
		Position = position;
	}
}
