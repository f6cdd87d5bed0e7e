/*
 * Keeps strings in a list that renders them as one text with CRLF after each entry, adds formatted
 * entries, and writes entries to a file.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PtxUtils
{
	public class StringList : List<string>
	{
		public override string ToString()
		{
			var bld = new StringBuilder();
			foreach (var s in this)
				bld.AppendFormat("{0}\r\n", s);

			return bld.ToString();
		}

		public void AddFormat(string format, params object[] args)
		{
			Add(String.Format(format, args));
		}

		/// <summary>
		/// Overwrites the file; each line ends with the platform newline.
		/// </summary>
		public void WriteLines(string FileName)
		{
			using (var srOut = new System.IO.StreamWriter(FileName))
			{
				foreach (var s in this)
					srOut.WriteLine(s);
			}
		}
	}
}
