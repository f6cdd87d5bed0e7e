/*
 * Replaces a file safely in stages. The new content is first written to a randomly named sibling
 * and optionally validated. The existing file is then moved to path plus ".BAK", replacing any
 * older backup, and the new file is moved into place. Each stage cleans up on failure: earlier
 * stages delete the temporary file, and the last stage copies the backup back over the path. A
 * trace warning notes a new file under 90% of the backup's size.
 */
using System;
using System.Diagnostics;
using System.IO;
using SIL.IO;

namespace PtxUtils.Files
{
    public static class BackupFileUtils
    {
        public const string backupExtension = ".BAK";

        public static void WriteFileCreatingBackup(string path, Action<string> writeFile, Action<string> validateFile = null)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (writeFile == null)
                throw new ArgumentNullException("writeFile");

            // The temporary name sits in the same folder as the target, so the final move stays
            // within one directory.
            string newPath = path + "." + Path.GetRandomFileName();

            try
            {
                writeFile(newPath);
                if (!File.Exists(newPath))
                    throw new ArgumentException("writeFile Action did not write file to specified path");
                if (validateFile != null)
                    validateFile(newPath);
            }
            catch (Exception e)
            {
                ErrorUtils.IgnoreErrors("Ignore file delete errors", () => { if (File.Exists(newPath)) RobustFile.Delete(newPath); });
                // Only IO and access errors are wrapped; a validation exception is rethrown
                // unchanged.
                if (e is IOException || e is UnauthorizedAccessException)
                    throw new FileWriteException(newPath, e);
                throw;
            }

            bool backupExists = false;
            try
            {
                if (File.Exists(path))
                {
                    if (File.Exists(path + backupExtension))
                        ForceDelete(path + backupExtension);
                    RobustFile.Move(path, path + backupExtension);
                    backupExists = true;
                }
            }
            catch (Exception e)
            {
                ErrorUtils.IgnoreErrors("Ignore file delete errors", () => RobustFile.Delete(newPath));
                throw new FileWriteException(path + backupExtension, e);
            }

            try
            {
                RobustFile.Move(newPath, path);
            }
            catch (Exception e)
            {
                // The backup is copied, not moved, back to path, so the .BAK survives the failure.
                ErrorUtils.IgnoreErrors("Deletion of .BAK file not critical",
                                        () =>
                                                  {
                                                      if (File.Exists(path + backupExtension))
                                                          RobustFile.Copy(path + backupExtension, path, true);
                                                  });
                throw new FileWriteException(path + backupExtension, e);
            }

            if (!backupExists)
                return;
            var newFileSize = new FileInfo(path).Length;
            var backupSize = new FileInfo(path + backupExtension).Length;
            // Multiplying before dividing keeps integer precision: a 1000-byte backup gives a
            // threshold of 900, so a 899-byte file warns.
            if (newFileSize < 9*backupSize/10)
                Trace.TraceWarning(string.Format("File lost more than 10% of it's size: {0} new size: {1:N0} original size: {2:N0}", path, newFileSize, backupSize));
        }

        /// <summary>
        /// Clears the read-only flag first, so a read-only file can still be deleted.
        /// </summary>
        private static void ForceDelete(string path)
        {
            FileAttributes origAttrs = File.GetAttributes(path);
            File.SetAttributes(path, origAttrs & ~FileAttributes.ReadOnly);
            RobustFile.Delete(path);
        }
    }
}
