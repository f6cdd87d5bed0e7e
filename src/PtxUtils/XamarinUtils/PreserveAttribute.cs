using System;

namespace PtxUtils.XamarinUtils
{
	/// <summary>
	/// Equivalent of the Xamarin PreserveAttribute, used to mark code that the linker must keep.
	/// </summary>
	[AttributeUsage (AttributeTargets.All)]
	public class PreserveAttribute : Attribute {
	    public bool Conditional { get; set; }
	}
}
