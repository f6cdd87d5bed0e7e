// Stand-in for SIL.IO.RobustFile, outside code that this library uses but does not ship: only the
// members the library calls, each doing the file operation and trying again a few times when an
// IOException (such as a file briefly held by another process) gets in the way.
using System;
using System.IO;
using System.Threading;

namespace SIL.IO
{
	public static class RobustFile
	{
		private const int tries = 5;
		private const int pauseMilliseconds = 100;

		public static void Delete(string path)
		{
			Retry(() => File.Delete(path));
		}

		public static void Move(string sourceFileName, string destFileName)
		{
			Retry(() => File.Move(sourceFileName, destFileName));
		}

		public static void Copy(string sourceFileName, string destFileName, bool overwrite = false)
		{
			Retry(() => File.Copy(sourceFileName, destFileName, overwrite));
		}

		private static void Retry(Action action)
		{
			for (int attempt = 1; ; attempt++)
			{
				try
				{
					action();
					return;
				}
				catch (IOException) when (attempt < tries)
				{
					Thread.Sleep(pauseMilliseconds);
				}
			}
		}
	}
}
