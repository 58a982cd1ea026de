/*
 * Packs folders into zip files and unpacks them entry by entry, counting progress in uncompressed
 * bytes and checking a cancellation token before each entry and each buffer. Skipped existing
 * files count as done, so the total stays reachable. Exceptions are not caught here and reach the
 * caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace IXVOTRA.Common
{
    /// <summary>
    /// Zip extraction (SharpZipLib) with progress(totalBytes, extractedBytes) and cancellation.
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>Packs a folder (with its subfolders) into a zip file.</summary>
        public static void ZipFileDirectory(string directory, string zipFile)
        {
            // Recurses into sub folders; the null filter takes every file.
            new FastZip().CreateZip(zipFile, directory, true, null);
        }

        public static bool UnZipWithPercent(string zipFile, string destDirectory, string password, bool overwrite, Func<double, double, double> progress, CancellationTokenSource cts)
        {
            using (var zip = new ZipFile(zipFile))
            {
                if (!string.IsNullOrEmpty(password))
                    zip.Password = password;
                var entries = zip.Cast<ZipEntry>().ToList();
                // Total of the uncompressed entry sizes, the scale for every progress call.
                double total = entries.Sum(e => (double)e.Size), done = 0;
                var buffer = new byte[81920];
                foreach (var entry in entries)
                {
                    if (cts?.IsCancellationRequested == true)
                        return false;
                    // Entry names with folders inside them recreate that structure under
                    // destDirectory.
                    string target = Path.Combine(destDirectory, entry.Name);
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // A kept file adds its size to done without a progress call; the next written
                    // chunk or the final call reports it.
                    if (File.Exists(target) && !overwrite)
                    {
                        done += entry.Size;
                        continue;
                    }
                    using (var input = zip.GetInputStream(entry))
                    using (var output = File.Create(target))
                    {
                        int read;
                        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            if (cts?.IsCancellationRequested == true)
                                return false;
                            output.Write(buffer, 0, read);
                            done += read;
                            // An archive whose sizes add up to 0 or less reports against 1
                            // instead.
                            progress?.Invoke(total <= 0 ? 1 : total, done);
                        }
                    }
                }
                // Final (1,1) marks completion even for an empty archive or when the last entries
                // were skipped.
                progress?.Invoke(1, 1);
                return true;
            }
        }
    }
}
