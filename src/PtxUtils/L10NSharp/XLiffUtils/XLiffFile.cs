using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// The "file" element of an XLIFF document: languages, product information, header and body.
	/// </summary>
	public class XLiffFile
	{
		private XLiffBody body;

		public XLiffFile()
		{
			Body = new XLiffBody();
		}

		[XmlAttribute("source-language")]
		public string SourceLang { get; set; }

		/// <summary>Null for a file that holds only source (English) values.</summary>
		[XmlAttribute("target-language")]
		public string TargetLang { get; set; }

		[XmlAttribute("original")]
		public string Original { get; set; }

		[XmlAttribute("product-version")]
		public string ProductVersion { get; set; }

		/// <summary>Null until set.</summary>
		[XmlElement("header")]
		public XLiffHeader Header { get; set; }

		[XmlElement("body")]
		public XLiffBody Body
		{
			get { return body; }
			set
			{
				// The body needs its file to know whether TranslationsById gives targets or sources.
				body = value;
				body.File = this;
			}
		}
	}
}
