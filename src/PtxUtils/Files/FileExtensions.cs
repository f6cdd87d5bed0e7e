using System;
using System.IO;

// SEe http://stackoverflow.com/questions/1304/how-to-check-for-file-lock who recommends a different pattern in this case:
// we open it as shared.
namespace PtxUtils.Files
{
    public class FileExtensions
    {
        /// <summary>
        /// Read all bytes of a file. Another process may share the file for write operations.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static byte[] ReadAllBytesShared(string filename)
        {
            byte[] file = null;
            using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var len = Convert.ToInt32(stream.Length);
                file = new byte[len];
                // Read may return fewer bytes than asked; a file cut short meanwhile gives a shorter array.
                int read = 0, count;
                while (read < len && (count = stream.Read(file, read, len - read)) > 0)
                    read += count;
                if (read < len)
                    Array.Resize(ref file, read);
            }
            return file;
        }
    }
}
