/*
 * Static helpers for the rest of the program: file reading, writing, copying, deleting and
 * hashing; JSON and protobuf conversion; finding serial ports through WMI; starting and stopping
 * Windows services; running cmd commands and launching executables; converting and rounding
 * pressure values; and splitting a float into two 16-bit registers and joining them back. The
 * methods share no state, so they can be called in any order. Several catch failures and return
 * false, empty text or a default value. Others, such as ReadFile, WriteFile, DeleteFolder, the
 * JSON helpers and GetCOMs, let an exception reach the caller.
 */
using IXVOTRA.Common.Helper;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Text;
using Obdalio.Core;

namespace IXVOTRA.Common
{
    /// <summary>
    /// 常用方法
    /// </summary>
    public class CommonMethod
    {
        /// <summary>
        /// Win32 call that flushes the system's buffered writes for an open file handle to disk.
        /// SetLastError lets a caller read the failure code after a false result.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool FlushFileBuffers(IntPtr handel);
        /// <summary>
        /// 读取文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <returns></returns>
        public static string ReadFile(string path)
        {
            // If the folder is missing, it is created but the file is not, and empty text comes
            // back. If the folder exists, the OpenOrCreate below creates an empty file when none
            // is there, so that case also returns empty text.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));//创建目录
                return string.Empty;
            }
            else
            {
                using (FileStream fs = File.Open(path, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }

        #region 文件操作
        /// <summary>
        /// 写文件
        /// </summary>
        /// <param name="path">文件路径</param>
        /// <param name="msg">文件内容</param>
        public static void WriteFile(string path, string msg)
        {
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));//创建目录
            }
            // FileMode.Create truncates any existing file, so the content is replaced, not
            // appended. WriteThrough sends writes through the system cache to the disk.
            // FileShare.ReadWrite lets other handles keep the file open during the write.
            using (FileStream fs = File.Open(path, new FileStreamOptions() { Access = FileAccess.ReadWrite, Mode = FileMode.Create, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough }))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(msg);
                    sw.Flush();
                }

            }
        }
        /// <summary>
        /// 清空文件夹
        /// </summary>
        /// <param name="dirPath">文件夹路径</param>
        /// <returns></returns>
        public static bool DeleteFolder(string dirPath)
        {
            if (Directory.Exists(dirPath))
            {
                DirectoryInfo dirinfo = new DirectoryInfo(dirPath);
                // Subfolders are emptied and removed first, then the files, so that dirinfo.Delete
                // runs on an empty folder. An error on any entry, such as a read-only file, throws
                // and leaves the tree partly deleted.
                DirectoryInfo[] diArr = dirinfo.GetDirectories();
                foreach (DirectoryInfo dir in diArr)
                {
                    DeleteFolder(dir.FullName);
                }
                FileInfo[] fileInfos = dirinfo.GetFiles();
                foreach (FileInfo fi in fileInfos)
                {
                    fi.Delete();
                }
                dirinfo.Delete();
                return true;
            }
            else return false;
        }
        #endregion 文件操作

        #region 序列化
        public static string JsonSerialize<T>(T model)
        {
            return JsonConvert.SerializeObject(model);
        }
        public static T? JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static byte[]? ProtobufSerialize<T>(T arg)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                Serializer.Serialize(ms, arg);
                byte[] bytes = new byte[ms.Length];
                // Serialize leaves the stream position at the end, so it is reset to 0 before the
                // bytes are copied out.
                ms.Position = 0;
                ms.Read(bytes, 0, bytes.Length);
                return bytes;
            }
        }
        public static T? ProtobufDeserialize<T>(byte[] bytes)
        {
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The bytes are copied into a fresh stream and rewound before reading. Any
                    // failure, including malformed data, returns default(T), which is null for
                    // reference types.
                    ms.Write(bytes, 0, bytes.Length);
                    ms.Position = 0;
                    return Serializer.Deserialize<T>(ms);
                }
            }
            catch
            {
                return default(T);
            }
        }
        #endregion 序列化

        #region 获取端口号
        /// <summary>
        /// 获取所有COM信息
        /// </summary>
        /// <returns></returns>
        public static List<COMInfo> GetCOMs()
        {
            var coms = new List<COMInfo>();
            try
            {

                //获取可用端口
                var userComs = new List<COMInfo>();

                var comOthers = new List<COMInfo>();

                // This WMI query lists every Plug and Play device. Only devices whose display name
                // contains one of the three serial strings below are kept.
                using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("select * from Win32_PnPEntity"))
                {
                    var ModelCollection = searcher.Get();

                    foreach (var model in ModelCollection)
                    {
                        if (model == null || model.Properties["Name"].Value == null) continue;

                        if (!model.Properties["Name"].Value.ToString().Contains("WCH USB-SERIAL") &&
                            !model.Properties["Name"].Value.ToString().Contains("USB-SERIAL CH340") &&
                            !model.Properties["Name"].Value.ToString().Contains("Comm Port")) continue;

                        var name = model.Properties["Name"].Value.ToString();

                        // For a name such as "USB-SERIAL CH340 (COM3)", the text from the last '('
                        // on is cut off for Name, leaving a trailing space, and the bracketed part
                        // becomes PortName "COM3". A matching name with no '(' throws; the outer
                        // catch wraps that exception.
                        if (name.Contains("WCH USB-SERIAL"))
                        {
                            userComs.Add(new COMInfo()
                            {
                                Name = name.Remove(name.LastIndexOf('(')),
                                PortName = name.Substring(name.LastIndexOf('(')).Replace("(", "").Replace(")", "")
                            });
                        }
                        else
                        {
                            comOthers.Add(new COMInfo()
                            {
                                Name = name.Remove(name.LastIndexOf('(')),
                                PortName = name.Substring(name.LastIndexOf('(')).Replace("(", "").Replace(")", "")
                            });
                        }

                        // Both lists are sorted after every device is added, so the final order is
                        // the sort of the whole list. string.Compare compares by culture, not by
                        // number, so "COM10" comes before "COM2".
                        userComs.Sort((x, y) => { return string.Compare(x.Name, y.Name); });
                        comOthers.Sort((x, y) => string.Compare(x.PortName, y.PortName));

                    }
                }

                // WCH ports come first, then the other ports. ChannelIndex numbers the combined
                // list from 1: two WCH ports and one other port get 1, 2 and 3.
                coms.AddRange(userComs);
                coms.AddRange(comOthers);
                for (int i = 0; i < coms.Count; i++)
                {
                    coms[i].ChannelIndex = i + 1;
                }
                return coms;
            }
            catch (Exception ex)
            {
                throw new Exception("内部错误", ex);
            }
        }

    #endregion 获取端口号

    /// <summary>
    /// Returns empty text, never null, when the file is missing or reading fails.
    /// FileShare.ReadWrite allows the read while another process has the file open for writing.
    /// </summary>
    public static string? GetStringByFileName(string fileName)
    {
        string outData = string.Empty;
        try
        {
            if (File.Exists(fileName))
            {
                using (FileStream fs = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        outData = sr.ReadToEnd();
                    }
                }
            }
        }
        catch
        {

        }
        return outData;
    }

    #region 检查文件夹下是否有文件
    /// <summary>
    /// 检查文件夹下是否有文件
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static bool CheckExistsFile(string path)
    {
        // The search goes depth first and stops at the first file found. A tree of folders that
        // hold only empty folders returns false, and so does a missing path.
        if (Directory.Exists(path))
        {
            //检查子文件
            if (Directory.GetFiles(path).Length > 0)
            {
                return true;
            }

            //检查子文件夹
            var childrenDir = Directory.GetDirectories(path);
            if (childrenDir.Length > 0)
            {
                foreach (var item in childrenDir)
                {
                    if (CheckExistsFile(item))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    #endregion

    #region 获取文件校验码
    /// <summary>
    /// 获取文件校验码
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static string? GeFileCheckSum(string path)
    {
        try
        {
            // Gives the SHA-1 hash as 40 uppercase hex characters. A missing or locked file gives
            // empty text.
            using (SHA1 sha1 = SHA1.Create())
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    byte[] hash = sha1.ComputeHash(stream);
                    return Convert.ToHexString(hash);
                }
            }
        }
        catch (Exception ex)
        {
            return string.Empty;
        }
    }
    #endregion

    #region 文件操作
    /// <summary>
    /// 复制文件
    /// </summary>
    /// <param name="sourcePath"></param>
    /// <param name="desPath"></param>
    /// <returns></returns>
    public static bool FileCopy(string sourcePath, string desPath)
    {
        try
        {
            // The old destination is deleted before the copy. If opening the source then fails,
            // the result is false and the old destination is already gone.
            if (File.Exists(desPath))
            {
                File.Delete(desPath);
            }
            using (FileStream sourceFile = File.Open(sourcePath, new FileStreamOptions() { Access = FileAccess.Read, Mode = FileMode.Open, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough }))
            {
                using (FileStream toFile = File.Open(desPath, new FileStreamOptions() { Access = FileAccess.ReadWrite, Mode = FileMode.Create, Share = FileShare.ReadWrite, Options = FileOptions.WriteThrough }))
                {
                    sourceFile.CopyTo(toFile);
                }
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
    #endregion

    #region 启动关闭服务
    /// <summary>
    /// 启动服务
    /// </summary>
    /// <returns></returns>
    public static bool ServiceControllerStart(string servicName)
    {
        try
        {
            var serviceController = new ServiceController(servicName);
            // A true result means the service was not in the Stopped state, or it reached Running
            // within 30 seconds. An unknown service name, or a timeout that throws
            // TimeoutException, returns false.
            if (serviceController?.Status == ServiceControllerStatus.Stopped)
            {
                serviceController.Start();
                serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                return true;
            }
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }

    }
    #region 关闭服务
    /// <summary>
    /// 关闭服务
    /// </summary>
    /// <returns></returns>
    public static bool ServiceControllerStop(string serviceName)
    {
        try
        {
            var serviceController = new ServiceController(serviceName);

            // Any status other than Running, including a pending state, returns true without
            // waiting.
            if (serviceController.Status == ServiceControllerStatus.Running)
            {
                serviceController.Stop();
                serviceController.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                return true;
            }
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    #endregion

    #region 执行Cmd命令
    /// <summary>
    /// 执行Cmd命令
    /// </summary>
    /// <param name="command"></param>
    /// <returns></returns>
    public static string? executeCmd(string command)
    {
        System.Diagnostics.Process process = new System.Diagnostics.Process();
        process.StartInfo = new System.Diagnostics.ProcessStartInfo()
        {
            FileName = " cmd.exe ",
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            CreateNoWindow = true
        };
        process.Start();

        // The command and then "exit" are written to cmd's input, so cmd ends after the command
        // and ReadToEnd can finish. The output is read before WaitForExit, so a full output pipe
        // cannot block cmd while this method waits for it to exit.
        process.StandardInput.WriteLine(command);
        process.StandardInput.WriteLine("exit");
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        process.Close();
        return output;
    }
    #endregion
    #endregion

    #region 单位转化
    /// <summary>
    /// 单位类型相同时转换
    /// </summary>
    /// <param name="src">源值</param>
    /// <param name="srcPunit">源压力单位</param>
    /// <param name="srcPty">源压力类型</param>
    /// <param name="desPunit">目的压力单位</param>
    /// <param name="desPTye">目的压力类型</param>
    /// <param name="atmValue_kPa">大气压值 kpa</param>
    /// <returns></returns>
    public static double ConvertPValueByPUnitAndPType(double src, PressureUnit srcPunit, PressureType srcPty, PressureUnit desPunit, PressureType desPTye, double atmValue_kPa)
    {
        // Converting from gauge to a non-gauge type adds atmospheric pressure, and the reverse
        // subtracts it. The kPa atmospheric value is first converted into the source unit, so the
        // offset matches src before the final unit conversion.
        if (srcPty == PressureType.Gauge && desPTye != PressureType.Gauge)
        {
            src += UnitConvertHelper.UnitConvert(atmValue_kPa, (Unit)PressureUnit.kPa, (Unit)srcPunit, desPTye, atmValue_kPa);
        }
        else if (srcPty != PressureType.Gauge && desPTye == PressureType.Gauge)
        {
            src -= UnitConvertHelper.UnitConvert(atmValue_kPa, (Unit)PressureUnit.kPa, (Unit)srcPunit, desPTye, atmValue_kPa);
        }
        //单位转换
        return UnitConvertHelper.UnitConvert(src, (Unit)srcPunit, (Unit)desPunit, desPTye, atmValue_kPa);
    }
    #endregion

    #region double值截取有效数值
    /// <summary>
    /// 根据整数位截取double值
    /// </summary>
    /// <param name="src"></param>
    /// <param name="maxDigits">最大位</param>
    /// <returns></returns>
    public static double ConvertDoubleTrim(double src, int maxDigits = 7)
    {
        if (double.IsNaN(src) || double.IsNegativeInfinity(src) || double.IsPositiveInfinity(src)) return src;
        // The number of digits in the whole-number part decides how many decimals are kept. For
        // example, 123.456789 has 3 digits and keeps 7 - 3 = 4 decimals, giving 123.4568. A value
        // below 1, such as 0.5, counts as one digit and keeps 6 decimals. NaN and infinities come
        // back unchanged.
        var trim_d = (int)Math.Abs(src);
        var integer = trim_d.ToString().Length;

        double vv = src;
        if (integer >= maxDigits)
        {
            vv = Math.Round(src, integer);
        }
        else
        {
            vv = Math.Round(src, maxDigits - integer);
        }
        return vv;
    }
    #endregion

    #region 启动exe
    public static void StartProcess(string processPath, string arg)
    {
        try
        {
            if (!File.Exists(processPath))
            {
                return;
            }

            ProcessStartInfo psi = new ProcessStartInfo(processPath);
            psi.WindowStyle = ProcessWindowStyle.Hidden;
            psi.Arguments = arg;
            System.Diagnostics.Process.Start(psi);
        }
        catch
        {

        }
    }
    #endregion

    #region 转换IEEE-754
    /// <summary>
    /// 获取浮点类型的IEEE 754格式参数
    /// </summary>
    /// <param name="fVal"></param>
    public static ushort[] GetUShortArray(float fVal)
    {
        // On a little-endian machine, dd holds the float's bytes from lowest to highest. Element 0
        // gets the high 16 bits and element 1 the low 16 bits. For example, 1.0f, which is
        // 0x3F800000, gives [0x3F80, 0x0000].
        var dd = BitConverter.GetBytes(fVal);
        //第2、3个字节的高低位倒置
        ushort[] result = new ushort[2];
        result[0] = (ushort)((dd[3] << 8) | dd[2]);
        result[1] = (ushort)((dd[1] << 8) | dd[0]);
        return result;
    }
    public static float ToSingle(ushort[] array)
    {
        if (array == null || array?.Length < 2) return float.NaN;
        //第2、3个字节的高低位倒置
        List<byte> byteList = new List<byte>();
        // The low word is added first, then the high word, which restores the byte order that
        // GetUShortArray split apart. For example, [0x3F80, 0x0000] gives 1.0f. A null array or
        // one with fewer than two elements gives NaN.
        byteList.AddRange(BitConverter.GetBytes(array[1]));
        byteList.AddRange(BitConverter.GetBytes(array[0]));
        return BitConverter.ToSingle(byteList.ToArray(), 0);
    }
    #endregion
}
}
