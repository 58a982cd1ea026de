using System.IO;

namespace Framework
{
    /// <summary>Folder copy and delete for exports to the U-disk.</summary>
    public static class FileSysHelper
    {
        public static void CopyDirectory(string sourcePath, string destinationPath, bool recursive, bool overwrite)
        {
            Directory.CreateDirectory(destinationPath);
            foreach (var file in Directory.GetFiles(sourcePath))
                File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)), overwrite);
            if (recursive)
                foreach (var dir in Directory.GetDirectories(sourcePath))
                    CopyDirectory(dir, Path.Combine(destinationPath, Path.GetFileName(dir)), true, overwrite);
        }

        public static bool DirectoryDelete(string path)
        {
            double deleted = 0;
            return IXVOTRA.Common.FileSysHelper.DirectoryDelete(path, 0, ref deleted, null, null, null);
        }
    }
}
