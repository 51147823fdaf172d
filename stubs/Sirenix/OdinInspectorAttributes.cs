// Stand-in for Odin Inspector's attributes (namespace Sirenix.OdinInspector): editor-only markers,
// empty here.
using System;

namespace Sirenix.OdinInspector
{
	public enum ButtonSizes
	{
		Small = 0,
		Medium = 22,
		Large = 31,
		Gigantic = 62
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ButtonAttribute : Attribute
	{
		public ButtonAttribute()
		{
		}

		public ButtonAttribute(string name, ButtonSizes buttonSize = ButtonSizes.Small)
		{
		}

		public ButtonAttribute(ButtonSizes buttonSize)
		{
		}
	}
}
