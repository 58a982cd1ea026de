/*
 * Builds, holds and checks iCppi frames. A frame is a four-byte header, address, control, a
 * two-byte function code whose top bit flags a C-error, a two-byte big-endian data length, the
 * data, a CRC16 CCITT-FALSE over address through data, and a four-byte trailer, so it is 16 bytes
 * plus its data. Status is worked out on first read and cached until Telegram is reassigned,
 * though some constructors preset it. Parse scans a raw buffer for whole valid frames and reports
 * where the next scan should resume, so callers can keep an incomplete frame.
 */
using System;
using System.Collections.Generic;

using Obdalio.Comm.Dispatcher;
using CRCs = Obdalio.Check.CRC;

namespace Obdalio.Protocols.Cppi
{
    public class iCppiTelegram : ICommand, IResponse
    {
        public static readonly byte[] HEADER = new byte[] { 0xAA, 0xBB, 0xCC, 0xDD };
        public static readonly byte[] TRAILER = new byte[] { 0xDD, 0xCC, 0xBB, 0xAA };

        /// <summary>
        /// Frame size without the two CRC bytes. Parse uses it as the shortest range worth scanning.
        /// </summary>
        public const int MIN_LENGTH_NOCRC = 14;
        /// <summary>
        /// Header 4 + address 1 + control 1 + code 2 + length 2 + CRC 2 + trailer 4 = 16 bytes.
        /// </summary>
        public const int MIN_LENGTH_CRC = 16;

        private enum ParseStatus
        {
            CheckHeader,
            CheckMinLength,
            CheckContentAndTailer,
            CheckEnd,
        }

        private byte[] _telegram = new byte[0];
        public byte[] Telegram
        {
            get { return _telegram;}
            // Assigning a new array resets the cached status so Status checks the new bytes.
            private set 
            {
                _telegram = value;
                status = iCppiTelegramStatus.None;
            }
        }

        public byte Address { get { return Telegram[4]; } }

        public byte Control { get { return Telegram[5]; } }

        /// <summary>
        /// The 0x7FFF mask drops the C-error bit: bytes 0x81 0x23 give code 0x0123.
        /// </summary>
        public ushort Code { get { return (ushort)(((Telegram[6] << 8) | Telegram[7]) & 0x7FFF); } }

        /// <summary>
        /// Taken from the array size, not the length field, so a 16-byte zero-filled frame has
        /// Length 0.
        /// </summary>
        public ushort Length { get { return (ushort)(Telegram.Length - MIN_LENGTH_CRC); } }

        public byte[] Block 
        { 
            get 
            {
                byte[] ret = new byte[Length];
                // Data starts at offset 10, after header, address, control, code and length. A new
                // copy is made on every read.
                Array.Copy(Telegram, 10, ret, 0, ret.Length);
                return ret;
            } 
        }

        public ushort CRC
        {
            // The CRC occupies the two bytes just before the four-byte trailer, high byte first.
            get { return (ushort)((Telegram[Telegram.Length - 6] << 8) | Telegram[Telegram.Length - 5]); }
        }

        public int ErrorCode
        {
            get
            {
                // A C-error reply carries its error code big-endian in the first two data bytes:
                // 0x00 0x05 gives 5. Any other status gives 0.
                if (Status == iCppiTelegramStatus.CError && Length >= 2)
                    return (Block[0] << 8) | Block[1];
                else
                    return 0;
            }
        }

        private iCppiTelegramStatus status = iCppiTelegramStatus.None;
        public iCppiTelegramStatus Status 
        { 
            get 
            {
                // Only a None status is evaluated, so a status preset by a constructor, such as
                // FunctionCodeMismatched or OK from Parse, is returned unchecked.
                if (status == iCppiTelegramStatus.None)
                {
                    if (Telegram.Length >= MIN_LENGTH_CRC &&
                        ArrayCompare(Telegram, 0, HEADER, 0, HEADER.Length) == true &&
                        ArrayCompare(Telegram, Telegram.Length - TRAILER.Length, TRAILER, 0, TRAILER.Length)) 
                    {                        
                        // The CRC covers everything between header and CRC: Telegram.Length - 10
                        // bytes from offset 4. For a frame with 3 data bytes, that is 9 bytes.
                        byte[] dataBuffer = new byte[Telegram.Length - 10];
                        Array.Copy(Telegram, 4, dataBuffer, 0, dataBuffer.Length);
                        ushort crc = (ushort)CRCs.CRC16.CCITT_FALSE.CheckSum(dataBuffer);
                        if (crc ==
                            (Telegram[Telegram.Length - 6] << 8 | Telegram[Telegram.Length - 5])) 
                        {
                            // Once header, trailer and CRC match, the top bit of the code's high
                            // byte picks CError over OK.
                            if ((Telegram[6] >> 7) == 0)
                                status = iCppiTelegramStatus.OK;
                            else
                                status = iCppiTelegramStatus.CError;
                        }
                        else
                            status = iCppiTelegramStatus.CRCError;
                    }
                    else 
                        status = iCppiTelegramStatus.InvalidTelegram;
                }
                return status;
            }
        }

