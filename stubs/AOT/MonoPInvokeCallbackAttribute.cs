// Stand-in for AOT.MonoPInvokeCallbackAttribute (Unity's IL2CPP marker for methods that native code
// calls back).
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
