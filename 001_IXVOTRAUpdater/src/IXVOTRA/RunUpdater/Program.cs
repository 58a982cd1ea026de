/*
 * Starts IXVOTRA.Updater.exe from two directory levels above this program, passes along its own
 * arguments, and returns without waiting for the updater to exit.
 */
using System;

namespace IXVOTRA.RunUpdater
{
	class Program
	{
		static void Main(string[] args)
		{
			try
			{
				// BaseDirectory normally ends with a separator, so appending ..\..\ climbs two
				// levels, and FullName resolves the dots into a plain path.
				System.IO.DirectoryInfo dirIXVOTRA = new System.IO.DirectoryInfo(
					string.Format(@"{0}..\..\", AppDomain.CurrentDomain.BaseDirectory));

				string dirIXVOTRAPath = dirIXVOTRA.FullName;

				if (System.IO.Directory.Exists(dirIXVOTRAPath) == false)
				{ 
					System.IO.Directory.CreateDirectory(dirIXVOTRAPath);
				}

				string arguments = string.Empty;

				for (int i = 0; i < args.Length; i++)
				{
					// Arguments are joined with a single space between them.
					arguments += (i > 0 ? " " : string.Empty) + args[i];
				}

				System.Diagnostics.Process proIXVOTRA = new System.Diagnostics.Process();
				// Output redirection only works with shell execute turned off.
				proIXVOTRA.StartInfo.UseShellExecute = false;
				proIXVOTRA.StartInfo.FileName = string.Format(@"{0}\IXVOTRA.Updater.exe", dirIXVOTRAPath);
				proIXVOTRA.StartInfo.Arguments = arguments;
				proIXVOTRA.StartInfo.WorkingDirectory = dirIXVOTRAPath;
				proIXVOTRA.StartInfo.CreateNoWindow = true;
				proIXVOTRA.StartInfo.RedirectStandardOutput = true;
				proIXVOTRA.Start();
			}
			catch (Exception)
			{
				throw;
			}
		}
	}
}
