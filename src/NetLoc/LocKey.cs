using PtxUtils;

// ReSharper disable once CheckNamespace

namespace NetLoc
{
	/// <summary>
	/// A description of a localizable item in source code.
	/// </summary>
	[StableAPI]
	public sealed class LocKey
	{
		/// <summary>
		/// This could have been a "Key" member, but that name could have confused the XML serializer
		/// with what it names on loading. This is the "path" part of the "key" which identifies the control.
		/// </summary>
		[StableAPI]
		public string Path;

		[StableAPI]
		public string DefaultValue;

		/// <summary>
		/// Private, so code outside this class has to supply both a path and a default value.
		/// </summary>
		private LocKey()
		{
		}

		[StableAPI]
		public LocKey(string path, string defaultValue)
		{
			Path = path;
			DefaultValue = defaultValue;
		}

		/// <summary>Returns a string that represents the current object.</summary>
		/// <returns>A string that represents the current object.</returns>
		/// <filterpriority>2</filterpriority>
		public override string ToString()
		{
			// Default value comes first, e.g. path "Menu.Save" with default "Save" shows as "Save
			// - Menu.Save".
			return DefaultValue + " - " + Path;
		}
	}
}
