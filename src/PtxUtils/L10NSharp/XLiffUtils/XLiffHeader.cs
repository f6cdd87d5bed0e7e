using System.Collections.Generic;
using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// The "header" element of an XLIFF file.
	/// </summary>
	public class XLiffHeader
	{
		[XmlElement("note")]
		public List<XLiffNote> Notes { get; set; } = new List<XLiffNote>();
	}
}
