using Obdalio.Check.CRC;
using Obdalio.Comm.Client;
using Obdalio.Comm.Dispatcher;

namespace Obdalio.Protocols.Cppi
{
    #region 01_iCppi

    /// <summary>
    /// 此類別提供 iCPPI V2 各種 Telegram 格式之傳輸方式
    ///</summary>
    public class iCppiV2Dispatcher : IDispatcher
    {

        /// <summary>
        /// 取得客戶連線
        /// </summary>
        public ICommClient? Client { get { return _Client; } }

        /// <summary>
        /// 設定預設策略
        /// </summary>
        public IPolicy? DefaultPolicy
        {
            set
            {
                _defaultPolicy = value!;
            }
            get
            {
                return _defaultPolicy;
            }
        }

        ICommClient? _Client = null;
        IPolicy _defaultPolicy = new iCppiV2Policy();

        /// <summary>
        /// 接收資料暫存區，陸續存放收到的位元組，直到解析出完整電文
        /// </summary>
        private List<byte> data = new List<byte>(64);

        /// <summary>
        /// 提供 iCppi V2 指令單純的格式或特殊規劃傳輸介面
        /// </summary>
        public iCppiV2Dispatcher()
        {

        }

        /// <summary>
        /// 建構此物件實體
        /// </summary>
        /// <param name="client">通訊用物件</param>
        public iCppiV2Dispatcher(ICommClient client)
        {
            _Client = client;
        }

        /// <summary>
        /// 發送指令 <paramref name="command"/> 並指定以<seealso cref="DefaultPolicy"/>策略接收回應，<anchor cref="ICommand">詳細說明</anchor>
        /// </summary>
        /// <param name="command">發送的指令</param>
        /// <returns></returns>
        public IResponse Execute(ICommand command)
        {
            return Execute(_Client, command, DefaultPolicy);
        }

        /// <summary>
        /// 發送指令 <paramref name="command"/> 並指定接收策略為 <paramref name="policy"/>，<anchor cref="ICommand">詳細說明</anchor>
        /// </summary>
        /// <param name="command">發送指令</param>
        /// <param name="policy">指定執行方式</param>
        /// <returns></returns>
        public IResponse Execute(ICommand command, IPolicy policy)
        {
            return Execute(_Client, command, policy);
        }

