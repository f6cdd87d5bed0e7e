using System;
using PtxUtils;

namespace NetLoc
{
	// This attribute is intended for use on event handlers and enums.
	// It's used as a marker when scanning the code for handlers to
	// be localized, and for enumerations whose members should be localized.
	[StableAPI]
	[AttributeUsage(
		AttributeTargets.Method |
		AttributeTargets.Property |
		AttributeTargets.Enum |
		AttributeTargets.Field)]
	public class LocalizeAttribute : Attribute
	{
	}
}
