using System;
using System.Xml.Linq;

namespace PtxUtils.Xml
{
	public static class XElementExtensions
	{
		/// <summary>
		/// A missing attribute yields defaultValue, which is "" unless given.
		/// </summary>
		public static string GetAttribute(this XElement element, string name, string defaultValue = "")
		{
			var attribute = element.Attribute(name);
			if (attribute != null)
				return attribute.Value;
			return defaultValue;
		}

		public static XElement RenameElement(this XElement e, string newName)
		{
			// Returns a new element with copies of the attributes and child nodes, and leaves the
			// original in place.
			return new XElement(newName, e.Attributes(), e.Nodes());
		}

		public static XAttribute RenameAttribute(this XAttribute e, string newName)
		{
			// Only the name and value are carried over. The original attribute stays where it is.
			return new XAttribute(newName, e.Value);
		}
	}
}
