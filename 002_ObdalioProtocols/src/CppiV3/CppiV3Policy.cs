using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.CppiV3
{
    /// <summary>
    /// CPPI프로토콜 3.0을 사용하는 장비와 통신하는 IDispatcher의 송수신 정책 구현을 위한 클래스
    /// </summary>
    public class CppiV3Policy : IPolicy
    {
        /// <summary>
        /// Time in milliseconds with no incoming bytes before the dispatcher gives up; it is
        /// measured from the last received byte.
        /// </summary>
        int _timeout = 200;
        /// <summary>
        /// 응답에 대한 타임아웃 시간 (ms)
        /// </summary>
        public int Timeout { get { return this._timeout; } set { this._timeout = value; } }


        /// <summary>
        /// Milliseconds to sleep after sending before polling starts; 0 skips the sleep.
        /// </summary>
        int _delay = 0;
        /// <summary>
        /// 명령을 전달하고 바로 데이터릎 획득 시작할 경우, 고속 장비에 대한 구현을
        /// 쉽게 하기 위한 설정ms
        /// </summary>
        public int Delay { get { return this._delay; } set { this._delay = value; } }

        /// <summary>
        /// CppiV3Policy 생성자
        /// </summary>
        public CppiV3Policy() : this(200)
        {

        }

        /// <summary>
        /// CppiV3Policy 생성자
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        public CppiV3Policy(int timeoutMilliseconds)
        {
            // The value is not validated; zero or a negative value ends the wait after the first
            // poll that receives nothing.
            this.Timeout = timeoutMilliseconds;
        }

        /// <summary>
        /// CppiV3Policy 생성자
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        /// <param name="delayMilliseconds"></param>
        public CppiV3Policy(int timeoutMilliseconds, int delayMilliseconds)
        {
            this.Timeout = timeoutMilliseconds;
            this.Delay = delayMilliseconds;
        }
    }
}
