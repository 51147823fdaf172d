// Stand-in for UnityEngine.Transform: position, rotation and scale of a GameObject in a parent/child
// hierarchy (local values stored, world values computed through the parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parentField;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionField = Vector3.zero;
		Quaternion localRotationField = Quaternion.identity;
		Vector3 localScaleField = Vector3.one;

		internal Transform()
		{
		}

		public bool hasChanged { get; set; } = true;

		// ----- local values -----

		public Vector3 localPosition
		{
			get { return localPositionField; }
			set { localPositionField = value; hasChanged = true; }
		}

		public Quaternion localRotation
		{
			get { return localRotationField; }
			set { localRotationField = value; hasChanged = true; }
		}

		public Vector3 localScale
		{
			get { return localScaleField; }
			set { localScaleField = value; hasChanged = true; }
		}

		public Vector3 localEulerAngles
		{
			get { return localRotationField.eulerAngles; }
			set { localRotation = Quaternion.Euler(value); }
		}

		// ----- world values -----

		public Vector3 position
		{
			get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
			set { localPosition = parentField == null ? value : parentField.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
			set { localRotation = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			// A plain per-axis product of the parents' scales that ignores rotations between
			// levels, unlike Unity, which takes it from the world matrix. With parent scale
			// (2,1,1) and a child turned 90 degrees about z, this gives (2,1,1) where Unity gives
			// about (1,2,1).
			get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
			set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
			set { rotation = Quaternion.FromToRotation(Vector3.up, value); }
		}

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(localPositionField, localRotationField, localScaleField);
				return parentField == null ? local : parentField.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get { return localToWorldMatrix.inverse; }
		}

		public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
		{
			this.position = position;
			this.rotation = rotation;
		}

		// ----- conversions -----

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 point = localRotationField * Vector3.Scale(localScaleField, position) + localPositionField;
			return parentField == null ? point : parentField.TransformPoint(point);
		}

		public Vector3 TransformPoint(float x, float y, float z)
		{
			return TransformPoint(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 point = parentField == null ? position : parentField.InverseTransformPoint(position);
			point = Quaternion.Inverse(localRotationField) * (point - localPositionField);
			return DivideByScale(point, localScaleField);
		}

		public Vector3 InverseTransformPoint(float x, float y, float z)
		{
			return InverseTransformPoint(new Vector3(x, y, z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 TransformDirection(float x, float y, float z)
		{
			return TransformDirection(new Vector3(x, y, z));
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public Vector3 InverseTransformDirection(float x, float y, float z)
		{
			return InverseTransformDirection(new Vector3(x, y, z));
		}

		static Vector3 DivideByScale(Vector3 v, Vector3 scale)
		{
			return new Vector3(scale.x == 0f ? 0f : v.x / scale.x, scale.y == 0f ? 0f : v.y / scale.y, scale.z == 0f ? 0f : v.z / scale.z);
		}

		// ----- movement -----

		public void Translate(Vector3 translation)
		{
			Translate(translation, Space.Self);
		}

		public void Translate(Vector3 translation, Space relativeTo)
		{
			position += relativeTo == Space.World ? translation : TransformDirection(translation);
		}

		public void Translate(float x, float y, float z, Space relativeTo = Space.Self)
		{
			Translate(new Vector3(x, y, z), relativeTo);
		}

		public void Translate(Vector3 translation, Transform relativeTo)
		{
			position += relativeTo != null ? relativeTo.TransformDirection(translation) : translation;
		}

		public void Rotate(Vector3 eulers)
		{
			Rotate(eulers, Space.Self);
		}

		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion eulerRotation = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
			{
				localRotation = localRotationField * eulerRotation;
			}
			else
			{
				Quaternion current = rotation;
				rotation = current * (Quaternion.Inverse(current) * eulerRotation * current);
			}
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);
		}

		public void Rotate(Vector3 axis, float angle)
		{
			Rotate(axis, angle, Space.Self);
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo)
		{
			if (relativeTo == Space.Self)
			{
				localRotation = localRotationField * Quaternion.AngleAxis(angle, axis);
			}
			else
			{
				rotation = Quaternion.AngleAxis(angle, axis) * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion turn = Quaternion.AngleAxis(angle, axis);
			position = point + turn * (position - point);
			rotation = turn * rotation;
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Transform target, Vector3 worldUp)
		{
			LookAt(target.position, worldUp);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction != Vector3.zero)
			{
				rotation = Quaternion.LookRotation(direction, worldUp);
			}
		}

		// ----- hierarchy -----

		public Transform parent
		{
			get { return parentField; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform current = this;
				while (current.parentField != null)
				{
					current = current.parentField;
				}
				return current;
			}
		}

		public int childCount
		{
			get { return children.Count; }
		}

		public void SetParent(Transform parent)
		{
			SetParent(parent, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == parentField)
			{
				return;
			}
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("Can't set a transform's parent to one of its own children.");
				return;
			}
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			int sceneHandle = root.gameObjectField.sceneHandle;
			if (parentField != null)
			{
				EngineLoop.RemoveReference(parentField.children, this);
			}
			parentField = parent;
			if (parent != null)
			{
				parent.children.Add(this);
			}
			else
			{
				gameObjectField.sceneHandle = sceneHandle;
			}
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = parent == null ? worldScale : DivideByScale(worldScale, parent.lossyScale);
			}
			hasChanged = true;
			EngineLoop.RefreshActivation(gameObjectField);
		}

		public Transform GetChild(int index)
		{
			// A bad index throws the list's ArgumentOutOfRangeException here, where Unity throws
			// its own out-of-bounds exception.
			return children[index];
		}

		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform child in current.children)
				{
					if (child.name == part)
					{
						next = child;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				current = next;
			}
			return current;
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform current = this; current != null; current = current.parentField)
			{
				if (current == (object)parent)
				{
					return true;
				}
			}
			return false;
		}

		List<Transform> Siblings()
		{
			if (parentField != null)
			{
				return parentField.children;
			}
			return null;
		}

		public int GetSiblingIndex()
		{
			List<Transform> siblings = Siblings();
			// A transform with no parent reports 0 here, while Unity gives its index among the
			// scene's root objects.
			return siblings == null ? 0 : EngineLoop.IndexOfReference(siblings, this);
		}

		public void SetSiblingIndex(int index)
		{
			List<Transform> siblings = Siblings();
			// Root transforms are left where they are here, while Unity reorders them among the
			// scene's roots.
			if (siblings == null)
			{
				return;
			}
			EngineLoop.RemoveReference(siblings, this);
			siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public IEnumerator GetEnumerator()
		{
			return children.ToArray().GetEnumerator();
		}

		// Used when a RectTransform takes this transform's place on its GameObject.
		internal void MoveStateTo(Transform other)
		{
			other.localPositionField = localPositionField;
			other.localRotationField = localRotationField;
			other.localScaleField = localScaleField;
			other.parentField = parentField;
			if (parentField != null)
			{
				parentField.children[EngineLoop.IndexOfReference(parentField.children, this)] = other;
			}
			foreach (Transform child in children)
			{
				child.parentField = other;
				other.children.Add(child);
			}
			children.Clear();
			parentField = null;
			isDestroyed = true;
		}

		// Used by Instantiate: copies the local values.
		internal void CopyLocalFrom(Transform other)
		{
			localPositionField = other.localPositionField;
			localRotationField = other.localRotationField;
			localScaleField = other.localScaleField;
		}
	}
}
