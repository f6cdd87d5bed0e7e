using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// A "note" element of an XLIFF header.
	/// </summary>
	public class XLiffNote
	{
		[XmlText]
		public string Text { get; set; }
	}
}
