/*
 * Holds what an update run needs: a language code, the deploy and update root directories, and the
 * update items, all set by the constructor and changeable afterwards.
 */
namespace IXVOTRA.Updater
{
    public class UpdaterEnvironment
    {
        /// <summary>
        /// This is a relative, backslash-separated path; the class itself never combines it with
        /// either root path.
        /// </summary>
        public const string NewHostAppFilePath = "program\\current\\IXVOTRA.exe";

        public string? LanguageCode { get; set; }

        public string DeployDirectoryRootPath { get; set; }

        public string UpdateDirectoryRootPath { get; set; }


        public UpdateItem[] Items { get; set; }

        public UpdaterEnvironment(string languageCode, string deployDirectoryRootPath, string updateDirectoryRootPath, UpdateItem[] items) 
        {
            LanguageCode = languageCode;
            DeployDirectoryRootPath = deployDirectoryRootPath;
            UpdateDirectoryRootPath = updateDirectoryRootPath;
            Items = items;
        }
    }
}
