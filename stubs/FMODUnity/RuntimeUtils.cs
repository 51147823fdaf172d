// Stand-in for FMOD for Unity's RuntimeUtils (namespace FMODUnity): the Unity-to-FMOD conversions.
using UnityEngine;

namespace FMODUnity
{
	public static class RuntimeUtils
	{
		public static FMOD.VECTOR ToFMODVector(this Vector3 vec)
		{
			FMOD.VECTOR temp;
			temp.x = vec.x;
			temp.y = vec.y;
			temp.z = vec.z;
			return temp;
		}

		public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
		{
			FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
			attributes.forward = Vector3.forward.ToFMODVector();
			attributes.up = Vector3.up.ToFMODVector();
			attributes.position = pos.ToFMODVector();
			return attributes;
		}

		public static FMOD.ATTRIBUTES_3D To3DAttributes(this Transform transform)
		{
			FMOD.ATTRIBUTES_3D attributes = new FMOD.ATTRIBUTES_3D();
			attributes.forward = transform.forward.ToFMODVector();
			attributes.up = transform.up.ToFMODVector();
			attributes.position = transform.position.ToFMODVector();
			return attributes;
		}

		public static FMOD.ATTRIBUTES_3D To3DAttributes(this GameObject go)
		{
			return go.transform.To3DAttributes();
		}
	}
}
