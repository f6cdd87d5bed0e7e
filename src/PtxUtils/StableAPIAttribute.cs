using System;

namespace PtxUtils
{
	/// <summary>
	/// Marks a type or member whose signature callers outside this library rely on, so it should
	/// not change.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, Inherited = false)]
	public sealed class StableAPIAttribute : Attribute
	{
	}
}
