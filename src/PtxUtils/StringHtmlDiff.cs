using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;

namespace PtxUtils
{
	public class StringHtmlDiff
	{
		/// <summary>
		/// Generate an intraline difference by wrapping changes in <![CDATA[ <span class="diffadd" /> ]]> and
		/// <![CDATA[ <span class="diffremove"> <]]> ...
		/// </summary>
		/// <param name="a">String A</param>
		/// <param name="b">String B</param>
		/// <param name="ahtml">String A with elements wrapping what has been removed</param>
		/// <param name="bhtml">String B with elements wrapping what has been added</param>
		public void Diff(string a, string b, out string ahtml, out string bhtml)
		{
			var split1 = new List<string>(Regex.Split(a, "(\\s+)"));
			var split2 = new List<string>(Regex.Split(b, "(\\s+)"));

			var diffItems = DiffEngine.Diff(split1, split2);

			var aHtml = new StringBuilder();

			using (var xw = XmlWriter.Create(aHtml))
			{
				xw.WriteStartElement("div");
				var index = 0;
				foreach (var item in diffItems)
				{
					while (index < item.StartA)
					{
						WriteFormattedString(xw, split1[index]);
						index++;
					}

					xw.WriteStartElement("span");
					xw.WriteAttributeString("class", "diffremove");
					for (var i = 0; i < item.deletedA; i++)
					{
						WriteFormattedString(xw, split1[item.StartA + i]);
					}
					xw.WriteEndElement();

					index += item.deletedA;
				}

				while (index < split1.Count)
				{
					WriteFormattedString(xw, split1[index]);
					index++;
				}

				xw.WriteEndElement();
			}

			var bHtml = new StringBuilder();

			// Build the version for the second source
			using (var xw = XmlWriter.Create(bHtml))
			{
				xw.WriteStartElement("div");
				var index = 0;
				foreach (var item in diffItems)
				{
					while (index < item.StartA)
					{
						WriteFormattedString(xw, split1[index]);
						index++;
					}

					xw.WriteStartElement("span");
					xw.WriteAttributeString("class", "diffadd");
					for (var i = 0; i < item.insertedB; i++)
					{
						WriteFormattedString(xw, split2[item.StartB + i]);
					}
					xw.WriteEndElement();

					index += item.deletedA;
				}

				while (index < split1.Count)
				{
					WriteFormattedString(xw, split1[index]);
					index++;
				}

				// Write the footer.
				xw.WriteEndElement();
			}

			// Return the results.
			ahtml = aHtml.ToString();
			bhtml = bHtml.ToString();
		}

		private void WriteFormattedString(XmlWriter xw, string str)
		{
			var splits = str.Split('\n');
			for (var i = 0; i < splits.Length; i++)
			{
				if (i > 0) xw.WriteElementString("br", null);
				xw.WriteString(splits[i]);
			}
		}
	}
}
