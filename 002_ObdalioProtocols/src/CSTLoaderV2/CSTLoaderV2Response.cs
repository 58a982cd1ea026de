/*
 * Decodes a received CSTLoader V2 response frame held in the base class's Telegram array and
 * classifies it. Every field is read from a fixed position: the base class supplies a two-byte
 * header, the addresses, a code and a big-endian payload length at bytes 5-6; this class adds a
 * status byte at 7, a big-endian header CRC at 8-9, the payload from 10, and a big-endian payload
 * CRC right after the payload. ResponseStatus checks, in order, the header bytes, the header CRC,
 * the status code and then the payload CRC. IsOK only reports whether that chain ends in OK.
 */
using System;
using Obdalio.Check.CRC;

namespace Obdalio.Protocols.CSTLoaderV2
{
    public class CSTLoaderV2Response : CSTLoaderV2Telegram
    {
        /// <summary>
        /// Response 헤더의 길이
        /// </summary>
        public static readonly int RESPONSE_HEADER_LENGTH = 10;

        /// <summary>
        /// 응답 상태 코드
        /// </summary>
        public byte StatusCode { get { return Telegram[7]; } }

        /// <summary>
        /// 헤더 오류 확인 코드
        /// </summary>
        public UInt16 HeaderCRC { get { return (UInt16)((Telegram[8] << 8) | Telegram[9]); } }

        /// <summary>
        /// 실제 전달되는 데이터
        /// </summary>
        public byte[] Block
        {
            get
            {
                // Length is read from bytes 5-6 with the high byte first. For example, 0x00,0x04
                // makes this a 4-byte copy of bytes 10 through 13, and the new array means callers
                // cannot write into Telegram.
                byte[] temp = new byte[this.Length];
                Array.Copy(this.Telegram, RESPONSE_HEADER_LENGTH, temp, 0, temp.Length);

                return temp;
            }
        }

        /// <summary>
        /// 페이로드 오류 확인 코드
        /// </summary>
        public UInt16 DataCRC { get { return (UInt16)((Telegram[RESPONSE_HEADER_LENGTH + this.Length] << 8) | Telegram[RESPONSE_HEADER_LENGTH + this.Length + 1]); } }

        /// <summary>
        /// Response의 상태
        /// </summary>
        public CSTLoaderV2ResponseStatus ResponseStatus
        {
            get
            {
                if (Telegram.Length >= RESPONSE_HEADER_LENGTH &&
                    this.ArrayCompare(Telegram, 0, CSTLoaderV2Telegram.HEADER, 0, CSTLoaderV2Telegram.HEADER.Length))
                {
                    // The header CRC is CRC-16/CCITT-FALSE over bytes 0-7 only, which leaves out
                    // the two CRC bytes it is compared against.
                    if (HeaderCRC == (UInt16)CRC16.CCITT_FALSE.CheckSum(Telegram, 0, RESPONSE_HEADER_LENGTH - 2))
                    {
                        if (StatusCode == 0)
                        {
                            // A zero payload length leaves no data CRC to check, so a good header
                            // with status 0 is already OK.
                            if (Length > 0)
                            {
                                // A frame shorter than the header plus the payload plus two CRC
                                // bytes is reported as CRCError rather than InvalidTelegram. For
                                // Length 4, at least 16 bytes are needed.
                                if (Telegram.Length >= RESPONSE_HEADER_LENGTH + Length + 2)
                                {
                                    if (DataCRC == (UInt16)CRC16.CCITT_FALSE.CheckSum(Telegram, RESPONSE_HEADER_LENGTH, Length))
                                        return CSTLoaderV2ResponseStatus.OK;
                                    else
                                        return CSTLoaderV2ResponseStatus.CRCError;
                                }
                                else
                                    return CSTLoaderV2ResponseStatus.CRCError;
                            }
                            else
                                return CSTLoaderV2ResponseStatus.OK;
                        }
                        else
                        {
                            // A nonzero status byte is reported before any payload check, so the
                            // payload is never examined in that case.
                            return CSTLoaderV2ResponseStatus.ErrorCode;
                        }
                    }
                    else
                    {
                        return CSTLoaderV2ResponseStatus.InvalidTelegram;
                    }
                }
                else
                {
                    return CSTLoaderV2ResponseStatus.InvalidTelegram;
                }
            }
        }

        /// <summary>
        /// CSTLoaderV2Response 생성자
        /// </summary>
        /// <param name="buffer"></param>
        public CSTLoaderV2Response(System.Collections.Generic.List<byte> buffer) : base()
        {
            // A null buffer, or one shorter than the header, is replaced by a zeroed 10-byte
            // telegram. Its first bytes never match HEADER, so ResponseStatus reports
            // InvalidTelegram instead of reading past the end.
            if (buffer != null && buffer.Count >= RESPONSE_HEADER_LENGTH)
            {
                this.Telegram = new byte[buffer.Count];
                buffer.CopyTo(Telegram);
            }
            else
            {
                this.Telegram = new byte[RESPONSE_HEADER_LENGTH];
            }
        }

        /// <summary>
        /// 주어진 두 개의 byte 배열을 입력받아 같은지 다른지 결과를 반환함
        /// </summary>
        /// <param name="buffer1"></param>
        /// <param name="buffer1StartIndex"></param>
        /// <param name="buffer2"></param>
        /// <param name="buffer2StartIndex"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private bool ArrayCompare(byte[] buffer1, int buffer1StartIndex, byte[] buffer2, int buffer2StartIndex, int size)
        {
            // Callers must keep both ranges inside their arrays. ResponseStatus does this by
            // checking Telegram.Length against the header size before comparing.
            for (int i = 0; i < size; i++)
            {
                if (buffer1[buffer1StartIndex + i] != buffer2[buffer2StartIndex + i]) return false;
            }

            return true;
        }

        /// <summary>
        /// CSTLoader V2 프로토콜 상 정상 수신/송신 경우에 대한 여부 판단 함수
        /// </summary>
        /// <returns></returns>
        public bool IsOK()
        {
            return (this.ResponseStatus == CSTLoaderV2ResponseStatus.OK);
        }
    }
}