        /// <summary>
        /// 供客戶連線  <paramref name="client"/>  以指定執行方式 <paramref name="policy"/>  發送指令 <paramref name="command"/>
        /// </summary>
        /// <param name="client">客戶連線</param>
        /// <param name="command">指令</param>
        /// <param name="policy">執行方式</param>
        public IResponse Execute(ICommClient client, ICommand command, IPolicy policy)
        {
            if (client is null) return new iCppiV2Telegram();
            lock (client.Locker)
            lock (data)
            {
                // 發送資料 + 接收回應處理，若指令物件、策略物件
                iCppiV2Telegram Res = new iCppiV2Telegram();

                if (!(client is not null && client.IsOpen && command is iCppiV2Telegram gram) || policy is not iCppiV2Policy _policy)
                {
                    // Invalid Parameter: 傳入參數物件不合法
                    return Res;
                }

                // Leftover bytes from the last command are dropped, and the device input buffer is
                // flushed before sending, so only bytes after this send are parsed.
                data.Clear();

                // NOTE: 輸出指令前，提早清除輸入緩存
                client.DiscardInputBuffer();

                client.Send(gram.Telegram);
                // An optional pause after sending, for devices that need settling time before they
                // reply.
                if (_policy.Delay > 0) Thread.Sleep(_policy.Delay);

                bool doRecv = false;
                int telegramLength = 0;

                int idleTime = Environment.TickCount;
                int beginIndex = 0;

                while (true)
                {
                    Thread.Sleep(20);

                    if (client.Available > 0)
                    {
                        while (client.Available > 0)
                        {
                            // Bytes are read one at a time and Parse is tried after each one, so
                            // reading stops exactly at the end of the first complete frame and
                            // later bytes stay in the client.
                            data.Add((byte)client.ReceiveByte());

                            // beginIndex is moved forward past leading garbage to the header.
                            // telegramLength is the full frame size including header and CRC.
                            if (iCppiV2Telegram.Parse(data, ref beginIndex, out telegramLength))
                            {
                                doRecv = true;
                                break;
                            }
                        }
                        // The idle timer restarts whenever bytes arrive, so Timeout limits the
                        // silence between bytes, not the whole exchange.
                        idleTime = Environment.TickCount;
                    }

                    // Finished
                    if (doRecv)
                    {
                        break;
                    }

                    // Command timeout
                    int elapsed = Environment.TickCount - idleTime;
                    // Environment.TickCount wraps about every 24.9 days, so a negative difference
                    // is handled in its own branch.
                    if (elapsed >= 0)
                    {
                        if (elapsed > _policy.Timeout)
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (elapsed + int.MaxValue - int.MinValue > _policy.Timeout)
                        {
                            break;
                        }
                    }
                }

                if (doRecv)
                {
                    // With the function-code check on, a reply whose code differs from the sent
                    // one gets Status FunctionCodeMismatched. The CRC is evaluated only when
                    // Status is read.
                    return _policy.IsFunctionCodeCheck ? new iCppiV2Telegram(data.GetRange(beginIndex, telegramLength), gram.Code) : new iCppiV2Telegram(data.GetRange(beginIndex, telegramLength));
                }
                else
                    return new iCppiV2Telegram();
            }
        }

    }
    /// <summary>
    /// iCPPI V2 通訊協定執行方式
    /// </summary>
    public class iCppiV2Policy : IPolicy
    {
        /// <summary>
        /// 回應完整電文分析的超時時間(毫秒)
        /// </summary>
        public int Timeout
        {
            set
            {
                _timeout = value;
            }
            get { return _timeout; }
        }

        /// <summary>
        /// 是否進行接收資料判斷,不使用時，可用於監聽 burst 資料。
        /// </summary>
        public bool IsFunctionCodeCheck
        {
            set
            {
                _IsFunctionCodeCheck = value;
            }
            get { return _IsFunctionCodeCheck; }
        }


        /// <summary>
        /// 發送後延遲(毫秒)
        /// </summary>
        public int Delay
        {
            set
            {
                _delay = value;
            }
            get { return _delay; }
        }


        /// <summary>
        /// 建構實例
        /// </summary>
        public iCppiV2Policy() : this(200)
        {
        }

        /// <summary>
        /// Timeout of 200 ms, code check on, and no post-send delay by default.
        /// </summary>
        int _timeout = 200;
        bool _IsFunctionCodeCheck = true;
        int _delay = 0;

        /// <summary>
        /// 設定 Timeout 值建構 <seealso cref="iCppiV2Policy"/> 實體
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        public iCppiV2Policy(int timeoutMilliseconds)
        {
            Timeout = timeoutMilliseconds;
        }

        /// <summary>
        /// <inheritdoc cref="iCppiV2Policy(int)"/>
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        /// <param name="isFunctionCodeCheck"></param>
        public iCppiV2Policy(int timeoutMilliseconds, bool isFunctionCodeCheck)
        {
            Timeout = timeoutMilliseconds;
            IsFunctionCodeCheck = isFunctionCodeCheck;
        }

        /// <summary>
        /// <inheritdoc cref="iCppiV2Policy(int)"/>
        /// </summary>
        /// <param name="timeoutMilliseconds"></param>
        /// <param name="delayMilliseconds"></param>
        public iCppiV2Policy(int timeoutMilliseconds, int delayMilliseconds)
        {
            Timeout = timeoutMilliseconds;
            Delay = delayMilliseconds;
        }

    }

    /// <summary>
    /// <inheritdoc cref="ICommand"/> 以及 <inheritdoc cref="IResponse"/> 之 iCppi V2 資料
    /// </summary>
    public class iCppiV2Telegram : ICommand, IResponse
    {
        /// <summary>
        /// iCppi V2 強制定位 0xCCDD 標頭
        /// </summary>
        public static readonly byte[] HEADER = { 0xCC, 0xDD };

