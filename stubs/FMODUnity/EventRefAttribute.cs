// Stand-in for FMOD for Unity's [EventRef] attribute (namespace FMODUnity): marks a string field as
// an event path; it only matters to the editor.
using System;

namespace FMODUnity
{
	[AttributeUsage(AttributeTargets.Field)]
	public class EventRefAttribute : Attribute
	{
	}
}
