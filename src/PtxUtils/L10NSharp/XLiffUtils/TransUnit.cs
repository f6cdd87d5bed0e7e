using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// A "trans-unit" element: one localizable string with its source and, once translated, its target.
	/// </summary>
	public class TransUnit
	{
		[XmlAttribute("id")]
		public string Id { get; set; }

		[XmlElement("source")]
		public TransUnitVariant Source { get; set; } = new TransUnitVariant();

		/// <summary>Null while the unit is untranslated.</summary>
		[XmlElement("target")]
		public TransUnitVariant Target { get; set; }
	}
}