        /// <summary>
        /// iCPPI V2 Telegram Raw Data byte[]
        /// </summary>
        public byte[] Telegram
        {
            get
            {
                return _telegram;
            }
            private set
            {
                _telegram = value;
                // Any new raw buffer invalidates the cached Status, so it is recomputed on the
                // next read.
                status = iCppiV2TelegramStatus.None;
            }
        }

        /// <summary>
        /// 回報裝置之 iCPPI 裝置位址或接收方
        /// </summary>
        public byte Address
        {
            get
            {
                return this.Telegram[2];
            }
        }

        /// <summary>
        /// 電文控制字 : <anchor cref="iCppiV2TelegramType">iCPPI V2 電文「格式型態」及「內容正確性」分類說明</anchor>
        /// <list type="bullet">
        /// <listheader>
        ///     <term>Bit 0</term>
        ///     <description>內容格式</description>
        /// </listheader>
        /// <item>
        ///     <term>0</term>
        ///     <description>Standard format</description>
        /// </item>
        /// <item>
        ///     <term>1</term>
        ///     <description>Expand format</description>
        /// </item>
        /// </list>
        /// <list type="bullet">
        /// <listheader>
        ///     <term>Bit 1</term>
        ///     <description>內容正確性</description>
        /// </listheader>
        /// <item>
        ///     <term>0</term>
        ///     <description>content correct</description>
        /// </item>
        /// <item>
        ///     <term>1</term>
        ///     <description>content incorrect (<see cref="isCorrect"/>)</description>
        /// </item>
        /// </list>
        ///</summary>
        public byte Control
        {
            get
            {
                return this.Telegram[3];
            }
        }

        /// <summary>
        /// 指定此電文內容正確性，<c>true</c> 正確、<c>false</c> 不正確
        /// </summary>
        public bool isCorrect
        {
            get
            {
                return ((this.Telegram[3] & 0x02) == 0);
            }
        }

        /// <summary>
        /// 取得電文型態或格式, 對應兩電文型態 {<see cref="iCppiV2TelegramType.Standard"/>, <see cref="iCppiV2TelegramType.Expand"/>}
        /// </summary>
        public iCppiV2TelegramType Type
        {
            get
            {
                return (iCppiV2TelegramType)(this.Telegram[3] & 0x01);
            }
        }

        /// <summary>
        /// iCPPI V2 Function Code
        /// </summary>
        public ushort Code
        {
            get
            {
                if (Type == iCppiV2TelegramType.Expand)
                    return (ushort)(((this.Telegram[4] << 8) | (this.Telegram[5])) & 0x7fff);
                else if (Type == iCppiV2TelegramType.Standard)
                {
                    return (this.Telegram[4]);
                }

                return 0;
            }
        }

        /// <summary>
        /// Object Info Length
        /// </summary>
        public ushort Length
        {
            get
            {
                if (Type == iCppiV2TelegramType.Standard)
                {
                    // Length is derived from the buffer size minus framing (7 or 10 bytes), not
                    // read from the length field.
                    return (ushort)(this.Telegram.Length - 7);
                }
                else if (Type == iCppiV2TelegramType.Expand)
                {
                    return (ushort)(this.Telegram.Length - 10);
                }

                return 0;
            }
        }

        /// <summary>
        /// iCppi V2 規則「Object Info」資料
        /// </summary>
        public byte[] Block
        {
            get
            {
                byte[] block = new byte[this.Length];

                if (Type == iCppiV2TelegramType.Standard)
                    System.Array.Copy(this.Telegram, 6, block, 0, block.Length);
                else if (Type == iCppiV2TelegramType.Expand)
                    System.Array.Copy(this.Telegram, 8, block, 0, block.Length);

                return block;
            }
        }

        /// <summary>
        /// 尾端檢查碼，針對所有電文之 CRC 檢查碼
        /// </summary>
        public ushort CRC
        {
            get
            {
                if (Type == iCppiV2TelegramType.Standard)
                    return (ushort)this.Telegram[this.Telegram!.Length - 1];
                else if (Type == iCppiV2TelegramType.Expand)
                    return (ushort)((this.Telegram[this.Telegram!.Length - 2] << 8) | (this.Telegram[this.Telegram!.Length - 1]));

                return 0;
            }
        }

