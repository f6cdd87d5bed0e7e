using System.IO;

namespace PtxUtils.Files
{
    public class CopyDirectory
    {
        public static void Copy(string sourceDir, string destDir)
        {
            DirectoryInfo dir = new DirectoryInfo(sourceDir);

            if (!dir.Exists)
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDir);

            if (!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);

            // Get the files in the directory and copy them to the new location.
            foreach (FileInfo file in dir.GetFiles())
                file.CopyTo(Path.Combine(destDir, file.Name), true);

            // Copy subdirs recursively.
            foreach (DirectoryInfo subdir in dir.GetDirectories())
                Copy(subdir.FullName, Path.Combine(destDir, subdir.Name));
        }
    }
}
