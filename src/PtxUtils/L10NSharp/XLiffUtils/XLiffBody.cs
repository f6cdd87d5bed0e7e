using System.Collections.Generic;
using System.Xml.Serialization;

namespace PtxUtils.L10NSharp.XLiffUtils
{
	/// <summary>
	/// The "body" element of an XLIFF file, holding its translation units.
	/// </summary>
	public class XLiffBody
	{
		/// <summary>The file this body belongs to.</summary>
		internal XLiffFile File;

		[XmlElement("trans-unit")]
		public List<TransUnit> TransUnits { get; set; } = new List<TransUnit>();

		/// <summary>
		/// Each unit's id mapped to its target's value, skipping units with no target. In a file with no
		/// target language, each unit's id mapped to its source's value.
		/// </summary>
		[XmlIgnore]
		public Dictionary<string, string> TranslationsById
		{
			get
			{
				var translations = new Dictionary<string, string>();
				bool sourceOnly = File.TargetLang == null;
				foreach (var tu in TransUnits)
				{
					if (sourceOnly)
						translations[tu.Id] = tu.Source.Value;
					else if (tu.Target != null)
						translations[tu.Id] = tu.Target.Value;
				}
				return translations;
			}
		}
	}
}