        /// <summary>
        /// <anchor cref="iCppiV2TelegramStatus.CError">Execution Error</anchor> 時通訊器有提供錯誤代碼，取得此錯誤代碼
        /// </summary>
        public int ErrorCode
        {
            get
            {
                // An error code exists only for CError replies with at least 2 data bytes; it is
                // big-endian. Otherwise it is 0.
                return Status == iCppiV2TelegramStatus.CError && Length >= 2 ? (Block![0] << 8) | Block![1] : 0;
            }
        }

        iCppiV2TelegramStatus status = iCppiV2TelegramStatus.None;

        /// <summary>
        /// 電文解析狀態
        /// </summary>
        public iCppiV2TelegramStatus Status
        {
            get
            {
                // Status is computed once and cached. A constructor may set FunctionCodeMismatched
                // first, and then the CRC is not evaluated.
                if (status == iCppiV2TelegramStatus.None)
                {
                    switch (Type)
                    {
                        case iCppiV2TelegramType.Standard:
                            if (Telegram.Length >= 7 && ArrayCompare(Telegram, 0, HEADER, 0, HEADER.Length))
                            {
                                // The CRC covers address through the last data byte: everything
                                // but the 2 header bytes and the 1 CRC byte. For an 11-byte frame
                                // that is 8 bytes.
                                byte[] crcBuffer = new byte[Telegram.Length - 3];
                                // 除標頭2個 byte (0xCcDd) 及尾端 1 個 byte CRC 外剩餘資料計算 8-bit CRC
                                System.Array.Copy(Telegram, 2, crcBuffer, 0, crcBuffer.Length);
                                UInt16 check = (UInt16)CRC8.DEFAULT.CheckSum(crcBuffer);

                                // The CRC is checked before the error bit, so a corrupt frame
                                // reports CRCError even if bit 1 is set.
                                if (check == Telegram![Telegram.Length - 1])
                                {
                                    if (isCorrect)
                                    {
                                        status = iCppiV2TelegramStatus.OK;
                                    }
                                    else
                                    {
                                        status = iCppiV2TelegramStatus.CError;
                                    }
                                }
                                else
                                {
                                    status = iCppiV2TelegramStatus.CRCError;
                                }
                            }
                            else
                            {
                                status = iCppiV2TelegramStatus.InvalidTelegram;
                            }
                            break;
                        case iCppiV2TelegramType.Expand:
                            if (Telegram.Length >= 10 && ArrayCompare(Telegram, 0, HEADER, 0, HEADER.Length))
                            {
                                // The CRC16 covers everything but the header and the 2 CRC bytes,
                                // compared big-endian. For a 13-byte frame that is 9 bytes.
                                byte[] crcBuffer = new byte[Telegram.Length - 4];
                                // 除標頭2個 byte (0xCcDd) 及尾端 2 個 byteCRC 外剩餘資料計算 16-bit CRC
                                System.Array.Copy(Telegram, 2, crcBuffer, 0, crcBuffer.Length);
                                UInt16 check = (UInt16)CRC16.CCITT_FALSE.CheckSum(crcBuffer);

                                if (((Telegram![Telegram.Length - 2]) << 8 | Telegram![Telegram.Length - 1]) == check)
                                {
                                    if (isCorrect)
                                    {
                                        status = iCppiV2TelegramStatus.OK;
                                    }
                                    else
                                    {
                                        status = iCppiV2TelegramStatus.CError;
                                    }
                                }
                                else
                                {
                                    status = iCppiV2TelegramStatus.CRCError;
                                }
                            }
                            else
                            {
                                status = iCppiV2TelegramStatus.InvalidTelegram;
                            }
                            break;
                        default:
                            status = iCppiV2TelegramStatus.InvalidTelegram;
                            break;
                    }
                }
                return status;
            }
        }

