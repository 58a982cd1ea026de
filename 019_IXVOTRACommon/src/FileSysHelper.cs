/*
 * Copies, sizes and deletes files and folders, reporting bytes through a progress(total, done)
 * callback. GetDirectorySize gives the total that DirectoryDelete's progress is measured against,
 * and a shared ref counter carries the deleted bytes through its recursion. FileCopy and
 * DirectoryDelete check the token between steps and pass exception messages to onError, both
 * returning false. The other methods have no progress, cancellation or error callback, and let
 * exceptions from the file system reach the caller.
 */
using System;
using System.IO;
using System.Threading;

namespace IXVOTRA.Common
{
    /// <summary>
    /// File and folder work with progress: progress(totalBytes, doneBytes) is called as bytes go,
    /// and a cancelled token source stops the work with false.
    /// </summary>
    public static class FileSysHelper
    {
        /// <summary>
        /// Chunk size for each read and write in FileCopy, and the FileStream buffer size.
        /// </summary>
        const int BufferSize = 81920;

        /// <summary>Deletes every file under the folder (sub folders included); files in use stay.</summary>
        public static void TryDeleteFilesInDirectory(string path)
        {
            // A missing folder is not an error; nothing happens.
            if (!Directory.Exists(path))
                return;
            // Only files are removed; the sub folders themselves stay, empty or holding the files
            // that could not go.
            foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
            {
                // Each failure is swallowed, so one locked file does not stop the rest.
                try { File.Delete(file); }
                catch { }
            }
        }

        /// <summary>Copies a folder's files (and with recursive its sub folders) into the destination.</summary>
        public static void CopyDirectory(string sourcePath, string destinationPath, bool recursive, bool overwrite)
        {
            // CreateDirectory does nothing when the folder exists; with overwrite false, File.Copy
            // throws on an existing target and the exception reaches the caller.
            Directory.CreateDirectory(destinationPath);
            foreach (var file in Directory.GetFiles(sourcePath))
                File.Copy(file, Path.Combine(destinationPath, Path.GetFileName(file)), overwrite);
            // Without recursive, only the top-level files are copied and sub folders are ignored.
            if (recursive)
                foreach (var dir in Directory.GetDirectories(sourcePath))
                    CopyDirectory(dir, Path.Combine(destinationPath, Path.GetFileName(dir)), true, overwrite);
        }

        /// <summary>
        /// No progress, token or error callback; totalSize 0 makes each progress report read (1,1).
        /// </summary>
        public static bool DirectoryDelete(string path)
        {
            double deleted = 0;
            return DirectoryDelete(path, 0, ref deleted, null, null, null);
        }

        /// <summary>
        /// Sums file lengths in all sub folders as bytes; a missing folder gives 0.
        /// </summary>
        public static double GetDirectorySize(string path)
        {
            double size = 0;
            if (Directory.Exists(path))
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                    size += new FileInfo(file).Length;
            return size;
        }

        /// <summary>
        /// True once the whole file is written; cancellation or any exception gives false, with the
        /// exception's message passed to onError.
        /// </summary>
        public static bool FileCopy(string sourcePath, string desPath, Func<double, double, double> progress, CancellationTokenSource cts, Action<string> onError)
        {
            try
            {
                // Makes the destination's folder first so a new sub path can be written.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(desPath)));
                using (var source = File.OpenRead(sourcePath))
                using (var dest = new FileStream(desPath, FileMode.Create, FileAccess.Write, FileShare.None, BufferSize, FileOptions.WriteThrough))
                {
                    double total = source.Length, done = 0;
                    var buffer = new byte[BufferSize];
                    int read;
                    while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Checked after each read and before its write, so a cancel stops within
                        // one 81920-byte chunk.
                        if (cts?.IsCancellationRequested == true)
                            return false;
                        dest.Write(buffer, 0, read);
                        done += read;
                        // For example, a 200000-byte file reports done as 81920, 163840, then
                        // 200000, each against 200000.
                        progress?.Invoke(total, done);
                    }
                    // An empty file never enters the loop, so this single (1,1) call tells the
                    // caller it is complete.
                    if (total == 0)
                        progress?.Invoke(1, 1);
                }
                return true;
            }
            catch (Exception ex)
            {
                onError?.Invoke(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder file by file, adding each file's size to currentSize so progress runs
        /// against totalSize (from GetDirectorySize).
        /// </summary>
        public static bool DirectoryDelete(string path, double totalSize, ref double currentSize, Func<double, double, double> progress, CancellationTokenSource cts, Action<string> onError)
        {
            try
            {
                // Nothing to delete counts as success.
                if (!Directory.Exists(path))
                    return true;
                foreach (var file in Directory.GetFiles(path))
                {
                    if (cts?.IsCancellationRequested == true)
                        return false;
                    var length = new FileInfo(file).Length;
                    // Clears attributes such as read-only, which would make File.Delete fail.
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                    currentSize += length;
                    // A totalSize of 0 or less, as the short overload passes, reports (1,1) after
                    // each file.
                    progress?.Invoke(totalSize <= 0 ? 1 : totalSize, totalSize <= 0 ? 1 : currentSize);
                }
                // Depth first; the first sub folder that fails or is cancelled stops the walk,
                // leaving this folder and its remaining sub folders in place.
                foreach (var dir in Directory.GetDirectories(path))
                    if (!DirectoryDelete(dir, totalSize, ref currentSize, progress, cts, onError))
                        return false;
                // Non-recursive delete, which works here because its files and sub folders are
                // already gone.
                Directory.Delete(path, false);
                return true;
            }
            catch (Exception ex)
            {
                onError?.Invoke(ex.Message);
                return false;
            }
        }
    }
}
