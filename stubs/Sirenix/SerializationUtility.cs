// Stand-in for Odin Serializer's SerializationUtility (namespace Sirenix.Serialization): values are
// written and read with BinaryFormatter, whatever the DataFormat, so [Serializable] objects such as
// the network packets round-trip whole.
using System.IO;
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
				return (T)new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