        /// <summary>
        /// 確認指定的緩存器 <paramref name="data"/> 適合此型態的最小長度
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool CheckLength(byte[] data)
        {
            // This checks only the minimum size for the type in bit 0 of the control byte, not the
            // header or CRC.
            if ((data.Length >= 7 && ((data[3] & 0x01) == 0)) || // standard test
                (data.Length >= 10 && ((data[3] & 0x01) == 1))) // expand test
                return true;
            else
                return false;
        }

        byte[] _telegram = new byte[0];

        /// <summary>
        /// 建構實例
        /// </summary>
        public iCppiV2Telegram()
        {
            // Default is 7 zero bytes. Its header does not match, so Status is InvalidTelegram,
            // and this is the "no reply" value returned throughout.
            this.Telegram = new byte[7];
        }

        /// <summary>
        /// 透過以下參數建立電文,包含 Address = <paramref name="address"/> 、 Type = <see cref="iCppiV2TelegramType.Standard"/> 、 Code = <paramref name="code"/> 之電文
        /// </summary>
        /// <param name="address"><seealso cref="Address"/></param>
        /// <param name="code"><seealso cref="Code"/></param>
        public iCppiV2Telegram(byte address, ushort code) : this(address, (byte)0, code, null)
        {
        }

        /// <summary>
        /// <inheritdoc cref="iCppiV2Telegram(byte, ushort)"/>
        /// </summary>
        /// <param name="address"><seealso cref="Address"/></param>
        /// <param name="code"><seealso cref="Code"/></param>
        /// <param name="data"><seealso cref="Block"/></param>
        public iCppiV2Telegram(byte address, ushort code, byte[] data) : this(address, (byte)0, code, data)
        {
        }

        /// <summary>
        /// 透過以下參數建立電文,包含 Address = <paramref name="address"/> 、 Type = <paramref name="type"/>(如<seealso cref="iCppiV2TelegramType.Standard"/>) 、 Code = <paramref name="code"/> 之電文
        /// </summary>
        /// <param name="address"><seealso cref="Address"/></param>
        /// <param name="type">電文型態(如<seealso cref="iCppiV2TelegramType.Standard"/>)</param>
        /// <param name="code"><seealso cref="Code"/></param>
        public iCppiV2Telegram(byte address, iCppiV2TelegramType type, ushort code) : this(address, (byte)(type == iCppiV2TelegramType.Standard ? 0 : 1), code, default)
        {
        }

        /// <summary>
        /// <inheritdoc cref="iCppiV2Telegram(byte, iCppiV2TelegramType, ushort)"/>
        /// </summary>
        /// <param name="address"><seealso cref="Address"/></param>
        /// <param name="type">電文型態(如<seealso cref="iCppiV2TelegramType.Standard"/>)</param>
        /// <param name="code"><seealso cref="Code"/></param>
        /// <param name="data"><seealso cref="Block"/></param>
        public iCppiV2Telegram(byte address, iCppiV2TelegramType type, ushort code, byte[] data) : this(address, (byte)(type == iCppiV2TelegramType.Standard ? 0 : 1), code, data)
        {
        }

        /// <summary>
        /// <inheritdoc cref="iCppiV2Telegram(byte, iCppiV2TelegramType, ushort)"/>
        /// </summary>
        /// <param name="address"><seealso cref="Address"/></param>
        /// <param name="control">Control</param>
        /// <param name="code"><seealso cref="Code"/></param>
        /// <param name="data"><seealso cref="Block"/></param>
        public iCppiV2Telegram(byte address, byte control, ushort code, byte[] data) : this(address, control, code, false, data)
        {
        }

