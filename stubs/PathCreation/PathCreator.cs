// Stand-in for Path Creator (namespace PathCreation): PathCreator, VertexPath and
// EndOfPathInstruction. The path is the polyline through the creator's points, given in its local
// space (by default a straight line 4 units long along local x), placed by its transform.
using System.Collections.Generic;
using UnityEngine;

namespace PathCreation
{
	public enum EndOfPathInstruction
	{
		Loop,
		Reverse,
		Stop
	}

	public class PathCreator : MonoBehaviour
	{
		public List<Vector3> localPoints = new List<Vector3> { new Vector3(-2f, 0f, 0f), new Vector3(2f, 0f, 0f) };

		public VertexPath path
		{
			get
			{
				List<Vector3> points = new List<Vector3>();
				foreach (Vector3 point in localPoints)
				{
					points.Add(transform.TransformPoint(point));
				}
				return new VertexPath(points);
			}
		}
	}

	public class VertexPath
	{
		private readonly List<Vector3> points;
		private readonly List<float> distances = new List<float>();

		public VertexPath(List<Vector3> points)
		{
			this.points = points;
			while (points.Count < 2)
			{
				points.Add(points.Count == 1 ? points[0] : Vector3.zero);
			}
			float total = 0f;
			for (int i = 0; i < points.Count; i++)
			{
				if (i > 0)
				{
					total += Vector3.Distance(points[i - 1], points[i]);
				}
				distances.Add(total);
			}
			length = total;
		}

		public float length { get; private set; }

		public Vector3 GetPointAtTime(float t, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
		{
			int index;
			float along = Locate(t, endOfPathInstruction, out index);
			return Vector3.Lerp(points[index], points[index + 1], along);
		}

		public Quaternion GetRotation(float t, EndOfPathInstruction endOfPathInstruction = EndOfPathInstruction.Loop)
		{
			int index;
			Locate(t, endOfPathInstruction, out index);
			Vector3 direction = points[index + 1] - points[index];
			return direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(direction, Vector3.up);
		}

		// Finds the segment that time t (0..1 along the length) falls on and how far along it.
		private float Locate(float t, EndOfPathInstruction endOfPathInstruction, out int index)
		{
			switch (endOfPathInstruction)
			{
				case EndOfPathInstruction.Loop:
					t = Mathf.Repeat(t, 1f);
					break;
				case EndOfPathInstruction.Reverse:
					t = Mathf.PingPong(t, 1f);
					break;
				default:
					t = Mathf.Clamp01(t);
					break;
			}
			index = 0;
			float distance = t * length;
			while (index < points.Count - 2 && distances[index + 1] < distance)
			{
				index++;
			}
			float segment = distances[index + 1] - distances[index];
			return segment > 0f ? (distance - distances[index]) / segment : 0f;
		}
	}
}
