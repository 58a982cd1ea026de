/*
 * Builds an outgoing CST loader V2 frame as a byte array and reads its fields back out of
 * Telegram. The frame is the base class's HEADER prefix, then the master address, slave address
 * and command code, then a big-endian 16-bit data length and a big-endian CRC-16/CCITT-FALSE over
 * all of those bytes. Only when data is non-empty do the data and its own CRC follow. The
 * read-back properties use fixed offsets, so they match only frames laid out this way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Check.CRC;

namespace Obdalio.Protocols.CSTLoaderV2
{
    public class CSTLoaderV2Command : CSTLoaderV2Telegram
    {
        /// <summary>
        /// Counts the bytes before the data block, including the header CRC; Block and DataCRC use
        /// it as the data offset.
        /// </summary>
        const int COMMAND_HEADER_LENGTH = 9;

        public UInt16 HeaderCRC
        {
            get
            {
                return (UInt16)(Telegram[7] << 8 | Telegram[8]);
            }
        }

        public byte[] Block
        {
            get 
            {
                byte[] data = new byte[Length];
                Array.Copy(Telegram, COMMAND_HEADER_LENGTH, data, 0, data.Length);
                return data;
            }
        }

        public UInt16 DataCRC
        {
            get 
            {
                return (UInt16)(Telegram[COMMAND_HEADER_LENGTH + Length] << 8 | Telegram[COMMAND_HEADER_LENGTH + Length + 1]);
            }
        }

        public CSTLoaderV2Command(byte masterAddress, byte slaveAddress, byte code) : this(masterAddress, slaveAddress, code, null) { }

        public CSTLoaderV2Command(byte masterAddress, byte slaveAddress, byte code, byte[]? data)
        {

            List<byte> commands = new List<byte>();
            commands.AddRange(CSTLoaderV2Telegram.HEADER);
            commands.Add(masterAddress);
            commands.Add(slaveAddress);
            commands.Add(code);
            UInt16 dataLength = 0;
            if(data != null) dataLength = (UInt16)data.Length;//对于可变长的指令data还有字节域（data不为null）, 但对于传输的数据字节数=0，依然要填充2字节，表示数据长度
            commands.Add((byte)(dataLength >> 8));
            commands.Add((byte)dataLength);
            // The CRC covers everything added so far, including the HEADER prefix.
            UInt16 headerCRC = (UInt16)CRC16.CCITT_FALSE.CheckSum(commands, 0, commands.Count);
            commands.Add((byte)(headerCRC >> 8));
            commands.Add((byte)headerCRC);
            // An empty array produces the same frame as null: a zero length field and no data CRC.
            if(dataLength > 0)
            {
                commands.AddRange(data);
                UInt16 dataCRC = (UInt16)CRC16.CCITT_FALSE.CheckSum(data, 0, dataLength);
                commands.Add((byte)(dataCRC >> 8));
                commands.Add((byte)dataCRC);
            }
            this.Telegram = commands.ToArray();
        }
        
    }
}
