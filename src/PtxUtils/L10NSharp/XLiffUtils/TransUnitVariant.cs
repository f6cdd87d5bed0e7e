using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// The "source" or "target" element of a translation unit: a value in one language.
	/// </summary>
	public class TransUnitVariant
	{
		[XmlAttribute("lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
		public string Lang { get; set; }

		[XmlText]
		public string Value { get; set; }
	}
}
