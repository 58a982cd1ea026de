/*
 * Builds and parses CPPI 3 frames in two layouts, V3.0 and V3.1, selected by bits 1-3 of the
 * control field; bit 0 clear marks a response. The public constructors store the fields and
 * compute the length and both checksums, and Telegram serializes them on demand through
 * GetTelegram. Parse runs Check to find a 0x55 header in a byte stream and validate the head
 * CRC-8, the length and the CRC-16. It then passes the copied bytes and the status to the private
 * constructor, which decodes them through SetElement_V3_0 or SetElement_V3_1. ResponseCode and
 * ResponseData split a response block into its first byte and the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Check.CRC;
using Obdalio.Comm.Dispatcher;
using Obdalio.DotNetEx;

namespace Obdalio.Protocols.CppiV3
{
    /// <summary>
    /// CPPI프로토콜 3.0 을 사용하는 장비와 통신하기 위하여 송수신 입력만 가능한 Command와 
    /// Repsonse의 개념을 동시에 가지고 있는 Telegram 클래스
    /// </summary>
    public class CppiV3Telegram : ICommand, IResponse
    {
        #region Private Junk

        /// <summary>
        /// These offsets describe two layouts. V3.0 is header, control, 2-byte target, 2-byte
        /// source, 2-byte function code, serial, 2-byte length, a CRC-8 at 11 over bytes 0-10, the
        /// block from 12 and a trailing CRC-16, so an empty block gives 14 bytes. V3.1 widens both
        /// addresses to 3 bytes and shifts everything after them by 2, so the CRC-8 sits at 13 and
        /// the block starts at 14, with 16 fixed bytes around the block.
        /// </summary>
        private const byte TELEGRAM_HEADER_LENGTH = 1;
        private const byte TELEGRAM_CONTROL_FIELD_LENGTH = 1;
        private const byte TELEGRAM_VERIFICATION_LENGTH = 2;
        private const byte TELEGRAM_HEADER_INDEX = 0;
        private const byte TELEGRAM_CONTROL_FIELD_INDEX = 1;
        private const byte TELEGRAM_TARGET_ADDRESS_INDEX = 2;
        private const byte TELEGRAM_HEAD_ADDRESS_LENGTH = 2;
        private const byte TELEGRAM_HEAD_LENGTH_WITHOUT_VERIFICATION = 11;
        private const byte TELEGRAM_HEAD_LENGTH = 12;
        private const byte TELEGRAM_LENGTH_WITHOUT_BLOCK = 14;
        private const byte TELEGRAM_SOURCE_ADDRESS_INDEX = 4;
        private const byte TELEGRAM_FUNCTION_CODE_INDEX = 6;
        private const byte TELEGRAM_SERIAL_NUMBER_INDEX = 8;
        private const byte TELEGRAM_LENGTH_INDEX = 9;
        private const byte TELEGRAM_HEAD_VERIFICATION_INDEX = 11;
        private const byte TELEGRAM_BLOCK_INDEX = 12;
        private const byte TELEGRAM_HEAD_ADDRESS_LENGTH_V3_1 = 3;
        private const byte TELEGRAM_HEAD_LENGTH_WITHOUT_VERIFICATION_V3_1 = 13;
        private const byte TELEGRAM_HEAD_LENGTH_V3_1 = 14;
        private const byte TELEGRAM_LENGTH_WITHOUT_BLOCK_V3_1 = 16;
        private const byte TELEGRAM_SOURCE_ADDRESS_INDEX_V3_1 = 5;
        private const byte TELEGRAM_FUNCTION_CODE_INDEX_V3_1 = 8;
        private const byte TELEGRAM_SERIAL_NUMBER_INDEX_V3_1 = 10;
        private const byte TELEGRAM_LENGTH_INDEX_V3_1 = 11;
        private const byte TELEGRAM_HEAD_VERIFICATION_INDEX_V3_1 = 13;
        private const byte TELEGRAM_BLOCK_INDEX_V3_1 = 14;
        private const byte RESPONSE_SUCCESS_CODE = 0x00;
        private const byte RESPONSE_INVALID_CODE = 0xFF;
        #endregion
        /// <summary>
        /// 헤더
        /// </summary>
        public const byte HEADER = 0x55;

        /// <summary>
        /// 제어 필드
        /// </summary>
        public byte ControlField { get; private set; }

        /// <summary>
        /// 대상 주소
        /// </summary>
        public UInt32 TargetAddress { get; private set; }

        /// <summary>
        /// 원본 주소
        /// </summary>
        public UInt32 SourceAddress { get; private set; }

        /// <summary>
        /// 기능 코드
        /// </summary>
        public UInt16 FunctionCode { get; private set; }

        /// <summary>
        /// 일련 번호
        /// </summary>
        public byte SerialNumber { get; private set; }

        /// <summary>
        /// 전체 전문 길이, 헤더, 컨트롤필드, 대상주소, 원본주소, 일련번호, 길이, 
        /// 헤더검증, 블록, 전문검증 바이트수를 의미함
        /// </summary>
        public UInt16 Length { get; private set; }

        /// <summary>
        /// 앞부분에 대한 체크섬을 만들어서 최종 전문을 만든다.
        /// </summary>
        public byte HeadVerification { get; private set; }

        /// <summary>
        /// 기능을 수행하는데 필요한 데이터
        /// </summary>
        public byte[] Block { get; private set; }

        /// <summary>
        /// 전체에 대한 체크섬을 만들어서 최종 검증 필드에 추가한다.
        /// </summary>
        public UInt16 Verification { get; private set; }

        /// <summary>
        /// 전체 원시 전문 배열
        /// </summary>
        public Byte[] Telegram
        {
            get
            {
                // The frame is rebuilt from the properties on every read, so each access returns a
                // new array. A version other than V3.0 or V3.1 gives an empty array.
                CppiV3TelegramVersion version = ControlFieldToVersion(this.ControlField);
                switch (version)
                {
                    case CppiV3TelegramVersion.V3_0:
                        // The argument is the address width in bytes: 2 for V3.0 and 3 for V3.1.
                        return GetTelegram(TELEGRAM_TARGET_ADDRESS_INDEX);
                    case CppiV3TelegramVersion.V3_1:
                        return GetTelegram(TELEGRAM_TARGET_ADDRESS_INDEX + 1);
                }

                return new Byte[0];
            }
        }

        /// <summary>
        /// 응답 코드
        /// </summary>
        public byte ResponseCode
        {
            get
            {
                // Only telegrams with control bit 0 clear carry a response code, stored in the
                // first block byte. Commands and empty blocks yield 0xFF.
                if (this.IsResponseTelegram() == true)
                {
                    if (Block != null && Block.Length != 0)
                    {
                        return Block[0];
                    }
                }

                return RESPONSE_INVALID_CODE;
            }
        }

        /// <summary>
        /// 응답 데이터
        /// </summary>
        public byte[] ResponseData
        {
            get
            {
                if (this.IsResponseTelegram() == true)
                {
                    if (Block != null && Block.Length > 1)
                    {
                        // Returns everything after the response code byte; a block holding only
                        // the code yields an empty array.
                        return Block.Skip(1).ToArray();
                    }
                }

                return new Byte[0];
            }
        }

        /// <summary>
        /// CPPI프로토콜 3.0 상의 전문 해석 상태를 의미함
        /// </summary>
        public CppiV3TelegramStatus TelegramStatus { get; private set; } = CppiV3TelegramStatus.OK;

        #region CreateTelegram

        /// <summary>
		/// Telegram 생성자
		/// </summary>
		public CppiV3Telegram() : this(CppiV3TelegramStatus.InvalidTelegram, null)
        {

        }


        /// <summary>
        /// Telegram 생성자
        /// </summary>
        /// <param name="version"></param>
        /// <param name="targetAddress"></param>
        /// <param name="sourceAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="serialNumber"></param>
        public CppiV3Telegram(CppiV3TelegramVersion version,
                                UInt32 targetAddress,
                                UInt32 sourceAddress,
                                UInt16 functionCode,
                                byte serialNumber)
            : this(version, targetAddress, sourceAddress, functionCode, serialNumber, new byte[0], false)
        {
        }

        /// <summary>
        /// Telegram 생성자
        /// </summary>
        /// <param name="version"></param>
        /// <param name="targetAddress"></param>
        /// <param name="sourceAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="serialNumber"></param>
        /// <param name="block"></param>
        public CppiV3Telegram(CppiV3TelegramVersion version,
                                UInt32 targetAddress,
                                UInt32 sourceAddress,
                                UInt16 functionCode,
                                byte serialNumber,
                                byte[] block)
            : this(version, targetAddress, sourceAddress, functionCode, serialNumber, block, false)
        {
        }

        /// <summary>
        /// Telegram 생성자
        /// </summary>
        /// <param name="version"></param>
        /// <param name="targetAddress"></param>
        /// <param name="sourceAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="serialNumber"></param>
        /// <param name="responseCode"></param>
        public CppiV3Telegram(CppiV3TelegramVersion version,
                                UInt32 targetAddress,
                                UInt32 sourceAddress,
                                UInt16 functionCode,
                                byte serialNumber,
                                byte responseCode)
            : this(version, targetAddress, sourceAddress, functionCode, serialNumber, GetResponseBlock(responseCode, null), true)
        {
        }

        /// <summary>
        /// Telegram 생성자
        /// </summary>
        /// <param name="version"></param>
        /// <param name="targetAddress"></param>
        /// <param name="sourceAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="serialNumber"></param>
        /// <param name="responseCode"></param>
        /// <param name="responseData"></param>
        public CppiV3Telegram(CppiV3TelegramVersion version,
                                UInt32 targetAddress,
                                UInt32 sourceAddress,
                                UInt16 functionCode,
                                byte serialNumber,
                                byte responseCode,
                                byte[] responseData)
            : this(version, targetAddress, sourceAddress, functionCode, serialNumber, GetResponseBlock(responseCode, responseData), true)
        {
        }

        /// <summary>
        /// Telegram 생성자
        /// </summary>
        /// <param name="version"></param>
        /// <param name="targetAddress"></param>
        /// <param name="sourceAddress"></param>
        /// <param name="functionCode"></param>
        /// <param name="serialNumber"></param>
        /// <param name="block"></param>
        /// <param name="isResponse"></param>
        public CppiV3Telegram(CppiV3TelegramVersion version,
                                UInt32 targetAddress,
                                UInt32 sourceAddress,
                                UInt16 functionCode,
                                byte serialNumber,
                                byte[] block,
                                bool isResponse)
        {
            // Example: a V3.1 command gets control field 0x02 | 0x01 = 0x03, and a V3.0 response
            // gets 0x00.
            var versionToControl = VersionToControlField(version);
            var isResponseToControl = (byte)(isResponse ? 0x00 : 0x01);

            this.ControlField = (byte)(versionToControl | isResponseToControl);
            this.TargetAddress = targetAddress;
            this.SourceAddress = sourceAddress;
            this.FunctionCode = functionCode;
            this.SerialNumber = serialNumber;
            // A null block is stored as an empty array, so GetTelegram and the length calculations
            // never see null.
            if (block != null && block.Length > 0)
            {
                this.Block = block;
            }
            else
            {
                this.Block = new byte[0];
            }

            // Length, HeadVerification and Verification are derived only here. An unsupported
            // version leaves them at 0 and marks the telegram invalid.
            switch (version)
            {
                case CppiV3TelegramVersion.V3_0:
                    CalculateElement_V3_0();
                    break;
                case CppiV3TelegramVersion.V3_1:
                    CalculateElement_V3_1();
                    break;
                default:
                    this.TelegramStatus = CppiV3TelegramStatus.InvalidTelegram;
                    break;
            }
        }

        /// <summary>
        /// Decodes a frame that Check has already classified. Statuses that IsInvalidTelegram
        /// rejects return before telegramArr is read, which lets Parse pass null when no bytes were
        /// counted. The layout is chosen from the control field at index 1 of the copied frame.
        /// </summary>
        private CppiV3Telegram(CppiV3TelegramStatus status, byte[] telegramArr)
        {
            this.TelegramStatus = status;
            if (this.IsInvalidTelegram() == true)
                return;

            this.ControlField = telegramArr[TELEGRAM_CONTROL_FIELD_INDEX];
            CppiV3TelegramVersion version = ControlFieldToVersion(this.ControlField);
            switch (version)
            {
                case CppiV3TelegramVersion.V3_0:
                    SetElement_V3_0(telegramArr);
                    break;
                case CppiV3TelegramVersion.V3_1:
                    SetElement_V3_1(telegramArr);
                    break;
                default:
                    this.TelegramStatus = CppiV3TelegramStatus.InvalidTelegram;
                    break;
            }
        }

        #endregion

        #region Parsing

        /// <summary>
        /// 수신된 전체 바이트 열을 CPPI프로토콜 3.0에 맞추어 Parsing한 Telegram을 반환합니다.
        /// </summary>
        /// <param name="inBytes">수신된 전체 바이트 열</param>
        /// <param name="offset">전체 바이트 열에서 검색을 시작할 인덱스</param>
        /// <param name="beginIndex">CPPI 전문 정보를 찾은 첫 인덱스</param>
        /// <param name="dataCount">CPPI 전문의 길이</param>
        /// <returns>해석된 Telegram</returns>
        public static CppiV3Telegram Parse(byte[] inBytes, int offset, out int beginIndex, out int dataCount)
        {
            // Check reports where the frame starts and how many bytes it spans. dataCount stays 0
            // unless the declared length fits in the buffer; only then is the frame copied out, so
            // the decoded telegram no longer refers to inBytes.
            CppiV3TelegramStatus status = Check(inBytes, offset, out beginIndex, out dataCount);
            byte[] temp = null;
            if (dataCount > 0)
            {
                temp = new byte[dataCount];
                Array.Copy(inBytes, beginIndex, temp, 0, dataCount);
            }

            return new CppiV3Telegram(status, temp);
        }

        /// <summary>
        /// 수신된 전체 바이트 열을 CPPI프로토콜 3.0에 맞추어 검사한 전문 해석 상태를 반환합니다.
        /// </summary>
        /// <param name="inBytes">수신된 전체 바이트 열</param>
        /// <param name="offset">전체 바이트 열에서 검색을 시작할 인덱스</param>
        /// <param name="beginIndex">CPPI 전문 정보를 찾은 첫 인덱스</param>
        /// <param name="dataCount">CPPI 전문의 길이</param>
        /// <returns>전문 해석 상태</returns>
        public static CppiV3TelegramStatus Check(byte[] inBytes, int offset, out int beginIndex, out int dataCount)
        {
            beginIndex = offset;
            dataCount = 0;
            if (inBytes == null)
                return CppiV3TelegramStatus.NotFoundHeader;

            // An offset at or past the end of the buffer gives NotFoundHeader, with beginIndex
            // left at offset.
            if (inBytes.Length < offset + TELEGRAM_HEADER_LENGTH)
                return CppiV3TelegramStatus.NotFoundHeader;

            bool found = false;
            // Bytes before the first 0x55 are skipped. When none is found, beginIndex ends at
            // inBytes.Length, which callers can use as the next offset.
            for (beginIndex = offset; beginIndex < inBytes.Length; beginIndex++)
            {
                if (inBytes[beginIndex] == HEADER)
                {
                    found = true;
                    break;
                }
            }

            if (found == false)
            {
                return CppiV3TelegramStatus.NotFoundHeader;
            }

            // The control field must be present to decide which layout to validate against.
            if (inBytes.Length < beginIndex + TELEGRAM_HEADER_LENGTH + TELEGRAM_CONTROL_FIELD_LENGTH )
            {
                return CppiV3TelegramStatus.NotEnoughLength_Head;
            }

            var controlField = inBytes[beginIndex + TELEGRAM_CONTROL_FIELD_INDEX];
            var version = ControlFieldToVersion(controlField);

            // Setting offset to the header position keeps beginIndex there inside the
            // version-specific check.
            offset = beginIndex;
            switch (version)
            {
                case CppiV3TelegramVersion.V3_0:
                    return Check_V3_0(inBytes, offset, out beginIndex, out dataCount);
                case CppiV3TelegramVersion.V3_1:
                    return Check_V3_1(inBytes, offset, out beginIndex, out dataCount);
            }

            // A control field with version bits other than 0 or 1 is reported as InvalidTelegram,
            // with dataCount 0.
            return CppiV3TelegramStatus.InvalidTelegram;
        }

        private static CppiV3TelegramStatus Check_V3_0(byte[] inBytes, int offset, out int beginIndex, out int dataCount)
        {
            beginIndex = offset;
            dataCount = 0;
            if (inBytes.Length < beginIndex + TELEGRAM_HEAD_LENGTH)
            {
                return CppiV3TelegramStatus.NotEnoughLength_Head;
            }

            byte headVerification = inBytes[beginIndex + TELEGRAM_HEAD_LENGTH_WITHOUT_VERIFICATION];
            // The CRC-8 covers bytes 0-10, from the header through the length field, and is
            // compared with byte 11.
            byte checksum = (byte)CRC8.DEFAULT.CheckSum(inBytes, beginIndex, TELEGRAM_HEAD_LENGTH_WITHOUT_VERIFICATION);

            if (checksum != headVerification)
            {
                // On a head checksum mismatch, this 0x55 is treated as a data byte rather than a
                // frame start, and the scan restarts at the next byte. The recursion goes one
                // level deeper for each such false header.
                offset = beginIndex + TELEGRAM_HEADER_LENGTH;
                return Check(inBytes, offset, out beginIndex, out dataCount);
            }


            // In V3.0 the length field counts the whole frame; any value under 14 cannot hold the
            // fixed fields and both checksums.
            var length = inBytes.ToUInt16(beginIndex + TELEGRAM_LENGTH_INDEX, true);
            if (length < TELEGRAM_LENGTH_WITHOUT_BLOCK)
            {
                return CppiV3TelegramStatus.InvalidTelegram;
            }

            if (inBytes.Length < beginIndex + length)
            {
                return CppiV3TelegramStatus.NotEnoughLength_Telegram;
            }

            // dataCount is set before the CRC-16 check, so a caller can also step over a complete
            // frame whose trailing checksum is wrong.
            dataCount = length;


            var verification = inBytes.ToUInt16(beginIndex + length - TELEGRAM_VERIFICATION_LENGTH, true);
            // Example: a frame of length 17, with 3 block bytes, is checked by CRC-16/CCITT-FALSE
            // over bytes 0-14 against bytes 15-16.
            var blockVerification = (UInt16)CRC16.CCITT_FALSE.CheckSum(inBytes, beginIndex, length - TELEGRAM_VERIFICATION_LENGTH);

            if (blockVerification != verification)
            {
                return CppiV3TelegramStatus.WrongTelegramVerification;
            }

            return CppiV3TelegramStatus.OK;
        }
        private static CppiV3TelegramStatus Check_V3_1(byte[] inBytes, int offset, out int beginIndex, out int dataCount)
        {
            beginIndex = offset;
            dataCount = 0;
            if (inBytes.Length < beginIndex + TELEGRAM_HEAD_LENGTH_V3_1)
            {
                return CppiV3TelegramStatus.NotEnoughLength_Head;
            }

            byte headVerification = inBytes[beginIndex + TELEGRAM_HEAD_VERIFICATION_INDEX_V3_1];
            // The V3.1 head CRC-8 spans 13 bytes because the two 3-byte addresses add 2 bytes to
            // the V3.0 head.
            byte checksum = (byte)CRC8.DEFAULT.CheckSum(inBytes, beginIndex, TELEGRAM_HEAD_LENGTH_WITHOUT_VERIFICATION_V3_1);

            if (checksum != headVerification)
            {
                offset = beginIndex + TELEGRAM_HEADER_LENGTH;
                return Check(inBytes, offset, out beginIndex, out dataCount);
            }


            var length = inBytes.ToUInt16(beginIndex + TELEGRAM_LENGTH_INDEX_V3_1, true);
            // In V3.1 the length field counts only the block, so the frame size adds the 16 fixed
            // bytes; for example, a 5-byte block gives 21.
            var calcLength = TELEGRAM_LENGTH_WITHOUT_BLOCK_V3_1 + length;
            if (inBytes.Length < beginIndex + calcLength)
            {
                return CppiV3TelegramStatus.NotEnoughLength_Telegram;
            }

            dataCount = calcLength;
            
            var verification = inBytes.ToUInt16(beginIndex + calcLength - TELEGRAM_VERIFICATION_LENGTH, true);
            
            // Unlike V3.0, the V3.1 CRC-16 covers only the block bytes from index 14, not the
            // head. It is compared with the two bytes right after the block.
            var blockVerification = (UInt16)CRC16.CCITT_FALSE.CheckSum(inBytes, beginIndex + TELEGRAM_BLOCK_INDEX_V3_1, length);
            if (blockVerification != verification)
            {
                return CppiV3TelegramStatus.WrongTelegramVerification;
            }

            return CppiV3TelegramStatus.OK;
        }
        #endregion

        public CppiV3TelegramVersion GetVersion()
        {
            return ControlFieldToVersion(this.ControlField);
        }

        public bool IsInvalidTelegram()
        {
            // Relies on the declaration order of CppiV3TelegramStatus: every value up to and
            // including NotEnoughLength_Telegram counts as invalid.
            return (this.TelegramStatus <= CppiV3TelegramStatus.NotEnoughLength_Telegram);
        }

        /// <summary>
        /// CPPI프로토콜 3.0 상 정상 수신/송신 경우에 대한 여부 판단 함수
        /// </summary>
        /// <returns></returns>
        public bool IsOK()
        {
            return (this.TelegramStatus == CppiV3TelegramStatus.OK);
        }

        /// <summary>
        /// CPPI프로토콜 3.0 상 ResponseTelegram인지에 대한 여부 판단 함수
        /// </summary>
        /// <returns></returns>
        public bool IsResponseTelegram()
        {
            // Bit 0 of the control field is 1 for commands and 0 for responses, matching how the
            // public constructor sets it.
            return ((this.ControlField & 0x01) == 0x00);
        }

        /// <summary>
        /// CPPI프로토콜 3.0 상 Response상태가 정상인지, 정상수신/송신 되었는지 여부 판단 함수
        /// </summary>
        /// <returns></returns>
        public bool IsResponseSuccess()
        {
            return this.ResponseCode == RESPONSE_SUCCESS_CODE;
        }

        private static byte[] GetResponseBlock(byte responseCode, byte[] responseData)
        {
            List<byte> result = new List<byte>();
            // The response code always becomes the first block byte, which is where ResponseCode
            // reads it back.
            result.Add(responseCode);

            if (responseData != null && responseData.Length > 0)
            {
                result.AddRange(responseData);
            }

            return result.ToArray();
        }

        private static CppiV3TelegramVersion ControlFieldToVersion(byte controlField)
        {
            // Bits 1-3 of the control field hold the version. For example, 0x03 gives (0x03 &
            // 0x0E) >> 1 = 1, which is V3.1, and any value above 1 maps to None.
            var value = (byte)((controlField & 0x0E) >> 1);

            switch (value)
            {
                case 0x00:
                    return CppiV3TelegramVersion.V3_0;
                case 0x01:
                    return CppiV3TelegramVersion.V3_1;
            }

            return CppiV3TelegramVersion.None;
        }

        private static byte VersionToControlField(CppiV3TelegramVersion version)
        {
            // Every version other than V3_1, including None, maps to version bits 0.
            byte value = (byte)(version == CppiV3TelegramVersion.V3_1 ? 0x01 : 0x00);

            return (byte)(value << 1);
        }

        private void SetElement_V3_0(byte[] telegramArr)
        {
            // V3.0 addresses are 2 bytes wide, so the 32-bit properties receive them with the
            // upper half zero.
            this.TargetAddress = telegramArr.ToUInt16(TELEGRAM_TARGET_ADDRESS_INDEX, true);
            this.SourceAddress = telegramArr.ToUInt16(TELEGRAM_SOURCE_ADDRESS_INDEX, true);
            this.FunctionCode = telegramArr.ToUInt16(TELEGRAM_FUNCTION_CODE_INDEX, true);
            this.SerialNumber = telegramArr[TELEGRAM_SERIAL_NUMBER_INDEX];
            this.Length = telegramArr.ToUInt16(TELEGRAM_LENGTH_INDEX, true);
            this.HeadVerification = telegramArr[TELEGRAM_HEAD_VERIFICATION_INDEX];

            if (this.Length > TELEGRAM_LENGTH_WITHOUT_BLOCK)
            {
                // The block is whatever remains of the total length after the 14 fixed bytes, so
                // Length 14 yields an empty block.
                int size = this.Length - TELEGRAM_LENGTH_WITHOUT_BLOCK;
                this.Block = new byte[size];
                Array.Copy(telegramArr, TELEGRAM_BLOCK_INDEX, this.Block, 0, size);
            }
            else
            {
                this.Block = new byte[0];
            }

            // Reads the last two bytes of the frame, since Parse copies exactly Length bytes.
            this.Verification = telegramArr.ToUInt16(this.Length - TELEGRAM_VERIFICATION_LENGTH, true);
        }

        private void SetElement_V3_1(byte[] telegramArr)
        {
            // Each 3-byte address is copied into the top three bytes of a 4-byte buffer whose last
            // byte stays zero, so the low byte of the 32-bit value is 0. GetTelegram writes the
            // same three bytes back.
            byte[] temp = new byte[4];
            Array.Copy(telegramArr, TELEGRAM_TARGET_ADDRESS_INDEX, temp, 0, TELEGRAM_HEAD_ADDRESS_LENGTH_V3_1);
            this.TargetAddress = temp.ToUInt32(0, true);

            Array.Copy(telegramArr, TELEGRAM_SOURCE_ADDRESS_INDEX_V3_1, temp, 0, TELEGRAM_HEAD_ADDRESS_LENGTH_V3_1);
            this.SourceAddress = temp.ToUInt32(0, true);

            this.FunctionCode = telegramArr.ToUInt16(TELEGRAM_FUNCTION_CODE_INDEX_V3_1, true);
            this.SerialNumber = telegramArr[TELEGRAM_SERIAL_NUMBER_INDEX_V3_1];
            this.Length = telegramArr.ToUInt16(TELEGRAM_LENGTH_INDEX_V3_1, true);
            this.HeadVerification = telegramArr[TELEGRAM_HEAD_VERIFICATION_INDEX_V3_1];

            if (this.Length > 0)
            {
                int size = this.Length;
                this.Block = new byte[size];
                Array.Copy(telegramArr, TELEGRAM_BLOCK_INDEX_V3_1, this.Block, 0, size);
            }
            else
            {
                this.Block = new byte[0];
            }

            // In V3.1 the CRC-16 follows the block directly, at 14 plus the block length.
            this.Verification = telegramArr.ToUInt16(TELEGRAM_BLOCK_INDEX_V3_1 + this.Block.Length, true);
        }

        private void CalculateElement_V3_0()
        {
            // Example: a 3-byte block gives Length 17. The CRC-8 is taken over the first 11
            // serialized bytes, which exclude the still-zero head byte, and is then written into
            // the array so that the CRC-16 over the first 15 bytes includes it.
            this.Length = (UInt16)(TELEGRAM_LENGTH_WITHOUT_BLOCK + Block.Length);
            var telegram = GetTelegram(TELEGRAM_TARGET_ADDRESS_INDEX);

            this.HeadVerification = (byte)CRC8.DEFAULT.CheckSum(telegram, 0, 11);
            telegram[TELEGRAM_HEAD_VERIFICATION_INDEX] = this.HeadVerification;

            this.Verification = (UInt16)CRC16.CCITT_FALSE.CheckSum(telegram, 0, telegram.Length - 2);
        }

        private void CalculateElement_V3_1()
        {
            // V3.1 stores the block length itself, the head CRC-8 covers the 13 bytes before the
            // head byte, and the CRC-16 is taken over the block alone, which mirrors Check_V3_1.
            this.Length = (UInt16)(Block.Length);
            var telegram = GetTelegram(TELEGRAM_TARGET_ADDRESS_INDEX + 1);

            this.HeadVerification = (byte)CRC8.DEFAULT.CheckSum(telegram, 0, 13);
            this.Verification = (UInt16)CRC16.CCITT_FALSE.CheckSum(this.Block, 0, Block.Length);
        }

        private byte[] GetTelegram(byte addressLength)
        {
            List<byte> result = new List<byte>();
            // Every built frame starts with the 0x55 header, which is the byte Check searches for.
            result.Add(HEADER);
            result.Add(this.ControlField);
            // For V3.0 the low 2 big-endian bytes of the 4-byte value are kept, for V3.1 the
            // upper 3 bytes, and the parsers read them back symmetrically.
            int addressSkip = addressLength == TELEGRAM_HEAD_ADDRESS_LENGTH ? TELEGRAM_HEAD_ADDRESS_LENGTH : 0;
            result.AddRange(XBitConverter.GetBytes(this.TargetAddress, true).Skip(addressSkip).Take(addressLength));
            result.AddRange(XBitConverter.GetBytes(this.SourceAddress, true).Skip(addressSkip).Take(addressLength));
            result.AddRange(XBitConverter.GetBytes(this.FunctionCode, true));
            result.Add(this.SerialNumber);
            result.AddRange(XBitConverter.GetBytes(this.Length, true));
            result.Add(this.HeadVerification);

            // An empty block adds nothing, so the smallest V3.0 frame is exactly 14 bytes and the
            // smallest V3.1 frame is 16.
            if (this.Block != null && this.Block.Length > 0)
            {
                result.AddRange(this.Block);
            }
            result.AddRange(XBitConverter.GetBytes(this.Verification, true));

            return result.ToArray();
        }
    }
}
