// Stand-in for FMOD for Unity's RuntimeManager (namespace FMODUnity): the static entry points src/
// calls. No banks and no sound device: instances are made for any path, one-shots start and end at
// once, attached instances take their 3D position from the object they follow, and bus and VCA
// volumes are held.
using System;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
	public class RuntimeManager : MonoBehaviour
	{
		private static readonly FMOD.Studio.System studioSystem = new FMOD.Studio.System(new IntPtr(1));
		private static readonly FMOD.System lowlevelSystem = new FMOD.System(new IntPtr(1));

		public static FMOD.Studio.System StudioSystem
		{
			get { return studioSystem; }
		}

		public static FMOD.System LowlevelSystem
		{
			get { return lowlevelSystem; }
		}

		public static bool IsInitialized
		{
			get { return true; }
		}

		public static EventInstance CreateInstance(string path)
		{
			EventInstance instance;
			studioSystem.createInstance(path, out instance);
			return instance;
		}

		public static EventInstance CreateInstance(Guid guid)
		{
			return CreateInstance(guid.ToString());
		}

		public static void PlayOneShot(string path, Vector3 position = new Vector3())
		{
			EventInstance instance = CreateInstance(path);
			instance.set3DAttributes(position.To3DAttributes());
			instance.start();
			instance.release();
			instance.stop(STOP_MODE.IMMEDIATE);
		}

		public static void PlayOneShotAttached(string path, GameObject gameObject)
		{
			EventInstance instance = CreateInstance(path);
			AttachInstanceToGameObject(instance, gameObject.transform);
			instance.start();
			instance.release();
			instance.stop(STOP_MODE.IMMEDIATE);
		}

		public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody rigidBody)
		{
			AttachInstanceToGameObject(instance, transform);
		}

		public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, bool nonRigidbodyVelocity = false)
		{
			instance.set3DAttributes(transform.To3DAttributes());
			instance.setFollow(() => transform != null ? transform.To3DAttributes() : null);
		}

		public static void DetachInstanceFromGameObject(EventInstance instance)
		{
			instance.setFollow(null);
		}

		public static VCA GetVCA(string path)
		{
			VCA vca;
			studioSystem.getVCA(path, out vca);
			return vca;
		}
	}
}
