/*
 * Splits a string into tokens separated by runs of the listed whitespace characters, skipping
 * leading whitespace; for example "  a\tb " gives ["a", "b"].
 */
using System;
using System.Collections;
namespace PtxUtils.Tenuto
{
	internal static class StringTokenizer
	{
		internal static string[] Tokenize( string s )
		{
			ArrayList list = new ArrayList();
			
			while( true )
			{				
				// Trimming with an empty array drops leading framework whitespace, and the second
				// trim also drops listed characters, such as U+200B, that the framework does not
				// count as whitespace.
				s = s.TrimStart( trimmer ).TrimStart( whitespaces );
					
				int idx = s.IndexOfAny( whitespaces );
				if(idx<0)
				{
					if(s.Length!=0)
						list.Add( s );
					break;
				}

				list.Add( s.Substring(0,idx) );
				s = s.Substring(idx);
			}
			
			return (string[])list.ToArray(typeof(string));
		}
		
		private static readonly char[] whitespaces = new char[] {'\t', '\n', (char)0x0B, (char)0x0C, '\r', ' ', '\u00A0', '\u2000', '\u2001', '\u2002', '\u2003', '\u2004', '\u2005', '\u2006', '\u2007', '\u2008', '\u2009', '\u200A', '\u200B', '\u3000', '\uFEFF' };
		private static readonly char[] trimmer = new char[] {};	// used to remove all whitespaces at the head.
	}
}