        #region Constructors
        public iCppiTelegram() { }

        /// <summary>
        /// Control defaults to 0x02 in the shorter constructors.
        /// </summary>
        public iCppiTelegram(byte address, ushort code) : this(address, 0x02, code, null) { }

        public iCppiTelegram(byte address, ushort code, byte[] data) : this(address, 0x02, code, data) { }

        public iCppiTelegram(byte address, byte control, ushort code, byte[] data) : this(address, control, code, false, data) { }

        // For iCppiSlave to return error code to iCppiMaster for C-ERROR function code
        public iCppiTelegram(byte address, byte control, ushort code, Boolean cError, byte[] data)
        {
            List<byte> list = new List<byte>();
            list.AddRange(HEADER);	
		    list.Add(address);		
		    list.Add(control);        
            // cError sets the top bit of the code's high byte, otherwise it is cleared, so only 15
            // bits of code survive.
            if (cError)
                list.Add((byte)((code >> 8) | 0x80));
            else
                list.Add((byte)((code >> 8) & 0x7F));	
		    list.Add((byte)code);		
            int length = (data == null) ? 0 : data.Length;				
		    list.Add((byte)(length >> 8));	
		    list.Add((byte)length);
            if (data != null)
            {
                list.AddRange(data);
            }
            // The CRC input is address, control, code and length (6 bytes) plus the data. For
            // address 1, code 0x0010 and 3 data bytes, the CRC covers 9 bytes and the frame is 19
            // bytes, with length bytes 0x00 0x03.
            byte[] crcData = new byte[length + 6];
            Array.Copy(list.ToArray(), 4, crcData, 0, crcData.Length);
            ushort crc = (ushort)CRCs.CRC16.CCITT_FALSE.CheckSum(crcData);
		    list.Add((byte)(crc >> 8));	
		    list.Add((byte)crc);
            list.AddRange(TRAILER);
            Telegram = list.ToArray();
        }

        public iCppiTelegram(byte[] buffer)
        {
            // A copy is taken. Null or fewer than 16 bytes gives a 16-byte zero frame, which
            // Status reports as InvalidTelegram because the header does not match.
            if (buffer != null && buffer.Length >= MIN_LENGTH_CRC)
            {
                Telegram = new byte[buffer.Length];
                Array.Copy(buffer, Telegram, buffer.Length);
            }
            else
            {
                Telegram = new byte[MIN_LENGTH_CRC];
            }
        }

        public iCppiTelegram(List<byte> buffer)
            : this(buffer, 0, false)
        {
                       
        }

        public iCppiTelegram(List<byte> buffer, ushort theSendCommandCode)
            : this(buffer,theSendCommandCode,true)
        {
        }

        public iCppiTelegram(List<byte> buffer, ushort theSendCommandCode,bool checkSendCmdCode)
        {
            if (buffer != null && buffer.Count >= MIN_LENGTH_CRC)
            {
                Telegram = new byte[buffer.Count];
                buffer.CopyTo(Telegram);

                // A mismatched code fixes the status, so Status skips the header, trailer and CRC
                // checks. The single-argument List constructor turns this check off.
                if (checkSendCmdCode && Code != theSendCommandCode)
                    status = iCppiTelegramStatus.FunctionCodeMismatched;
            }
            else
            {
                Telegram = new byte[MIN_LENGTH_CRC];
            }
        }

        /// <summary>
        /// Used by Parse to copy one frame it has already validated, with its status preset.
        /// </summary>
        private iCppiTelegram(byte[] buffer, int offset, int size,iCppiTelegramStatus telegramStatus)
        {
            Telegram = new byte[size];
            Array.Copy(buffer, offset, Telegram, 0, Telegram.Length);
            status = telegramStatus;
        }
        #endregion

        #region Static functions
        /// <summary>
        /// Has no bounds checks; callers keep both ranges inside their arrays.
        /// </summary>
        private static bool ArrayCompare(byte[] buffer1, int buffer1StartIndex, byte[] buffer2, int buffer2StartIndex, int size)
        {
            for (int i = 0; i < size; i++)
            {
                if (buffer1[buffer1StartIndex + i] != buffer2[buffer2StartIndex + i])
                    return false;
            }
            return true;
        }

