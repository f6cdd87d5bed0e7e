/*
 * Extracts the zip entries whose names match a predicate and throws on any entry whose path
 * resolves outside the target directory, after earlier entries are already extracted.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Ionic.Zip;
using System.Linq;

namespace PtxUtils.Zip
{
	public static class ZipUtils
	{
		public static bool ExtractAll(this ZipFile zipFile, Func<string, bool> matches, string directory)
		{
			bool didExtract = false;
			foreach (var zip in zipFile.Where(entry => matches(entry.FileName)))
			{
				if (!IsWithinDirectory(directory, zip.FileName))
					throw new InvalidDataException(string.Format("Zip entry '{0}' would be extracted outside of the target directory.", zip.FileName));
				zip.Extract(directory);
				didExtract = true;
			}
			return didExtract;
		}

		private static bool IsWithinDirectory(string directory, string entryName)
		{
			string baseDir = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
			// The trailing separator keeps "/out" from prefix-matching "/outside/x".
			if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
				baseDir += Path.DirectorySeparatorChar;
			// Leading slashes are trimmed so a rooted name resolves under the base; "../x" with
			// base "/out/" becomes "/x" and fails.
			string target = Path.GetFullPath(Path.Combine(baseDir, entryName.TrimStart('/', '\\')));
			return target.StartsWith(baseDir, StringComparison.Ordinal);
		}
	}
}
