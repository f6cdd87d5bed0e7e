using System.Threading;
using Ionic.Zip;

namespace PtxUtils.Zip
{
	/// <summary>
	/// A class that is useful for keeping other streams from using a zip file while accessing a zip file.
	/// The basic secret here is that when we create a stream reader for a zip file, we lock the zip file.
	/// When the stream reader is disposed, we release the lock.
	/// </summary>
	public class LockedZipFile
	{
		private readonly ZipFile _zipfile;

		internal LockedZipFile(ZipFile zipfile)
		{
			// The ZipFile instance itself is the monitor, so any other code locking it waits until
			// the owning reader is disposed.
			Monitor.Enter(zipfile);
			_zipfile = zipfile;
		}

		/// <summary>
		/// Returns the same object that was entered, so the reader can exit it.
		/// </summary>
		internal ZipFile SynchronizationObject()
		{
			return _zipfile;
		}

		public override string ToString()
		{
			return (_zipfile == null) ? "Unknown File" : (_zipfile.Name ?? "Unknown File");
		}
	}
}
