/*
 * A StreamReader over a zip entry that keeps the ZipFile's Monitor lock, taken by LockedZipFile,
 * until the reader is disposed or closed.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using Ionic.Zip;

namespace PtxUtils.Zip
{
	public class LockingStreamReader : StreamReader
	{
		private LockedZipFile _zipFile;
		bool _closed;

		public LockingStreamReader(ZipFile zipFile, ZipEntry entry, System.Text.Encoding encoding)
			: this(new LockedZipFile(zipFile), entry, encoding)
		{

		}

		protected LockingStreamReader(LockedZipFile lockedZipFile, ZipEntry entry, System.Text.Encoding encoding)
			: base(entry.OpenReader(), encoding)
		{
			_zipFile = lockedZipFile;
		}

		[SuppressMessage("Gendarme.Rules.Design", "DisposableFieldsShouldBeDisposedRule",
			Justification = "_zipFile is not owned by this class")]
		protected override void Dispose(bool dispose)
		{
			// Close reaches here through Dispose(true); _closed makes repeat calls release the
			// lock once, and the call must come from the locking thread.
			if (dispose && !_closed)
			{
				Monitor.Exit(_zipFile.SynchronizationObject());
				_closed = true;
			}

			base.Dispose(dispose);
		}

		/// <summary>
		/// Only reports; the lock cannot be released from the finalizer thread.
		/// </summary>
		~LockingStreamReader()
		{
			if (!_closed)
			{
				System.Diagnostics.Trace.TraceError("LockingStreamReader hasn't been closed: {0}",
					_zipFile != null ? _zipFile.ToString() : "Unknown File");
			}
		}
	}
}
