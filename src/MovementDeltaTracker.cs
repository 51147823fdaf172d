/*
 * Tracks how a transform (a player) moves, so creatures can aim where it is heading: it samples
 * the world and local position every frame over the last sampleTime seconds and gives the average
 * movement per second, and the position predicted that many seconds ahead.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementDeltaTracker : MonoBehaviour
{
	public Transform trackedTransform;
	[SerializeField]
	private float sampleTime = 0.5f;

	private struct Sample
	{
		public float time;
		public Vector3 position;
		public Vector3 localPosition;
	}

	private readonly List<Sample> samples = new List<Sample>();

	private void Awake()
	{
		if (trackedTransform == null)
		{
			trackedTransform = transform;
		}
	}

	private void Update()
	{
		float now = Time.time;
		samples.Add(new Sample { time = now, position = trackedTransform.position, localPosition = trackedTransform.localPosition });
		while (samples.Count > 2 && now - samples[0].time > sampleTime)
		{
			samples.RemoveAt(0);
		}
	}

	/// <summary>
	/// Average world movement per second over the sample window.
	/// </summary>
	public Vector3 GetAverageDeltaVector()
	{
		if (samples.Count < 2)
		{
			return Vector3.zero;
		}
		Sample first = samples[0];
		Sample last = samples[samples.Count - 1];
		float span = last.time - first.time;
		return span > 0f ? (last.position - first.position) / span : Vector3.zero;
	}

	/// <summary>
	/// Average movement per second relative to the transform's parent (on the raft: the movement
	/// on the raft, without the raft's own drift).
	/// </summary>
	public Vector3 GetAverageLocalDeltaVector()
	{
		if (samples.Count < 2)
		{
			return Vector3.zero;
		}
		Sample first = samples[0];
		Sample last = samples[samples.Count - 1];
		float span = last.time - first.time;
		return span > 0f ? (last.localPosition - first.localPosition) / span : Vector3.zero;
	}

	/// <summary>
	/// Where the transform will be after the given seconds at its average movement; without useY
	/// the height stays where it is.
	/// </summary>
	public Vector3 GetApproximateTrackedTransformPositionWithDeltaMovement(float seconds, bool useY = true)
	{
		Vector3 delta = GetAverageDeltaVector() * seconds;
		if (!useY)
		{
			delta.y = 0f;
		}
		return trackedTransform.position + delta;
	}
}