        /// <summary>
        /// <inheritdoc cref="iCppiV2Telegram(byte, iCppiV2TelegramType, ushort)"/>
        /// </summary>
        /// <param name="address"><seealso cref="Address"/></param>
        /// <param name="control">Control</param>
        /// <param name="code"><seealso cref="Code"/></param>
        /// <param name="cError">設置錯誤碼</param>
        /// <param name="data"><seealso cref="Block"/></param>
        public iCppiV2Telegram(byte address, byte control, ushort code, bool cError, byte[] data)
        {
            List<byte> telegramBytes = new List<byte>();
            // A null data argument is encoded as a zero-length object info.
            int dataLen = data == null ? 0 : data.Length;

            telegramBytes.AddRange(HEADER);
            telegramBytes.Add(address);
            // cError forces bit 1 of control, marking the telegram as an error reply.
            if (cError)
                telegramBytes.Add((byte)(control | 0x02));
            else
                telegramBytes.Add(control);
            // Bit 0 of control selects the format. Expand writes a 16-bit code and length
            // big-endian and then CRC16.
            if ((control & 0x1) == 1)
            {
                telegramBytes.Add((byte)(code >> 8));
                telegramBytes.Add((byte)code);
                telegramBytes.Add((byte)(dataLen >> 8));
                telegramBytes.Add((byte)(dataLen));
                if (data != null)
                {
                    telegramBytes.AddRange(data);
                }

                // Address, control, 2 code bytes and 2 length bytes add 6 to the data length for
                // the checksum span.
                byte[] checkData = new byte[dataLen + 6];
                Array.Copy(telegramBytes.ToArray(), 2, checkData, 0, checkData.Length);

                UInt16 crc16 = (UInt16)CRC16.CCITT_FALSE.CheckSum(checkData);
                telegramBytes.Add((byte)(crc16 >> 8));
                telegramBytes.Add((byte)crc16);
            }
            else
            {
                // In Standard format the code and length are truncated to one byte each. A code
                // above 255 or data over 255 bytes does not round-trip.
                telegramBytes.Add((byte)code);
                telegramBytes.Add((byte)(dataLen));

                if (data != null)
                {
                    telegramBytes.AddRange(data);
                }

                // Address, control, code and length add 4 to the data length for the CRC8 span.
                byte[] checkData = new byte[dataLen + 4];
                Array.Copy(telegramBytes.ToArray(), 2, checkData, 0, checkData.Length);

                byte crc8 = (byte)CRC8.DEFAULT.CheckSum(checkData);
                telegramBytes.Add(crc8);
            }

            this.Telegram = telegramBytes.ToArray();
        }

        /// <summary>
        /// 依照指定條件建立針對 iCPPI V2 規約之 Telegram 物件，其中參數包含含 Raw data <paramref name="buffer">iCPPI V2 電文</paramref>
        /// </summary>
        /// <remarks>將<paramref name="buffer"/>資料存入<seealso cref="Telegram"/>內，因此不會進行 CRC 檢驗，如欲進行 CRC 驗證請使用<seealso cref="Status"/></remarks>
        /// <param name="buffer">iCPPI V2 規約之 Telegram byte[]</param>
        public iCppiV2Telegram(byte[] buffer)
        {
            // A null or too-short buffer yields the empty 7-byte telegram instead of throwing.
            if (buffer != null && CheckLength(buffer))
            {
                this.Telegram = new byte[buffer.Length];
                Array.Copy(buffer, this.Telegram, buffer.Length);
            }
            else
            {
                this.Telegram = new byte[7];
            }
        }

        /// <summary>
        /// 依照指定條件建立針對 iCPPI V2 規約之 Telegram 物件，不確認「電文任務函數代碼 Function code」
        /// </summary>
        /// <remarks>將<paramref name="buffer"/>資料存入<seealso cref="Telegram"/>內，因此不會進行 CRC 檢驗，如欲進行 CRC 驗證請使用<seealso cref="Status"/></remarks>
        /// <param name="buffer">含有 iCPPI V2 電文</param>
        public iCppiV2Telegram(List<byte> buffer) : this(buffer, 0, false) { }

        /// <summary>
        /// 依照指定條件建立針對 iCPPI V2 規約之 Telegram 物件，其中參數包含含 <paramref name="buffer"/>之 「電文任務函數代碼 Function code」需與要求的指令代碼「<paramref name="theSendCommandCode"/>」相符
        /// </summary>
        /// <remarks>將<paramref name="buffer"/>資料存入<seealso cref="Telegram"/>內，因此不會進行 CRC 檢驗，如欲進行 CRC 驗證請使用<seealso cref="Status"/></remarks>
        /// <param name="buffer">含有 iCPPI V2 電文</param>
        /// <param name="theSendCommandCode">要求的指令代碼</param>
        public iCppiV2Telegram(List<byte> buffer, ushort theSendCommandCode) : this(buffer, theSendCommandCode, true) { }

