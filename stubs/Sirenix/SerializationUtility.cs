// Stand-in for Odin Serializer's SerializationUtility (namespace Sirenix.Serialization): values are
// written and read with BinaryFormatter, whatever the DataFormat, so [Serializable] objects such as
// the network packets round-trip whole. A context's binder decides each type that a read names.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Sirenix.Serialization
{
	public enum DataFormat
	{
		Binary = 0,
		JSON = 1,
		Nodes = 2
	}

	public sealed class SerializationContext
	{
	}

	public sealed class DeserializationContext
	{
		public TwoWaySerializationBinder Binder { get; set; }
	}

	public sealed class DebugContext
	{
	}

	public abstract class TwoWaySerializationBinder
	{
		public abstract Type BindToType(string typeName, DebugContext debugContext = null);
	}

	public abstract class DefaultSerializationBinder : TwoWaySerializationBinder
	{
	}

	// Hands BinaryFormatter's type lookups to the context's binder.
	sealed class ContextBinder : SerializationBinder
	{
		readonly TwoWaySerializationBinder binder;

		public ContextBinder(TwoWaySerializationBinder binder)
		{
			this.binder = binder;
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			return binder.BindToType(typeName + ", " + assemblyName);
		}
	}

	public static class SerializationUtility
	{
		public static byte[] SerializeValue<T>(T value, DataFormat format, SerializationContext context = null)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryFormatter().Serialize(stream, value);
				return stream.ToArray();
			}
		}

		public static T DeserializeValue<T>(byte[] bytes, DataFormat format, DeserializationContext context = null)
		{
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				BinaryFormatter formatter = new BinaryFormatter();
				if (context != null && context.Binder != null)
				{
					formatter.Binder = new ContextBinder(context.Binder);
				}
				return (T)formatter.Deserialize(stream);
			}
		}
	}
}
