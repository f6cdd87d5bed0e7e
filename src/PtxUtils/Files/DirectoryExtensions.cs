using System;
using System.IO;
using System.Linq;
using SIL.IO;

namespace PtxUtils.Files
{
    public static class DirectoryExtensions
    {
        /// <summary>
        /// Moves the folder by moving files even if the folder must be moved across disks(drives).
        /// </summary>
        /// <param name="sourceFolder">The source folder to be moved, does not need to end with a path separator.</param>
        /// <param name="destFolder">The destination folder, must not exist, need not end with a path separator; if it
        /// does end with a path separator it will be removed.</param>
        /// <remarks>The implementation took ideas from
        /// http://stackoverflow.com/questions/10814583/c-sharp-copying-folder-and-files-from-one-destination-to-another.</remarks>
        public static void Move(this string sourceFolder, string destFolder)
        {
            try
            {
                Directory.Move(sourceFolder, destFolder);
            }
            catch (IOException e)
            {
                // Directory.Move throws if the source and destination folders are on different disks/volumes. In
                // that case, attempt a manual move: copy all files and delete the originals one-by-one, which
                // should work across disks.
                if (!e.Message.Contains("Source and destination are not on the same device") &&
                    !e.Message.Contains("Source and destination path must have identical roots"))
                {
                    throw;
                }
                CopyFolder(sourceFolder, destFolder);
                Directory.Delete(sourceFolder, true);
            }
        }

        /// <summary>
        /// Recursively copy contents of source folder to destination folder. (Helper for Move, copied from public domain
        /// code from http://stackoverflow.com/questions/10814583/c-sharp-copying-folder-and-files-from-one-destination-to-another.)
        /// </summary>
        private static void CopyFolder(string sourceFolder, string destFolder)
        {
            if (!Directory.Exists(destFolder))
                Directory.CreateDirectory(destFolder);
            string[] files = Directory.GetFiles(sourceFolder);
            foreach (string file in files)
            {
                string name = Path.GetFileName(file);
                string dest = Path.Combine(destFolder, name);
                RobustFile.Copy(file, dest);
            }
            string[] folders = Directory.GetDirectories(sourceFolder);
            foreach (string folder in folders)
            {
                string name = Path.GetFileName(folder);
                string dest = Path.Combine(destFolder, name);
                CopyFolder(folder, dest);
            }
        }

        /// <summary>
        /// Returns file names in the specified directory that match the specified search pattern.
        /// 
        /// This version of GetFiles is different than Directory.GetFiles in that it does not return
        /// 8.3 filenames that in fact do not exist.  For example "c:\test\my*.mp3" can return "c:\test\my file.mp4"
        /// in addition to "c:\test\my file.mp3".  See https://stackoverflow.com/q/8912520/487503 and
        /// https://stackoverflow.com/a/8880404/487503 for details on the bug in GetFiles.
        /// 
        /// The code is modified from https://stackoverflow.com/a/9103610/487503
        /// 
        /// </summary>
        /// <param name="path">The directory to search for files</param>
        /// <param name="searchPattern">The filename filter, which is the filename pattern to match (e.g., "a?c*.doc").</param>
        /// <returns>The files in the directory that match the file name filter</returns>
        public static string[] GetFiles(string path, string searchPattern)
        {
            // Check searchPattern for wildcards
            var dotIndex = searchPattern.LastIndexOf('.');
            if (!searchPattern.Contains('*') || dotIndex == -1 ||
                searchPattern.Substring(dotIndex).Contains('*'))
            {
                // No wildcards, or no * after a '.', so pattern matching has no
                // exceptions, so we can call the vanilla GetFiles.
                return Directory.GetFiles(path, searchPattern);
            }

            var ext = searchPattern.Substring(dotIndex);

            // Do the get directory info and linq our way through it
            return Directory.EnumerateFiles(path, searchPattern)
                .Where(x => x.EndsWith(ext, StringComparison.OrdinalIgnoreCase)).ToArray();
        }
    }
}