        public static bool IsStatusOk(iCppiTelegram gram)
        {
            if (gram != null && gram.Status == iCppiTelegramStatus.OK)
                return true;
            else
                return false;
        }

        public static bool IsStatusCError(iCppiTelegram gram)
        {
            if (gram != null && gram.Status == iCppiTelegramStatus.CError)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns null when bytes is null, the range exceeds the array, or size is under 14.
        /// Otherwise it returns a list, possibly empty, of CRC-checked frames, and nextOffset is
        /// the start of the unfinished part. For 40 bytes holding one 19-byte frame and no further
        /// header, it returns that frame and nextOffset 37, keeping the last three bytes that could
        /// still begin a header.
        /// </summary>
        public static  List<iCppiTelegram> Parse(byte[] bytes, int offset, int size, out int nextOffset)
        {
            nextOffset = offset;
            if (bytes != null && bytes.Length >= offset + size && size >= MIN_LENGTH_NOCRC)
            {
                List<iCppiTelegram> telegrams = new List<iCppiTelegram>();
                int bufferEnd = offset + size;
                ParseStatus status = ParseStatus.CheckHeader;
                int headerStart = offset;

                bool isBreakLoop = false;
                for (int i = offset; i < bufferEnd; )
                {

                    switch(status)
                    {
                        case ParseStatus.CheckHeader:
                            // Fewer than four bytes left cannot hold a header, so scanning stops
                            // and headerStart marks where to resume.
                            if(i + 4 - 1 >= bufferEnd)
                            {
                                headerStart = i;
                                status = ParseStatus.CheckEnd;
                            }
                            else if(ArrayCompare(HEADER,0,bytes,i,HEADER.Length))//check if header do exist
                            {
                                headerStart = i;
                                status = ParseStatus.CheckMinLength;
                            }
                            else
                            {
                                i++; //prepare next header searching
                            }
                            break;

                        case ParseStatus.CheckMinLength:
                            if (bufferEnd - headerStart < MIN_LENGTH_NOCRC)
                                status = ParseStatus.CheckEnd;
                            else
                                status = ParseStatus.CheckContentAndTailer;
                            break;

                        case ParseStatus.CheckContentAndTailer:
                            // Every frame carries the CRC, so the 16-byte layout applies whatever
                            // control bit 0x02 says; the trailer sits at headerStart + 12 + dataLength.
                            int dataLength = (bytes[headerStart + 8] << 8) + bytes[headerStart + 9];
                            int packageLength = MIN_LENGTH_CRC + dataLength;
                            // A frame longer than the buffered bytes stops the scan with
                            // headerStart on its header, so the next call starts there once more
                            // data arrives.
                            if (bufferEnd - headerStart < packageLength)// check if total length of telegram is enough, otherwise waiting for more arriving data 
                                status = ParseStatus.CheckEnd;
                            else if (ArrayCompare(TRAILER, 0, bytes, headerStart + dataLength + 12, TRAILER.Length) == false)
                            {
                                // A trailer mismatch means a false header, and the search restarts
                                // one byte after it.
                                status = ParseStatus.CheckHeader;
                                i++;
                            }
                            else
                            {
                                ushort checkSum = (ushort)CRCs.CRC16.CCITT_FALSE.CheckSum(
                                    bytes, headerStart + 4, dataLength + 6);
                                // A CRC mismatch likewise restarts the search one byte after the
                                // rejected header.
                                if (checkSum != ((bytes[headerStart + 10 + dataLength] << 8)
                                                + bytes[headerStart + 10 + dataLength + 1]))
                                {
                                    status = ParseStatus.CheckHeader; //reprase next header
                                    i++;
                                }
                                else
                                {
                                    telegrams.Add(
                                        new iCppiTelegram(bytes, headerStart, packageLength,
                                            iCppiTelegramStatus.OK));
                                    status = ParseStatus.CheckHeader; //prepare next reprasing
                                    // headerStart and i move past the accepted frame together.
                                    headerStart += packageLength;
                                    i += packageLength;
                                }
                                
                            }
                            
                            break;

                        case ParseStatus.CheckEnd:
                            isBreakLoop = true;
                            break;

                    }
                    if (isBreakLoop)
                    {
                        break;
                    }
                }
                nextOffset = headerStart; 

                return telegrams;
            }
            else
                return null;
        }
        #endregion
    }
}
