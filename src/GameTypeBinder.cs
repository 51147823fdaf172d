/*
 * Lets a save file or a network packet name only the types that the game writes into them: its own
 * types, plain values, and arrays and generic collections of these. Any other type stops the read
 * with a SerializationException, before an object of it is made.
 */
using System;
using System.Runtime.Serialization;

public class GameTypeBinder : SerializationBinder
{
	public override Type BindToType(string assemblyName, string typeName)
	{
		return GetAllowedType(typeName + ", " + assemblyName);
	}

	public static Type GetAllowedType(string assemblyQualifiedName)
	{
		Type type = Type.GetType(assemblyQualifiedName, false);
		if (type == null || !IsAllowed(type))
		{
			throw new SerializationException("Type not allowed in game data: " + assemblyQualifiedName);
		}
		return type;
	}

	private static bool IsAllowed(Type type)
	{
		if (type.IsArray)
		{
			return IsAllowed(type.GetElementType());
		}
		if (type.IsGenericType)
		{
			foreach (Type argument in type.GetGenericArguments())
			{
				if (!IsAllowed(argument))
				{
					return false;
				}
			}
			type = type.GetGenericTypeDefinition();
		}
		return type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Assembly == typeof(GameTypeBinder).Assembly
			|| (type.Assembly == typeof(object).Assembly && type.Namespace == "System.Collections.Generic");
	}
}
