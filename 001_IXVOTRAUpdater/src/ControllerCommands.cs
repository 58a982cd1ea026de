/*
 * Builds CPPI telegrams for a controller that forwards traffic to a downstream device, sends them
 * through one iCppiDispatcher and reports success from the response status. Every command reads
 * UpgradeFirmwareConfig.Instance.IsLiquidControl at call time to choose between two sets of codes,
 * so one object sends either set depending on that flag. Typical use is to enter forwarding or
 * transparent mode with a baud rate, exchange data through WriteForwardData, then leave forwarding
 * mode. The pressure-module power commands are separate single telegrams. All commands share the
 * dispatcher and its client, and WriteForwardData also reads raw bytes straight from that client.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using IXVOTRA.Updater.Config;
using Obdalio.DotNetEx;
using Obdalio.Comm.Client;
using Obdalio.Protocols.Cppi;

namespace IXVOTRA.Updater
{
    public class ControllerCommands
    {
        /// <summary>
        /// 模块地址
        /// </summary>
        private const byte Address = 1;

        /// <summary>
        /// cppi指令分发器
        /// </summary>
        private readonly iCppiDispatcher _Dispatcher;

        /// <summary>
        /// 子地址
        /// </summary>
        private readonly byte _SubAddress;

        /// <summary>
        /// 转发触发字节数
        /// </summary>
        private readonly byte _ForwardTriggerBytes;

        /// <summary>
        /// 转发触发超时
        /// </summary>
        private readonly byte _ForwardTriggerTimeoutMilliSeconds;

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public ControllerCommands(ICommClient commClient, byte subAddress, byte forwardTriggerBytes, byte forwardTriggerTimeoutMilliSeconds)
        {
            // The dispatcher wraps the given client. This class never connects or disconnects it,
            // so the caller must open it before sending any command.
            _Dispatcher = new iCppiDispatcher(commClient);
            _SubAddress = subAddress;
            _ForwardTriggerBytes = forwardTriggerBytes;
            _ForwardTriggerTimeoutMilliSeconds = forwardTriggerTimeoutMilliSeconds;
        }
        #endregion 构造函数

        #region 公共方法
        /// <summary>
        /// 启动透明传输
        /// </summary>
        /// <param name="baudRate">波特率</param>
        /// <returns></returns>
        public bool StartTransparentTransmission(int baudRate)
        {
            // Block layout: the sub-address, the baud rate as converted by XBitConverter.GetBytes
            // with false, then the fixed bytes 8, 2, 0, 0. EnterControllerForwardingMode sends the
            // same layout with two more bytes at the end.
            List<byte> block = new List<byte>();
            block.Add(_SubAddress);
            block.AddRange(XBitConverter.GetBytes(baudRate, false));
            block.Add(8);
            block.Add(2);
            block.Add(0);
            block.Add(0);
            iCppiTelegram request;
            if(UpgradeFirmwareConfig.Instance.IsLiquidControl) request = new iCppiTelegram(Address, 554, block.ToArray()); // ccu,TransmissionStart
            else request = new iCppiTelegram(Address, 105, block.ToArray()); // FCU,TransmissionStart
            // The as cast yields null for a response that is not an iCppiTelegram, and IsStatusOk
            // then receives that null; true is returned only when IsStatusOk reports OK.
            iCppiTelegram respone = _Dispatcher.Execute(request) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(respone))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 进入控制器转发模式
        /// </summary>
        /// <param name="baudRate">波特率</param>
        /// <returns></returns>
        public bool EnterControllerForwardingMode(int baudRate)
        {
            List<byte> block = new List<byte>();
            block.Add(_SubAddress);
            block.AddRange(XBitConverter.GetBytes(baudRate, false));
            block.Add(8);
            block.Add(2);
            block.Add(0);
            block.Add(0);
            // The trigger byte count and timeout from the constructor are appended here.
            // WriteForwardData later compares each reply block length against the same trigger
            // byte count.
            block.Add(_ForwardTriggerBytes);
            block.Add(_ForwardTriggerTimeoutMilliSeconds);
            iCppiTelegram request;
            if (UpgradeFirmwareConfig.Instance.IsLiquidControl) request = new iCppiTelegram(Address, 555, block.ToArray()); // ccu,START_Forward
            else request = new iCppiTelegram(Address, 101, block.ToArray()); // FCU,START_Forward
            iCppiTelegram respone = _Dispatcher.Execute(request) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(respone))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 退出控制器转发模式
        /// </summary>
        /// <returns></returns>
        public bool ExitControllerForwardingMode()
        {
            iCppiTelegram request;
            if(UpgradeFirmwareConfig.Instance.IsLiquidControl) request = new iCppiTelegram(Address, 556); // ccu,END_Forward
            else request = new iCppiTelegram(Address, 102); // FCU,END_Forward
            iCppiTelegram respone = _Dispatcher.Execute(request) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(respone))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 写转发数据
        /// </summary>
        /// <param name="reqBytes">待转发数据</param>
        /// <param name="waitTimeMilliseconds">等待时间</param>
        /// <param name="respBytes">返回数据</param>
        /// <returns></returns>
        public bool WriteForwardData(byte[] reqBytes, int waitTimeMilliseconds, out List<byte> respBytes)
        {
            // Stays null unless at least one telegram is parsed from the reply stream, so a
            // rejected write or a timeout with no reply returns false.
            respBytes = null;
            iCppiTelegram request;
            ushort cppiCode;
            if(UpgradeFirmwareConfig.Instance.IsLiquidControl)
            {
                request = new iCppiTelegram(Address, 557, reqBytes); // ccu,Write_Forward
                // Reply telegrams must carry this code for their blocks to be collected: 1203 for
                // liquid control, 104 otherwise.
                cppiCode =1203;
            }
            else
            {
                request = new iCppiTelegram(Address, 103, reqBytes); // FCU,Write_Forward
                cppiCode =104;
            }
           
            iCppiTelegram respone = _Dispatcher.Execute(request) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(respone))
            {
                // 接收转发数据
                List<byte> totalRecieve = new List<byte>();
                // Taken once before polling, so the timeout is counted from the write and not from
                // the last received byte. It is checked only on polls that find no bytes waiting.
                int TickCount = Environment.TickCount;
                int parsePosition = 0;
                int remain;
                while (true)
                {
                    // Each pass waits 20 ms, then drains the bytes the client holds and appends
                    // them to everything received so far. Parsing starts at parsePosition, which
                    // is then replaced by the remain value Parse returns.
                    Thread.Sleep(20);
                    int count = _Dispatcher.Client.Available;
                    if (count > 0)
                    {
                        byte[] recv = new byte[count];
                        _Dispatcher.Client.Receive(recv, recv.Length);
                        totalRecieve.AddRange(recv);
                        List<iCppiTelegram> revTel = iCppiTelegram.Parse(totalRecieve.ToArray(), parsePosition, totalRecieve.Count, out remain);
                        parsePosition = remain;
                        if (revTel != null && revTel.Count > 0)
                        {
                            if (respBytes == null) respBytes = new List<byte>();
                            foreach (var item in revTel)
                            {
                                // Only blocks of telegrams with the reply code are kept. Telegrams
                                // with other codes are still parsed, and the last one can still
                                // end the loop.
                                if (item.Code == cppiCode) respBytes.AddRange(item.Block);
                            }
                            // A block shorter than the trigger byte count ends the read. Example
                            // with a trigger of 64: blocks of 64, 64 and 10 bytes arrive, and the
                            // loop continues after each 64 and stops after the 10. Only the last
                            // telegram of each parsed batch is checked, whatever its code.
                            if (revTel[revTel.Count - 1].Block.Length < _ForwardTriggerBytes)
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (Environment.TickCount - TickCount > waitTimeMilliseconds)
                        {
                            break;
                        }
                    }
                }
            }
            // True even when the collected list is empty, as long as some telegram was parsed.
            return respBytes != null;
        }

        /// <summary>
        /// 压力模块上电
        /// </summary>
        /// <returns></returns>
        public bool PressureModulePowerOn()
        {
            iCppiTelegram request;
            // Power on and power off use the same code, 601 or 300, and differ only in the single
            // payload byte.
            if(UpgradeFirmwareConfig.Instance.IsLiquidControl) request = new iCppiTelegram(Address, 601, new byte[] { 0x1F }); // ccu,PM_SupplyPowerControl
            else request = new iCppiTelegram(Address, 300, new byte[] { 0x0F });
            iCppiTelegram respone = _Dispatcher.Execute(request) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(respone))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 压力模块下电
        /// </summary>
        /// <returns></returns>
        public bool PressureModulePowerOff()
        {
            iCppiTelegram request;
            if(UpgradeFirmwareConfig.Instance.IsLiquidControl) request = new iCppiTelegram(Address, 601, new byte[] { 0x07 }); // ccu,PM_SupplyPowerControl
            else request = new iCppiTelegram(Address, 300, new byte[] { 0x03 });
            iCppiTelegram respone = _Dispatcher.Execute(request) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(respone))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion 公共方法
    }
}
