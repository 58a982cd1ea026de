namespace Framework
{
    /// <summary>Folder copy and delete for exports to the U-disk (IXVOTRA.Common.FileSysHelper does the work).</summary>
    public static class FileSysHelper
    {
        public static void CopyDirectory(string sourcePath, string destinationPath, bool recursive, bool overwrite)
            => IXVOTRA.Common.FileSysHelper.CopyDirectory(sourcePath, destinationPath, recursive, overwrite);

        public static bool DirectoryDelete(string path) => IXVOTRA.Common.FileSysHelper.DirectoryDelete(path);
    }
}
