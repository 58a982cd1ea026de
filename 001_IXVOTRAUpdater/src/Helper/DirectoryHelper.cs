/*
 * Copies a folder tree file by file, keeping a running byte count for progress, and deletes all
 * sub folders of a path but one; Move and GetDirectorySize pass straight through. The recursive
 * Copy shares current by ref, so each nested folder continues its parent's count.
 */
using System;
using System.IO;
using IXVOTRA.Common;

namespace IXVOTRA.Updater.Helper
{
    /// <summary>
    /// Folder work of the updaters: copies overwrite, progress counts bytes.
    /// </summary>
    public static class DirectoryHelper
    {
        /// <summary>
        /// Deletes every sub folder of path but keepFolder (a name or full path).
        /// </summary>
        public static void Delete(string path, string keepFolder)
        {
            // A rooted keepFolder replaces path in Path.Combine, so a name and a full path both
            // work; both sides are compared as full paths, ignoring case, and files directly in
            // path are not touched.
            string keep = Path.GetFullPath(Path.Combine(path, keepFolder));
            foreach (string dir in Directory.GetDirectories(path))
                if (!string.Equals(Path.GetFullPath(dir), keep, StringComparison.OrdinalIgnoreCase))
                    Directory.Delete(dir, true);
        }

        public static void Move(string source, string dest) => Directory.Move(source, dest);

        public static double GetDirectorySize(string path) => FileSysHelper.GetDirectorySize(path);

        public static void Copy(string source, string dest)
        {
            double current = 0;
            Copy(source, dest, 0, ref current, null);
        }

        public static bool Copy(string source, string dest, double total, ref double current, UpdateProgressDelegate? progress)
        {
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(source))
            {
                // A lambda cannot capture the ref parameter, so done holds the count before this
                // file and d adds this file's copied bytes.
                double done = current;
                if (!FileSysHelper.FileCopy(file, Path.Combine(dest, Path.GetFileName(file)), (t, d) => progress?.Invoke(total, done + d) ?? 0, null, null))
                    return false;
                // The count advances by the whole file length only after that file copied
                // successfully.
                current += new FileInfo(file).Length;
            }
            foreach (string dir in Directory.GetDirectories(source))
                if (!Copy(dir, Path.Combine(dest, Path.GetFileName(dir)), total, ref current, progress))
                    return false;
            return true;
        }
    }
}