        /// <summary>
        /// 依照指定條件建立針對 iCPPI V2 規約之 Telegram 物件，其中參數包含含 <paramref name="buffer"/>之 「電文任務函數代碼 Function code」需與要求的指令代碼「<paramref name="theSendCommandCode"/>」相符
        /// </summary>
        /// <remarks>將<paramref name="buffer"/>資料存入<seealso cref="Telegram"/>內，因此不會進行 CRC 檢驗，如欲進行 CRC 驗證請使用<seealso cref="Status"/></remarks>
        /// <param name="buffer">含有 iCPPI V2 電文</param>
        /// <param name="theSendCommandCode">要求的指令代碼</param>
        /// <param name="checkSendCmdCode">是否需要電文回應 Function code 需與求的指令代碼一致</param>
        public iCppiV2Telegram(List<byte> buffer, ushort theSendCommandCode, bool checkSendCmdCode)
        {
            if (buffer != null && CheckLength(buffer.ToArray()))
            {
                this.Telegram = new byte[buffer!.Count];
                buffer.CopyTo(this.Telegram);
                // The mismatch is stored as Status in advance, so it wins over any CRC result.
                if (checkSendCmdCode && Code != theSendCommandCode)
                    status = iCppiV2TelegramStatus.FunctionCodeMismatched;
            }
            else
            {
                this.Telegram = new byte[7];
            }
        }

