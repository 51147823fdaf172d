using System;
using System.IO;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test begins with a fresh engine stand-in and its own persistent data folder; Set writes an
// inspector field (or, given a type, a static) as a scene or prefab would.
public static class Engine
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

	public static string Fresh()
	{
		Host.Reset();
		string folder = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		return folder;
	}

	public static void Set(object target, string field, object value)
	{
		Type type = target as Type ?? target.GetType();
		while (type.GetField(field, Any) == null)
		{
			type = type.BaseType ?? throw new MissingFieldException(target.ToString(), field);
		}
		type.GetField(field, Any).SetValue(target is Type ? null : target, value);
	}

	public static void SetHost(bool host)
	{
		Set(typeof(Raft_Network), "isHost", host);
	}
}
