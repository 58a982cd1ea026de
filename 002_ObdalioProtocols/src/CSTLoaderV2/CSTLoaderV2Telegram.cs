using System;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.CSTLoaderV2
{
    /// <summary>
    /// CSTLoader V2 프로토콜을 사용하는 장비와 통신하기 위하여 송수신 입력만 가능한 Command와 
    /// Repsonse의 개념을 동시에 가지고 있는 Telegram 클래스
    /// </summary>
    public abstract class CSTLoaderV2Telegram : ICommand, IResponse
    {
        /// <summary>
        /// 헤더
        /// </summary>
        public static readonly byte[] HEADER = new byte[] { 0x55, 0xAA };

        /// <summary>
        /// Starts empty, so reading any indexed field before Telegram is set throws.
        /// </summary>
        byte[] _telegram = new byte[0];
        /// <summary>
        /// 전체 원시 전문 배열
        /// </summary>
        public byte[] Telegram { get { return this._telegram; } protected set { this._telegram = value; } }

        /// <summary>
        /// 보낸 사람의 주소, 컴퓨터에 설치된 프로그램은 항상 00			
        /// </summary>
        public byte MasterAddress { get { return Telegram[2]; } }

        /// <summary>
        /// 받을 사람의 주소
        /// </summary>
        public byte SlaveAddress { get { return Telegram[3]; } }

        /// <summary>
        /// 명령의 성격에 대한 코드
        /// </summary>
        public byte Code { get { return Telegram[4]; } }

        /// <summary>
        /// 페이로드의 바이트 길이를 의미함
        /// </summary>
        public UInt16 Length { get { return (UInt16)((Telegram[5] << 8) | Telegram[6]); } }

        /// <summary>
        /// CSTLoaderV2Telegram 생성자
        /// </summary>
        public CSTLoaderV2Telegram()
        {
        }
    }
}