        private static bool ArrayCompare(byte[] buffer1, int buffer1StartIndex, byte[] buffer2, int buffer2StartIndex, int size)
        {
            for (int i = 0; i < size; i++)
            {
                if (buffer1[buffer1StartIndex + i] != buffer2[buffer2StartIndex + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 檢查<paramref name="gram"/>是否為正確回應
        /// </summary>
        /// <param name="gram"></param>
        /// <returns></returns>
        public static bool IsStatusOk(iCppiV2Telegram? gram)
        {
            if (gram != null && gram.Status == iCppiV2TelegramStatus.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 檢查<paramref name="gram"/>是否為錯誤回應
        /// </summary>
        /// <param name="gram"></param>
        /// <returns></returns>
        public static bool IsStatusCError(iCppiV2Telegram? gram)
        {
            if (gram != null && gram.Status == iCppiV2TelegramStatus.CError)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 解析 iCPPI V2 Telegram 緩存區<paramref name="buffer"/>中<paramref name="startIndex"/>開始，解析後將所需資料長度存入<paramref name="telegramLength"/>並回應是否成功解析，<br/>其<paramref name="startIndex"/>將指向緩存區中所需要取的資料
        /// </summary>
        /// <param name="buffer">iCPPI 通訊獲得的緩存區</param>
        /// <param name="startIndex">指向緩存區指定偏移量與開始位置(<paramref name="buffer"/>中實際要取出的起點)</param>
        /// <param name="telegramLength">解析完成後獲得內容資料長度</param>
        /// <returns>true:解析成功 \ false:解析失敗</returns>
        public static bool Parse(List<byte> buffer, ref int startIndex, out int telegramLength)
        {
            // A state machine over buffer from startIndex: it finds the CC DD header, reads
            // control to get the type, then reads the length field. It returns true only when the
            // whole frame is present. On success startIndex points to the header.
            bool isPass = false;
            iCppiV2ReceiveState status = iCppiV2ReceiveState.RCV_Header;
            telegramLength = 0;
            int lengthFieldLength = 0;
            iCppiV2TelegramType type = iCppiV2TelegramType.None;

            if (buffer != null && buffer.Count > 0)
            {
                int i = startIndex;
                while (i < buffer.Count)
                {
                    switch (status)
                    {
                        case iCppiV2ReceiveState.RCV_Control:
                            if (i >= buffer.Count)
                            {
                                return isPass;
                            }

                            if ((buffer[i] & 0x01) == 1)
                            {
                                type = iCppiV2TelegramType.Expand;
                                // Expand has a 2-byte length field. Moving 3 past control skips
                                // the two code bytes to reach it.
                                lengthFieldLength = 2; // version 2
                                i = i + 3; // add 3 moving next position
                            }
                            else
                            {
                                type = iCppiV2TelegramType.Standard;
                                lengthFieldLength = 1;
                                // Standard moves 2 past control, skipping the one code byte, to
                                // land on the 1-byte length field.
                                i = i + 2; // add 2 move next position
                            }
                            status = iCppiV2ReceiveState.RCV_DataLength;
                            break;
                        case iCppiV2ReceiveState.RCV_DataLength:
                            // Expand needs both length bytes present. Otherwise the parse waits
                            // for more data and reports failure.
                            if ((type == iCppiV2TelegramType.Expand ? (i + 1) >= buffer.Count : (i) >= buffer.Count))
                            {
                                return isPass;
                            }

                            int len = 0;

                            switch (type)
                            {
                                case iCppiV2TelegramType.Standard:
                                    // The total frame size is data length + 6 + field width:
                                    // Standard gives len+7, for example 4 → 11.
                                    len = buffer![i] + 6 + lengthFieldLength;
                                    if (len <= buffer.Count - startIndex)
                                    {
                                        telegramLength = len;
                                        return true;
                                    }
                                    else
                                    {
                                        return isPass;
                                    }
                                case iCppiV2TelegramType.Expand:
                                    // Expand gives len+10. For example, 0x0100 gives 266 bytes.
                                    len = ((buffer![i] << 8) | (buffer![i + 1])) + 8 + lengthFieldLength;
                                    if (len <= buffer.Count - startIndex)
                                    {
                                        telegramLength = len;
                                        return true;
                                    }
                                    else
                                    {
                                        return isPass;
                                    }
                                default:
                                    return isPass;
                            }
                        default:
                            // Header search: the last position checked leaves room for the second
                            // header byte. startIndex moves with i, so skipped garbage is not
                            // rescanned on the next call.
                            int cnt = buffer.Count - HEADER.Length;
                            if (i > cnt)
                            {
                                return isPass;
                            }

                            for (; i <= cnt; i++, startIndex++)
                            {
                                if (buffer[i] == HEADER[0] && buffer[i + 1] == HEADER[1])
                                {
                                    status = iCppiV2ReceiveState.RCV_Control;
                                    startIndex = i;
                                    // Three past the header start lands on the control byte,
                                    // skipping the address.
                                    i = i + 3;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
            return isPass;
        }

        /// <summary>
        /// 以 Raw 資料<paramref name="buffer"/>解析為 iCPPI V2 Telegram 物件之 <see cref="Telegram"/> ，解析時迴避 Function code 確認
        /// </summary>
        /// <param name="buffer">Raw 資料，由通訊器所得緩存區</param>
        /// <returns></returns>
        public static iCppiV2Telegram Parse(List<byte> buffer)
        {
            // A null buffer or no complete frame yields the empty telegram. Any bytes before the
            // header are ignored.
            if (buffer == null) return new iCppiV2Telegram();

            int telegramLength = 0;
            int startIndex = 0;

            if (Parse(buffer, ref startIndex, out telegramLength))
                return new iCppiV2Telegram(buffer.GetRange(startIndex, telegramLength));
            else
                return new iCppiV2Telegram();
        }

        /// <summary>
        /// 檢查 iCPPI V2 電文資料完整性
        /// </summary>
        /// <param name="gram"></param>
        /// <returns></returns>
        public static bool InvalidTelegram(iCppiV2Telegram gram)
        {
            // Treated as invalid unless the code is nonzero and the telegram is longer than the
            // 7-byte empty default.
            if (gram is not null && gram.Code != 0 && gram.Telegram is not null &&
                gram.Telegram.Length > 7)
                return false;

            return true;
        }
    }
    #endregion
}
