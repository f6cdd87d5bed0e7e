using System;

namespace PtxUtils
{
	/// <summary>
	/// Thrown when a file could not be written.
	/// </summary>
	[Serializable]
	public class FileWriteException : Exception
	{
		public FileWriteException(string path, Exception inner)
			: base("Unable to write file: " + path, inner)
		{
			Path = path;
		}

		public string Path { get; }
	}
}
