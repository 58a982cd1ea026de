/*
 * Stores records as JSON text files. DataBase maps a record type and an id to
 * "<DataPath_DB>\<TypeName>\<id>.json", and the two pressure switch record classes read and save
 * themselves through it. OperationDataHelper lists the files with ConfigDefine.DataFileSuffix
 * directly inside the same DataPath_DB folder and copies selected ones to an export folder.
 */
using IXVOTRA.Common;
using Newtonsoft.Json;

namespace IXVOTRA.DataCenter.Data.DB
{
    /// <summary>
    /// The UI's record store: one JSON file per record under ConfigDefine.DataPath_DB, a folder per
    /// record kind.
    /// </summary>
    public static class DataBase
    {
        public static void Initialize()
        {
            Directory.CreateDirectory(ConfigDefine.DataPath_DB);
        }

        /// <summary>
        /// For example, DBPressureSwitchTestInfo with id "42" maps to
        /// "&lt;DataPath_DB&gt;\DBPressureSwitchTestInfo\42.json".
        /// </summary>
        internal static string FilePath<T>(string id) => Path.Combine(ConfigDefine.DataPath_DB, typeof(T).Name, id + ".json");

        internal static T Read<T>(string id) where T : class
        {
            string path = FilePath<T>(id);
            // A missing file gives null instead of an exception, which the class constraint
            // allows.
            return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
        }

        internal static bool Write<T>(string id, T record)
        {
            string path = FilePath<T>(id);
            // Creates the per-type folder on first write. Write either returns true or lets the
            // I/O exception propagate.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(record));
            return true;
        }
    }

    /// <summary>A whole pressure switch test, kept as its JSON text.</summary>
    public class DBPressureSwitchTestInfo
    {
        public string ID { get; set; }
        public string Content { get; set; }

        public static DBPressureSwitchTestInfo GetByID(string id) => DataBase.Read<DBPressureSwitchTestInfo>(id);

        /// <summary>
        /// The ID becomes the file name, so saving another record with the same ID replaces the
        /// earlier file.
        /// </summary>
        public bool Save() => DataBase.Write(ID, this);
    }

    /// <summary>The list entry of a saved pressure switch test.</summary>
    public class DBPressureSwitchTestSimpleInfo
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Operator { get; set; }
        public long ExecuteDateTimeTicks { get; set; }
        public string Model { get; set; }
        public string SN { get; set; }

        public bool Save() => DataBase.Write(ID, this);
    }
}

namespace IXVOTRA.DataCenter.Helper
{
    /// <summary>An operation-data file offered for export.</summary>
    public class OperationDataDBInfo
    {
        public string Name { get; set; }
        public string FullPath { get; set; }
    }

    /// <summary>The operation-data files (one a day) and their export.</summary>
    public static class OperationDataHelper
    {
        public static List<OperationDataDBInfo> GetOperationDataDBInfo()
        {
            if (!Directory.Exists(ConfigDefine.DataPath_DB)) return new List<OperationDataDBInfo>();
            // GetFiles searches only the top level, so records in the per-type subfolders are not
            // listed. Results are sorted by full path.
            return Directory.GetFiles(ConfigDefine.DataPath_DB, "*" + ConfigDefine.DataFileSuffix).OrderBy(f => f)
                .Select(f => new OperationDataDBInfo { Name = Path.GetFileNameWithoutExtension(f), FullPath = f }).ToList();
        }

        public static bool CopyOperationDB(List<string> paths, string exportPath)
        {
            try
            {
                Directory.CreateDirectory(exportPath);
                foreach (var path in paths)
                    File.Copy(path, Path.Combine(exportPath, Path.GetFileName(path)), true);
                return true;
            }
            catch (Exception)
            {
                // Any failure returns false, and files copied before the failure stay in the
                // export folder.
                return false;
            }
        }
    }
}
