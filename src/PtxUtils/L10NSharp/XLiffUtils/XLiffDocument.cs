using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// An XLIFF 1.2 document: the root "xliff" element holding a single "file".
	/// </summary>
	[XmlRoot("xliff")]
	public class XLiffDocument
	{
		private const string xliffNamespace = "urn:oasis:names:tc:xliff:document:1.2";

		private static readonly XmlSerializer serializer = new XmlSerializer(typeof(XLiffDocument), xliffNamespace);

		[XmlAttribute("version")]
		public string Version { get; set; } = "1.2";

		[XmlElement("file")]
		public XLiffFile File { get; set; } = new XLiffFile();

		/// <summary>
		/// Reads the XLIFF file at <paramref name="path"/>. Throws if the file is missing or is not XLIFF.
		/// </summary>
		public static XLiffDocument Read(string path)
		{
			using (var reader = new StreamReader(path, Encoding.UTF8))
				return (XLiffDocument)serializer.Deserialize(reader);
		}

		/// <summary>
		/// Reads an XLIFF document from a string. Returns null if <paramref name="xliff"/> is not XLIFF.
		/// </summary>
		public static XLiffDocument ReadFromString(string xliff)
		{
			try
			{
				using (var reader = new StringReader(xliff))
					return (XLiffDocument)serializer.Deserialize(reader);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes this document to <paramref name="path"/> as UTF-8.
		/// </summary>
		public void Save(string path)
		{
			using (var writer = new StreamWriter(path, false, Encoding.UTF8))
				serializer.Serialize(writer, this);
		}
	}
}
