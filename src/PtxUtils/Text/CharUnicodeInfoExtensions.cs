using System.IO;
using System.Linq;
using System.Globalization;
using Ionic.Zip;
using Ionic.Crc;

namespace PtxUtils.Text
{
	public static class CharUnicodeInfoExtensions
	{
		private const string UnicodeCategoryZipFileName = "UnicodeCat.zip";

		private static readonly byte[] _UnicodeCategoryData;
		private static readonly bool _failedToLocateUnicodeCatZipFile;

		static CharUnicodeInfoExtensions()
		{
			// The current working directory is tried before Platform.BaseDirectory.
			string path = UnicodeCategoryZipFileName;
			if (!File.Exists(path))
			{
				path = Path.Combine(Platform.BaseDirectory, UnicodeCategoryZipFileName);
				if (!File.Exists(path))
				{
					// _UnicodeCategoryData stays null, and every lookup falls back to the
					// framework's data.
					_failedToLocateUnicodeCatZipFile = true;
					return;
				}
			}

			using (var zip = ZipFile.Read(path))
			{
				// Only the first entry is read. The data holds one byte per code point, cast
				// directly to UnicodeCategory.
				ZipEntry entry = zip.First();
				_UnicodeCategoryData = new byte[entry.UncompressedSize];
				// Extract writes the whole entry (a single Read may return fewer bytes than asked).
				using (var stream = new MemoryStream(_UnicodeCategoryData))
					entry.Extract(stream);
			}
		}

		public static UnicodeCategory GetNonFrameworkDependentUnicodeCategory(this char c)
		{
			return GetNonFrameworkDependentUnicodeCategory((int)c);
		}

		/// <summary>
		/// Returns Unicode UnicodeCategory for char (allows characters U+00000 - U+10FFFF) without depending on the framework's own Unicode data
		/// </summary>
		public static UnicodeCategory GetNonFrameworkDependentUnicodeCategory(int c)
		{
			// Code points outside the table fall back. Those above 0xFFFF report OtherNotAssigned,
			// because casting them to char would truncate; for example, 0x1F600 would become
			// 0xF600.
			if (_failedToLocateUnicodeCatZipFile || c >= _UnicodeCategoryData.Length) // don't know about codepoints > 0xFFFF
			{
				return c > 0xFFFF ? UnicodeCategory.OtherNotAssigned : CharUnicodeInfo.GetUnicodeCategory((char)c);
			}
			return (UnicodeCategory)_UnicodeCategoryData[c];
		}
	}
}
