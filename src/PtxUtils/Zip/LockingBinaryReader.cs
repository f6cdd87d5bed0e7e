/*
 * A BinaryReader over a zip entry that holds the ZipFile's Monitor lock from construction until
 * disposal, so other code locking the same ZipFile waits meanwhile.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using Ionic.Zip;

namespace PtxUtils.Zip
{
	public class LockingBinaryReader : BinaryReader
	{
		private LockedZipFile _zipFile;
		bool _closed;

		public LockingBinaryReader(ZipFile zipfile, ZipEntry entry) : this(new LockedZipFile(zipfile), entry)
		{

		}

		protected LockingBinaryReader(LockedZipFile lockedZipFile, ZipEntry entry) : base(entry.OpenReader())
		{
			_zipFile = lockedZipFile;
		}

		[SuppressMessage("Gendarme.Rules.Design", "DisposableFieldsShouldBeDisposedRule",
			Justification = "_zipFile is not owned by this class")]
		protected override void Dispose(bool dispose)
		{
			// _closed stops a second Dispose from releasing the lock twice; Monitor.Exit must run
			// on the thread that took the lock.
			if (dispose && !_closed)
			{
				Monitor.Exit(_zipFile.SynchronizationObject());
				_closed = true;
			}

			base.Dispose(dispose);
		}

		~LockingBinaryReader()
		{
			if (!_closed)
			{
				System.Diagnostics.Trace.TraceError("LockingStreamReader hasn't been closed: {0}",
					_zipFile != null ? _zipFile.ToString() : "Unknown File");
			}
		}
	}
}
