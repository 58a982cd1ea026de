using System;
using System.IO;
using System.Linq;
using System.Threading;
using Obdalio.Check.CRC;
using Obdalio.Comm.Client;
using Obdalio.DotNetEx;
using Obdalio.Protocols.CSTLoaderV2;

namespace IXVOTRA.Updater
{
    /// <summary>
    /// Host side of the CST loader V2 (frames of 002's CSTLoaderV2 telegrams). Commands, defined here:
    /// 0x01 handshake; 0x02 baud rate (4 bytes); 0x03 start (file size 4 bytes, file CRC16 2 bytes, the
    /// loader erases); 0x04 block (offset 4 bytes, then the data); 0x05 end (the loader checks the file
    /// CRC). Numbers are big-endian; every command is answered with status 0 when done.
    /// </summary>
    public class CSTLoaderV2
    {
        public const byte MasterAddress = 0x00;
        public const byte SlaveAddress = 0x01;
        public const byte CodeHandShake = 0x01;
        public const byte CodeBaudRate = 0x02;
        public const byte CodeStart = 0x03;
        public const byte CodeBlock = 0x04;
        public const byte CodeEnd = 0x05;
        public const int BlockSize = 1024;

        private readonly CSTLoaderV2Dispatcher _Dispatcher;

        public CSTLoaderV2(ICommClient client)
        {
            _Dispatcher = new CSTLoaderV2Dispatcher(client);
        }

        /// <summary>
        /// Repeats the handshake until the loader, just out of reset, answers or the time is up.
        /// </summary>
        public bool HandShake_HardReset(int milliseconds)
        {
            int start = Environment.TickCount;
            do
            {
                if (Execute(CodeHandShake, null, 50)) return true;
            } while (Environment.TickCount - start < milliseconds);
            return false;
        }

        public bool ChangeBaudRate(int baudRate) => Execute(CodeBaudRate, XBitConverter.GetBytes(baudRate, false), 200);

        public bool DownloadFirmware(string fileName, Func<double, double, double> progress)
        {
            byte[] image = File.ReadAllBytes(fileName);
            ushort crc = (ushort)CRC16.CCITT_FALSE.CheckSum(image, 0, image.Length);
            if (!Execute(CodeStart, XBitConverter.GetBytes(image.Length, false).Concat(new[] { (byte)(crc >> 8), (byte)crc }).ToArray(), 10000)) return false;
            for (int offset = 0; offset < image.Length; offset += BlockSize)
            {
                byte[] block = XBitConverter.GetBytes(offset, false).Concat(image.Skip(offset).Take(BlockSize)).ToArray();
                if (!Execute(CodeBlock, block, 1000)) return false;
                progress?.Invoke(image.Length, Math.Min(offset + BlockSize, image.Length));
            }
            return Execute(CodeEnd, null, 2000);
        }

        private bool Execute(byte code, byte[]? data, int timeout)
        {
            var response = _Dispatcher.Execute(new CSTLoaderV2Command(MasterAddress, SlaveAddress, code, data), new CSTLoaderV2Policy(timeout)) as CSTLoaderV2Response;
            return response != null && response.IsOK() && response.Code == code;
        }
    }
}
