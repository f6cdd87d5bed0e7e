using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace PtxUtils.Files
{
	public static class DirectoryInfoExtensions
	{
		/// <summary>
		/// Searches for files from the current directory based on the patten at different depths.
		/// </summary>
		/// <param name="di">The Directory</param>
		/// <param name="searchPatten">Seach Pattern</param>
		/// <param name="depth">number of depth to search for the given pattern.</param>
		/// <returns></returns>
		public static FileInfo[] SearchFiles(this DirectoryInfo di, string searchPatten, int depth)
		{
			if (depth < 0)
			{
				throw new ArgumentOutOfRangeException("depth : but be 0 or more.");
			}

			List<FileInfo> files = new List<FileInfo>();
			try
			{
				if (depth == 0)
				{
					return di.GetFiles(searchPatten);
				}

				files.AddRange(di.GetFiles(searchPatten));
				depth--;
				foreach (DirectoryInfo info in di.GetDirectories())
				{
					files.AddRange(info.SearchFiles(searchPatten, depth));
				}
			}
			catch (UnauthorizedAccessException uaex)
			{
				Trace.TraceError(uaex.Message);
			}

			return files.ToArray();
		}

	}
}
