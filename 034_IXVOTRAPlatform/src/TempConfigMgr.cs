/*
 * Saves and restores the remote-control serial port's baud rate, data bits, stop bits and parity
 * as four key=value lines. Numbers are written in invariant culture and enums by name. The reader
 * rebuilds a dictionary from the lines and falls back to 9600 8N1 on any failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using IXVOTRA.Common;

namespace IXVOTRA.Platform
{
    /// <summary>
    /// Settings kept between runs beside the user configuration, in ConfigDefine's Temp folder:
    /// the last line settings of the remote-control serial port, as key=value lines.
    /// </summary>
    public static class TempConfigMgr
    {
        /// <summary>
        /// Rebuilt from ConfigDefine on every access.
        /// </summary>
        static string SerialportCfgFile => Path.Combine(ConfigDefine.ConfigPath, ConfigDefine.Config_Directory_Temp, "LastSerialport.cfg");

        /// <summary>
        /// 9600 8N1 when nothing was saved or the file cannot be read.
        /// </summary>
        public static (int baudRate, int dataBits, StopBits stopBits, Parity parity) ReadLastSerialportCfg()
        {
            try
            {
                // Splits at the first '=' only and drops lines without one. A repeated key makes
                // ToDictionary throw, which ends in the default.
                Dictionary<string, string> values = File.ReadAllLines(SerialportCfgFile)
                    .Select(line => line.Split(new[] { '=' }, 2))
                    .Where(pair => pair.Length == 2)
                    .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
                // A missing key, a non-number or an unknown enum name also throws and yields the
                // default.
                return (int.Parse(values["BaudRate"], CultureInfo.InvariantCulture),
                        int.Parse(values["DataBits"], CultureInfo.InvariantCulture),
                        (StopBits)Enum.Parse(typeof(StopBits), values["StopBits"]),
                        (Parity)Enum.Parse(typeof(Parity), values["Parity"]));
            }
            catch (Exception)
            {
                return (9600, 8, StopBits.One, Parity.None);
            }
        }

        public static bool WriteLastSerialportCfg(int baudRate, int dataBits, StopBits stopBits, Parity parity)
        {
            try
            {
                // Creates the Temp folder first, because WriteAllLines fails when the folder is
                // missing.
                Directory.CreateDirectory(Path.GetDirectoryName(SerialportCfgFile));
                // Enums are written by name, for example "StopBits=One", the form Enum.Parse reads
                // back.
                File.WriteAllLines(SerialportCfgFile, new[]
                {
                    "BaudRate=" + baudRate.ToString(CultureInfo.InvariantCulture),
                    "DataBits=" + dataBits.ToString(CultureInfo.InvariantCulture),
                    "StopBits=" + stopBits,
                    "Parity=" + parity
                });
                return true;
            }
            catch (Exception)
            {
                // Any IO or permission failure gives false instead of an exception.
                return false;
            }
        }
    }
}
