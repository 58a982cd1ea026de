/*
 * Stores calibration records and the accumulator reading as JSON files, with every public method
 * holding one static lock so that no two of them overlap. Calibration lists are read and written
 * whole: saving loads the current list through GetCalibrationRecords, drops any entry with the
 * same ID, appends the new one and rewrites the file. Deleting removes the file for a type and
 * store, so all of its records go at once. A missing calibration file reads as an empty list and
 * an unreadable one throws to the caller, while the accumulator read falls back to defaults on any
 * error.
 */
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;
using IXVOTRA.DataCenter.Data.SystemStatus;
using Record = IXVOTRA.DataCenter.Data.CalibrationRecord.CalibrationRecord;

namespace IXVOTRA.DataCenter
{
    /// <summary>
    /// Calibration records, one JSON file per store and type:
    /// DataPath_CalibrationRecord/{Mfr|User}/{Module|PressureSource|Self}.data. A record saved with
    /// the ID of one already there replaces it. The accumulator state (liquid board) is one JSON file,
    /// DataPath_SystemStatus/Accumulator.data.
    /// </summary>
    public static class DataManager
    {
        static readonly object s_Lock = new object();

        /// <summary>
        /// Any type other than PressureSource and SelfCalibration falls to the Module file, so an
        /// unlisted enum value shares the module records.
        /// </summary>
        static string GetPath(CalibrationRecordType type, bool isMfr)
        {
            string name = type switch
            {
                CalibrationRecordType.PressureSource => ConfigDefine.DataDirectory_CalibrationRecordPressureSource,
                CalibrationRecordType.SelfCalibration => ConfigDefine.DataDirectory_CalibrationRecordSelf,
                _ => ConfigDefine.DataDirectory_CalibrationRecordModule,
            };
            return Path.Combine(ConfigDefine.DataPath_CalibrationRecord, isMfr ? ConfigDefine.DataDirectory_Mfr : ConfigDefine.DataDirectory_User, name + ConfigDefine.DataFileSuffix);
        }

        public static List<Record> GetCalibrationRecords(CalibrationRecordType type, bool isMfr)
        {
            lock (s_Lock)
            {
                string path = GetPath(type, isMfr);
                if (!File.Exists(path))
                    return new List<Record>();
                return JsonConvert.DeserializeObject<List<Record>>(File.ReadAllText(path)) ?? new List<Record>();
            }
        }

        public static void SaveCalibrationRecord(Record record, bool isMfr)
        {
            lock (s_Lock)
            {
                // This re-enters s_Lock on the same thread, which Monitor allows, so the read and
                // the rewrite stay one step for other callers.
                var records = GetCalibrationRecords(record.type, isMfr);
                // Matching uses string equality, so two null IDs match each other; the replacing
                // record ends up last in the list, not in the old one's place.
                records.RemoveAll(o => o.ID == record.ID);
                records.Add(record);
                string path = GetPath(record.type, isMfr);
                // The Mfr or User folder may not exist before the first save.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonConvert.SerializeObject(records, Formatting.Indented));
            }
        }

        public static void DeleteCalibrationRecord(CalibrationRecordType type, bool isMfr)
        {
            lock (s_Lock)
            {
                string path = GetPath(type, isMfr);
                if (File.Exists(path))
                    File.Delete(path);
            }
        }
    

        static string AccumulatorPath => Path.Combine(ConfigDefine.DataFilePath_Map[DataFileName.Accumulator], DataFileName.Accumulator + ConfigDefine.DataFileSuffix);

        /// <summary>The last accumulator reading; none saved yet gives NaN at DateTime.MinValue.</summary>
        public static Accumulator ReadAccumulatorData()
        {
            lock (s_Lock)
            {
                // A missing file, unreadable JSON or a JSON null all end in the default reading of
                // NaN at DateTime.MinValue.
                try
                {
                    if (File.Exists(AccumulatorPath))
                        return JsonConvert.DeserializeObject<Accumulator>(File.ReadAllText(AccumulatorPath)) ?? new Accumulator();
                }
                catch (Exception)
                {
                }
                return new Accumulator();
            }
        }

        public static void WriteAccumulatorData(double pressure_kPa, DateTime updateDateTime)
        {
            lock (s_Lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(AccumulatorPath));
                // The stored time is the one passed in, not the time of writing, and each call
                // overwrites the previous reading.
                File.WriteAllText(AccumulatorPath, JsonConvert.SerializeObject(new Accumulator { Pressure_kPa = pressure_kPa, UpdateDateTime = updateDateTime }));
            }
        }
    }
}
