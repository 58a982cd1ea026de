/*
 * Sends pressure-controller commands to one board over the CPPI protocol and turns the replies
 * into typed values. Each method packs its arguments into a byte payload and builds an
 * iCppiTelegram from the board address, a fixed numeric command code and that payload. It then
 * waits on Dispatcher.Execute for the reply, checks it with iCppiTelegram.IsStatusOk, and parses
 * the response Block where values come back. Most methods then pass the command code, a text
 * summary of the arguments and the outcome to the shared GasControlBoard.Instance. The
 * IControlCommands members route interface callers onto these same methods. No call order is
 * enforced here; any sequencing is left to the caller and the board.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Obdalio.Core;
using Obdalio.Comm;
using Obdalio.Comm.Client;
using Obdalio.Protocols.Cppi;
using Obdalio.DotNetEx;
using Obdalio.Business;
using Obdalio.Log;
using Obdalio.Business.PressureModule;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.BLL.Controller.Board;
using Obdalio.Comm.Dispatcher;

namespace IXVOTRA.BLL.Controller.Gas.Board
{
    /// <summary>
    /// 产品板卡控制指令
    /// </summary>
    public class GasControlCommands : CppiCommands, IControlCommands
    {
        #region Constructor

        /// <summary>
        /// Address and Dispatcher, which every command below uses, are inherited from CppiCommands,
        /// so this constructor only hands the client and the board address to the base class.
        /// </summary>
        public GasControlCommands(ICommClient commClient, byte address)
            : base(commClient, address)
        {

        }

        #endregion

        #region IControlCommands interface

        /// <summary>
        /// Hands interface callers this same object, so they can reach the inherited CppiCommands
        /// members as well as the ones added here.
        /// </summary>
        CppiCommands IControlCommands.Commands => this;

        bool IControlCommands.GetFirmwareVersion(out XVersion swVersion)
        {
            // Uses the base implementation directly, because this class adds no firmware-version
            // command of its own.
            return base.GetFirmwareVersion(out swVersion);
        }
        bool IControlCommands.GetHardwareVersion(out XVersion hwVersion)
        {
            return base.GetHardwareVersion(out hwVersion);
        }
        bool IControlCommands.GetLoaderFirmwareVersion(out XVersion loaderSWVersion)
        {
            // Explicit interface members can only be reached through the interface type, so
            // this.GetLoaderFirmwareVersion binds to the public method below rather than calling
            // back into this member. The same holds for the other this.X calls in this region.
            return this.GetLoaderFirmwareVersion(out loaderSWVersion);
        }
        bool IControlCommands.GetFirmwareVersionEx(out XVersion swVersion, out string crcCheck, out string datetime)
        {
            return this.GetFirmwareVersionEx(out swVersion, out crcCheck, out datetime);
        }


        bool IControlCommands.SetToVent(float intVentPressure_kPa, float slewRate_kPa_s)
        {
            // The interface's kPa vent pressure is passed straight through as the first float of
            // command 601, with no unit conversion.
            return this.SetToVentMode(intVentPressure_kPa, slewRate_kPa_s);
        }
        bool IControlCommands.SetToMeasure(bool saveStatus)
        {
            // Only command 600, which has no payload, is sent here.
            return this.SetToMeasureMode();
        }
        bool IControlCommands.SetToControl(float targetPressure_kPa, float slewRate_kPa_sec)
        {
            return this.SetToControlMode(targetPressure_kPa, slewRate_kPa_sec);
        }
        bool IControlCommands.SetToExhaust()
        {
            return this.SetToExhaustMode();
        }

        /// <summary>
        /// 设置PM零偏值
        /// </summary>
        /// <param name="enableDelta"></param>
        /// <param name="moduleIndex"></param>
        /// <returns></returns>
        bool IControlCommands.SetZeroEnableForAbs(bool enableDelta, byte moduleIndex)
        {
            // Binds to the public SetZeroEnableForAbs (command 539), not back into this explicit
            // member.
            return this.SetZeroEnableForAbs(enableDelta, moduleIndex);
        }

        /// <summary>
        /// 获取PM的零偏值（kPa）
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="abs_offset_kPa"></param>
        /// <returns></returns>
        bool IControlCommands.GetZeroOffsetForAbs(byte moduleIndex, out float abs_offset_kPa)
        {
            return this.GetZeroOffsetForAbs(moduleIndex, out abs_offset_kPa);
        }

        /// <summary>
        /// 设置外部排气阀的控制方式和控制开度（0~1），0表示不排气，1表示全开
        /// </summary>
        /// <param name="isControlledByHost"></param>
        /// <param name="openedRatio"></param>
        /// <returns></returns>
        bool IControlCommands.SetExternalVentValveOpenedRatio(bool isControlledByHost, float openedRatio)
        {
            // Forwards to SetExternalVent, which clamps the ratio to 0..1 before sending command
            // 604.
            return this.SetExternalVent(isControlledByHost, openedRatio);
        }

        /// <summary>
        /// 设置气体绝压固定值（kPa）
        /// </summary>
        /// <param name="value_kPa_Abs"></param>
        /// <returns></returns>
        bool IControlCommands.SetFixedATMPV_kPa_Abs(float value_kPa_Abs)
        {
            return this.SetFixedATMPV_kPa_Abs(value_kPa_Abs);
        }

        #endregion

        #region 扩展支持

        #region 版本信息

        /// <summary>
        /// 获取固件版本、CRC校验及编译时间
        /// </summary>
        /// <param name="fwVersion"></param>
        /// <param name="crcCheck"></param>
        /// <param name="buildTimeStr"></param>
        /// <returns></returns>
        public bool GetFirmwareVersionEx(out XVersion fwVersion, out string crcCheck, out string buildTimeStr)
        {
            // Firmware version, CRC text and build-time text all come from ControlBoard's shared
            // routine, which is given this board's dispatcher. Nothing is recorded with
            // GasControlBoard here.
            return ControlBoard.GetFirmwareVersionEx(this.Dispatcher, out fwVersion, out crcCheck, out buildTimeStr);
        }

        /// <summary>
        /// 获取Loader固件版本
        /// </summary>
        /// <param name="fwLoaderVersion"></param>
        /// <returns></returns>
        public bool GetLoaderFirmwareVersion(out XVersion fwLoaderVersion)
        {
            // Starts from XVersion.Default so the out value is assigned even when the request
            // fails and false is returned.
            fwLoaderVersion = XVersion.Default;
            // Command 240 has no payload. Only its reply carries data.
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 240);
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(cppiResponse))
            {
                // Decodes the first Length bytes of the reply block as ASCII and stores them as
                // the version text without further parsing.
                string versionText = System.Text.Encoding.ASCII.GetString(cppiResponse.Block, 0, cppiResponse.Length);
                fwLoaderVersion.Text = versionText;
                return true;
            }
            return false;
        }

        #endregion

        #region FeRAM访问相关

        /// <summary>
        /// 读控制器FeRAM内容
        /// </summary>
        /// <param name="framIndex"></param>
        /// <param name="addr"></param>
        /// <param name="lengh"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public bool GetControllerFeRAMData(byte framIndex, ushort addr, ushort lengh, out byte[] datas)
        {
            // The output buffer is allocated at the requested size before the request is sent, so
            // on failure the caller still gets a zero-filled array of that size.
            datas = new byte[lengh];
            List<byte> datalist = new List<byte>();
            // The payload is 5 bytes: FeRAM index, 2-byte address, 2-byte length, each written
            // with the same XBitConverter flag used throughout this class. For example, index 1,
            // address 0x0100 and length 16 become one index byte followed by the address and
            // length bytes.
            datalist.Add(framIndex);
            datalist.AddRange(XBitConverter.GetBytes(addr, false));
            datalist.AddRange(XBitConverter.GetBytes(lengh, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 106, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            // Command 106 is recorded as "index,address,length" whether it succeeded or not.
            GasControlBoard.Instance.AddOperationDataCommand(106, string.Format("{0},{1},{2}", framIndex, addr, lengh), result);
            if (result == true)
            {
                // The reply block is copied to the start of the prepared buffer, so a shorter
                // reply leaves the trailing bytes at zero.
                cppiResponse.Block.CopyTo(datas, 0);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 写控制器FeRAM内容
        /// </summary>
        /// <param name="framIndex"></param>
        /// <param name="addr"></param>
        /// <param name="datas"></param>
        /// <returns></returns>
        public bool SetControllerFeRAMData(byte framIndex, ushort addr, byte[] datas)
        {
            // A null buffer returns false before anything is sent or recorded.
            if (datas == null) return false;
            List<byte> datalist = new List<byte>();
            // The length field is written as a 16-bit signed value taken from the array length,
            // followed by the raw data bytes.
            var tlen = (short)datas.Length;
            datalist.Add(framIndex);
            datalist.AddRange(XBitConverter.GetBytes(addr, false));
            datalist.AddRange(XBitConverter.GetBytes(tlen, false));
            datalist.AddRange(datas);
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 107, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            // The recorded text includes the data as dash-separated hex from
            // BitConverter.ToString, e.g. "0A-FF" for two bytes.
            GasControlBoard.Instance.AddOperationDataCommand(107, string.Format("{0},{1},{2},{3}", framIndex, addr, tlen, BitConverter.ToString(datas)), result);
            return result;
        }

        #endregion

        #region  低频指令

        /// <summary>
        /// 设置部件供电情况
        /// </summary>
        /// <param name="s1_PowerOn"></param>
        /// <param name="s2_PowerOn"></param>
        /// <param name="ipm_bpm_PowerOn"></param>
        /// <param name="epm_PowerOn"></param>
        /// <returns></returns>
        public bool SetComponentPowerStatus(bool s1_PowerOn, bool s2_PowerOn, bool ipm_bpm_PowerOn, bool epm_PowerOn)
        {
            // Each component sets one bit of a single byte. For example, s1 and ipm/bpm on with
            // the others off gives 0x01 | 0x04 = 0x05.
            byte v = 0;
            if (s1_PowerOn) v |= (byte)0x01;
            if (s2_PowerOn) v |= (byte)0x02;
            if (ipm_bpm_PowerOn) v |= (byte)0x04;
            if (epm_PowerOn) v |= (byte)0x08;
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 300, new byte[] { v });
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            // The mask is recorded as a decimal number, so 0x05 appears as "5".
            GasControlBoard.Instance.AddOperationDataCommand(300, $"{v}", result);
            return result;
        }

        /// <summary>
        /// 获取板卡内部实测和显示大气压值
        /// </summary>
        /// <param name="_RawPV_kPa_A"></param>
        /// <param name="_PV_kPa_A"></param>
        /// <returns></returns>
        public bool GetBoardATM(out float _RawPV_kPa_A, out float _PV_kPa_A)
        {
            // NaN marks both outputs as unread, so a caller that ignores the return value still
            // cannot mistake them for real pressures.
            _RawPV_kPa_A = float.NaN;
            _PV_kPa_A = float.NaN;
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 301);
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // The reply must hold at least 8 bytes: the raw reading as a float at offset 0 and the
            // displayed value as a float at offset 4.
            if (iCppiTelegram.IsStatusOk(cppiResponse) && cppiResponse?.Block?.Length >= 8)
            {
                _RawPV_kPa_A = XBitConverter.ToSingle(cppiResponse.Block, 0, false);
                _PV_kPa_A = XBitConverter.ToSingle(cppiResponse.Block, 4, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置控制器的产品配置信息
        /// </summary>
        /// <param name="pCfg"></param>
        /// <returns></returns>
        public bool SetControlProductConfig(GasControlProductConfig pCfg)
        {
            // Serialising the configuration is left to GasControlProductConfig.GetBytes. Only the
            // two pressure limits and the control parameter are recorded.
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 511, GasControlProductConfig.GetBytes(pCfg));
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(511, $"{pCfg.PressureAbility_LowLimit_kPa_Abs},{pCfg.PressureAbility_HighLimit_kPa_Abs},{pCfg.ControlParameter}", result);
            return result;
        }

        /// <summary>
        /// 获取控制器的产品配置信息
        /// </summary>
        /// <param name="pCfg">只有获取返回结果为TRUE时，才能使用参数信息</param>
        /// <returns></returns>
        public bool GetControlProductConfig(out GasControlProductConfig pCfg)
        {
            // pCfg stays null unless the status check passes, which is why the parameter
            // documentation allows it to be used only when true is returned.
            pCfg = null;
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 512);
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            if (result)
            {
                pCfg = GasControlProductConfig.Parse(cppiResponse.Block);
            }
            // The null-conditional accesses let a failed request still be recorded, with empty
            // fields in place of the configuration values.
            GasControlBoard.Instance.AddOperationDataCommand(512, $"{pCfg?.PressureAbility_LowLimit_kPa_Abs},{pCfg?.PressureAbility_HighLimit_kPa_Abs},{pCfg?.ControlParameter}", result);
            return result;
        }

        #endregion

        #region 实测数据

        /// <summary>
        /// 获取实测的数据
        /// </summary>
        /// <returns></returns>
        public bool GetLiveData(GasBoardLiveDataType liveDataType, bool isStabled, out GasBoardLiveData liveData)
        {
            // The request is two bytes: the live-data type as a byte, then a flag byte.
            liveData = default(GasBoardLiveData);
            List<byte> datalist = new List<byte>();
            datalist.Add((byte)liveDataType);
            // Bit 0 of the flag byte requests stabilised data. The other bits are always sent as
            // zero.
            byte vv = 0x00;
            if (isStabled) { vv = (byte)(vv | 0x01); }
            datalist.Add(vv);
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 500, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(cppiResponse))
            {
                // A status-OK reply still returns false if GasBoardLiveData.TryParse rejects the
                // block.
                if (GasBoardLiveData.TryParse(cppiResponse.Block, out liveData))
                {
                    // Unlike the other commands, this one records the parsed live data rather than
                    // a command summary, and only when parsing succeeds. A failed request records
                    // nothing.
                    GasControlBoard.Instance.AddOperationData(liveData);
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region 校准标定指令

        /// <summary>
        /// 设置标定调整气体绝压为0的值（kPa）
        /// </summary>
        /// <param name="enableDelta"></param>
        /// <param name="moduleIndex"></param>
        /// <returns></returns>
        public bool SetZeroEnableForAbs(bool enableDelta, byte moduleIndex)
        {
            // Two-byte payload: an enable flag of 1 or 0, then the module index.
            var kk = new byte[] { (byte)(enableDelta ? 1 : 0), moduleIndex };
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 539, kk);
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(539, $"{(byte)(enableDelta ? 1 : 0)}", result);
            return result;
        }

        /// <summary>
        /// 获取PM的零偏值（kPa）
        /// </summary>
        /// <param name="moduleIndex"></param>
        /// <param name="abs_offset_kPa"></param>
        /// <returns></returns>
        public bool GetZeroOffsetForAbs(byte moduleIndex, out float abs_offset_kPa)
        {
            // NaN is left in the output when the status check fails. Nothing is recorded for this
            // read.
            abs_offset_kPa = float.NaN;
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 540, new byte[] { moduleIndex }); iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(cppiResponse))
            {
                // The offset is read as one float from the start of the reply block.
                abs_offset_kPa = XBitConverter.ToSingle(cppiResponse.Block, 0, false);
                return true;
            }
            return false;
        }

        #endregion

        #region 常规运行指令

        /// <summary>
        /// 设置进入测量模式
        /// </summary>
        /// <returns></returns>
        public bool SetToMeasureMode()
        {
            // Command 600 has no payload, and the recorded argument text is null.
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 600);
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(600, null, result);
            return result;
        }

        /// <summary>
        /// 设置进入排气模式
        /// </summary>
        /// <param name="intVentPressure_kPa_G"></param>
        /// <param name="ventSlewRate_kPa_sec"></param>
        /// <returns></returns>
        public bool SetToVentMode(float intVentPressure_kPa_G, float ventSlewRate_kPa_sec)
        {
            // Payload is 8 bytes: the initial vent pressure as a float, then the slew rate as a
            // float.
            List<byte> datalist = new List<byte>();
            datalist.AddRange(XBitConverter.GetBytes(intVentPressure_kPa_G, false));
            datalist.AddRange(XBitConverter.GetBytes(ventSlewRate_kPa_sec, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 601, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(601, $"{intVentPressure_kPa_G},{ventSlewRate_kPa_sec}", result);
            return result;
        }

        /// <summary>
        /// 设置进入控压模式
        /// </summary>
        /// <param name="targetPressure_kPa"></param>
        /// <param name="slewRate_kPa_sec"></param>
        /// <returns></returns>
        public bool SetToControlMode(float targetPressure_kPa, float slewRate_kPa_sec)
        {
            // Same 8-byte layout as the vent command: target pressure, then slew rate. Only the
            // command code (602) differs.
            List<byte> datalist = new List<byte>();
            datalist.AddRange(XBitConverter.GetBytes(targetPressure_kPa, false));
            datalist.AddRange(XBitConverter.GetBytes(slewRate_kPa_sec, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 602, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(602, $"{targetPressure_kPa},{slewRate_kPa_sec}", result);
            return result;
        }

        /// <summary>
        /// 设置进入手动控制模式
        /// </summary>
        /// <param name="vIn"></param>
        /// <param name="vOut"></param>
        /// <param name="pwm"></param>
        /// <param name="valves"></param>
        /// <returns></returns>
        public bool SetToManualControlMode(float vIn, float vOut, float pwm, byte valves)
        {
            // Payload is 13 bytes: three floats (vIn, vOut, pwm) followed by the valves byte,
            // which is sent as given.
            List<byte> datalist = new List<byte>();
            datalist.AddRange(XBitConverter.GetBytes(vIn, false));
            datalist.AddRange(XBitConverter.GetBytes(vOut, false));
            datalist.AddRange(XBitConverter.GetBytes(pwm, false));
            datalist.Add(valves);
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 603, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(603, $"{vIn},{vOut},{pwm},{valves}", result);
            return result;
        }

        /// <summary>
        /// 设置风机开度
        /// </summary>
        /// <param name="isControlledByHost"></param>
        /// <param name="openRatio"></param>
        /// <returns></returns>
        public bool SetFan(bool isControlledByHost, float openRatio)
        {
            List<byte> datalist = new List<byte>();
            if (isControlledByHost)
                datalist.Add(0x01);
            else
                datalist.Add(0x00);
            // Clamps the ratio to 0..1 before encoding, so 1.3 is sent as 1.0 and -0.2 as 0.0. NaN
            // fails both comparisons and is sent unchanged.
            if (openRatio < 0)
                openRatio = 0.0f;
            else if (openRatio > 1f)
                openRatio = 1.0f;
            // The payload is the host-control byte followed by the clamped ratio, 5 bytes in all.
            // The recorded text also shows the clamped value.
            datalist.AddRange(XBitConverter.GetBytes(openRatio, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 605, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(605, $"{isControlledByHost},{openRatio}", result);
            return result;
        }

        /// <summary>
        /// 设置外部排气阀的控制方式和控制开度（0~1），0表示不排气，1表示全开
        /// </summary>
        /// <param name="isControlledByHost"></param>
        /// <param name="openRatio"></param>
        /// <returns></returns>
        public bool SetExternalVent(bool isControlledByHost, float openRatio)
        {
            List<byte> datalist = new List<byte>();
            if (isControlledByHost)
                datalist.Add(0x01);
            else
                datalist.Add(0x00);
            // Same clamping as SetFan. The two methods differ only in their command codes, 604
            // here and 605 there.
            if (openRatio < 0)
                openRatio = 0.0f;
            else if (openRatio > 1f)
                openRatio = 1.0f;
            datalist.AddRange(XBitConverter.GetBytes(openRatio, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 604, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(604, $"{isControlledByHost},{openRatio}", result);
            return result;
        }

        /// <summary>
        /// 设置进入排气至大气压的模式
        /// </summary>
        /// <returns></returns>
        public bool SetToExhaustMode()
        {
            // Command 607 has no payload. Like measure mode, it records null as its argument text.
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 607);
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(607, null, result);
            return result;
        }

        /// <summary>
        /// 设置控制压力模块
        /// </summary>
        /// <param name="isAuto"></param>
        /// <param name="moduleIndex"></param>
        /// <returns></returns>
        public bool SetControlPressureModule(bool isAuto, byte moduleIndex)
        {
            // Bit 7 carries the auto flag and the module index is ORed into the lower bits. For
            // example, auto with module 2 gives 0x82, and manual with module 2 gives 0x02. An
            // index of 0x80 or above would overlap the flag bit.
            byte vv = (byte)(isAuto ? 0x80 : 0x00);
            vv |= (moduleIndex);
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 610, new byte[] { vv });
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(610, $"{vv}", result);
            return result;
        }

        /// <summary>
        /// 设置气体绝压固定值（kPa）
        /// </summary>
        /// <param name="value_kPa_Abs"></param>
        /// <returns></returns>
        public bool SetFixedATMPV_kPa_Abs(float value_kPa_Abs)
        {
            // Sends the fixed absolute pressure as a single 4-byte float.
            List<byte> datalist = new List<byte>();
            datalist.AddRange(XBitConverter.GetBytes(value_kPa_Abs, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 612, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(612, $"{value_kPa_Abs}", result);
            return result;
        }

        /// <summary>
        /// 设置电子减压阀的穿通状态
        /// </summary>
        /// <param name="isShootThrough"></param>
        /// <returns></returns>
        public bool SetElectronicDecompressorShootThrough(bool isShootThrough)
        {
            List<byte> datalist = new List<byte>();
            if (isShootThrough)
            {
                datalist.Add(1);
            }
            else
            {
                datalist.Add(0);
            }
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 613, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // The && binds before ?:, so the result is true only when the status is OK, the block
            // has at least one byte, and that byte is 1. This reports whether the board says
            // shoot-through is on, not just whether the command was accepted; a request to turn it
            // off that the board confirms with 0 therefore returns false.
            bool result = iCppiTelegram.IsStatusOk(cppiResponse) && cppiResponse?.Block?.Length >= 1 ? cppiResponse.Block[0] == 1 : false;
            GasControlBoard.Instance.AddOperationDataCommand(613, $"{isShootThrough}", result);
            return result;
        }

        /// <summary>
        /// 设置控制方式
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="dp_kPa"></param>
        /// <returns></returns>
        public bool SetMuteControl(bool enable, float dp_kPa)
        {
            // Payload is the enable byte followed by the pressure difference as a float, 5 bytes.
            var datalist = new List<byte>();
            if (enable) datalist.Add(0x01);
            else datalist.Add(0x00);
            datalist.AddRange(XBitConverter.GetBytes(dp_kPa, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 617, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(617, $"{enable},{dp_kPa}", result);
            return result;
        }

        /// <summary>
        /// 设置控制算法的参数
        /// </summary>
        /// <param name="settingParams"></param>
        /// <returns></returns>
        public bool SetControlSettingParams(GasControlSettingParameters settingParams)
        {
            // The payload comes ready-made from settingParams.Telegram, so its layout is defined
            // by GasControlSettingParameters, not here.
            var cppiRequest = new iCppiTelegram(this.Address, 618, settingParams.Telegram);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            var result = iCppiTelegram.IsStatusOk(cppiResponse);
            // The whole parameter object is recorded as JSON rather than as a comma list.
            GasControlBoard.Instance.AddOperationDataCommand(618, IXVOTRA.Common.CommonMethod.JsonSerialize(settingParams), result);
            return result;
        }

        /// <summary>
        /// 获取自动标定环境下的控制范围
        /// </summary>
        /// <param name="lrv_kPa">小气压kpa</param>
        /// <param name="urv_kPa">大气压kpa</param>
        /// <param name="pType">气压类别，表/绝</param>
        /// <returns></returns>
        public bool GetAutoTuningPressureRange(out float lrv_kPa, out float urv_kPa, out PressureType pType)
        {
            // On failure the range outputs are float.MinValue and float.MaxValue, and pType keeps
            // its default value.
            lrv_kPa = float.MinValue;
            urv_kPa = float.MaxValue;
            pType = default(PressureType);
            var cppiRequest = new iCppiTelegram(this.Address, 619);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // The reply must hold at least 9 bytes: two floats and a pressure-type byte. The
            // outcome is recorded before parsing, with no argument text.
            bool result = iCppiTelegram.IsStatusOk(cppiResponse) && !(cppiResponse.Block.Length < 9);
            GasControlBoard.Instance.AddOperationDataCommand(619, null, result);
            if (result)
            {
                lrv_kPa = XBitConverter.ToSingle(cppiResponse.Block, 0, false);
                urv_kPa = XBitConverter.ToSingle(cppiResponse.Block, 4, false);
                // Byte 8 is cast straight to PressureType without range checking.
                pType = (PressureType)cppiResponse.Block[8];
                return true;
            }
            return false;
            }

        /// <summary>
        /// 开始/结束气压自动标定
        /// </summary>
        /// <param name="role"></param>
        /// <param name="isStart"></param>
        /// <returns></returns>
        public bool SetToAutoTune(CalibrationRole role, bool isStart)
        {
            // Byte 0 marks the role: 1 for HostController and 0 for any other role.
            var kk = new byte[2];
            kk[0] = (byte)((role == CalibrationRole.HostController) ? 0x01 : 0x00);
            // The start/stop byte is inverted relative to the flag: starting sends 0x00 and
            // stopping sends 0x01.
            kk[1] = (byte)((isStart == true) ? 0x00 : 0x01);
            var cppiRequest = new iCppiTelegram(this.Address, 620, kk);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            var result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(620, $"{role},{isStart}", result);
            return result;
        }

        /// <summary>
        /// 设置自动标定时间
        /// </summary>
        /// <param name="role"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool SetAutoTuningTime(CalibrationRole role, DateTime dt)
        {
            // Payload is 8 bytes: role byte, year as a 2-byte unsigned value, then one byte each
            // for month, day, hour, minute and second. Fractional seconds and the time zone are
            // not sent.
            var kk = new List<byte>();
            kk.Add((byte)((role == CalibrationRole.HostController) ? 0x01 : 0x00));
            kk.AddRange(XBitConverter.GetBytes((ushort)dt.Year, false));
            kk.Add((byte)dt.Month);
            kk.Add((byte)dt.Day);
            kk.Add((byte)dt.Hour);
            kk.Add((byte)dt.Minute);
            kk.Add((byte)dt.Second);
            var cppiRequest = new iCppiTelegram(this.Address, 622, kk.ToArray());
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            var result = iCppiTelegram.IsStatusOk(cppiResponse);
            // The recorded text uses DateTime.ToString, so its format follows the current culture.
            GasControlBoard.Instance.AddOperationDataCommand(622, $"{role},{dt.ToString()}", result);
            return result;
        }

        /// <summary>
        /// 获取自动标定时间
        /// </summary>
        /// <param name="role"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        public bool GetAutoTuningTime(CalibrationRole role, out DateTime dt)
        {
            // Only the role byte is sent. dt stays DateTime.MinValue on any failure.
            var kk = new byte[] { (byte)((role == CalibrationRole.HostController) ? 0x01 : 0x00) };
            dt = DateTime.MinValue;
            var cppiRequest = new iCppiTelegram(this.Address, 623, kk);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // The reply must carry at least 7 bytes, laid out as in SetAutoTuningTime minus the
            // role byte.
            if (iCppiTelegram.IsStatusOk(cppiResponse) && !(cppiResponse.Block.Length < 7))
            {
                byte[] datas = cppiResponse.Block;
                // Year is read as a 2-byte unsigned value at offset 0, and the remaining fields
                // are one byte each at offsets 2 to 6.
                int year = XBitConverter.ToUInt16(datas, 0, false);
                int month = datas[2];
                int day = datas[3];
                int hour = datas[4];
                int minute = datas[5];
                int second = datas[6];
                // The fields are joined into text and parsed back, so an impossible combination
                // such as month 13 makes TryParse fail and the method return false even though the
                // board answered. How the text is read follows DateTime.TryParse under the current
                // culture.
                if (DateTime.TryParse(string.Format("{0}-{1}-{2} {3}:{4}:{5}", year, month, day, hour, minute, second), out dt))
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 自动标定还原至标定值
        /// </summary>
        /// <returns></returns>
        public bool RestoreAutoTuneToFactory()
        {
            // Command 624 has no payload.
            var cppiRequest = new iCppiTelegram(this.Address, 624);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // Succeeds only if the status is OK and the reply is exactly one byte equal to 0x01. A
            // longer or shorter block gives false.
            var result = iCppiTelegram.IsStatusOk(cppiResponse) && cppiResponse?.Block?.Length == 1 ? cppiResponse.Block[0] == 0x01 : false;
            GasControlBoard.Instance.AddOperationDataCommand(624, null, result);
            return result;
        }

        /// <summary>
        ///  获取自动标定数据
        /// </summary>
        /// <param name="role"></param>
        /// <param name="autoTunData"></param>
        /// <returns></returns>
        public bool GetAutoTuneData(CalibrationRole role, byte valveType, out byte[] autoTunData)
        {
            // Two-byte request: the role byte (1 for HostController), then the valve type.
            var kk = new List<byte>();
            kk.Add((byte)((role == CalibrationRole.HostController) ? 0x01 : 0x00));
            kk.Add(valveType);
            // An empty array is returned on failure so callers get a non-null value. On success
            // the reply block itself is returned without copying or parsing, and nothing is
            // recorded.
            autoTunData = new byte[] { };
            var cppiRequest = new iCppiTelegram(this.Address, 625, kk.ToArray());
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(cppiResponse))
            {
                autoTunData = cppiResponse.Block;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置死区在线自适应使能
        /// </summary>
        /// <param name="enable"></param>
        /// <returns></returns>
        public bool SetDeadBandSelfAdaptiveEnable(bool enable)
        {
            // A single enable byte of 0x01 or 0x00.
            byte kk = (byte)(enable ? 0x01 : 0x00);
            var cppiRequest = new iCppiTelegram(this.Address, 626, new byte[] { kk });
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            var result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(626, $"{enable}", result);
            return result;
        }

        /// <summary>
        /// 自动调整死区
        /// </summary>
        /// <param name="IsStart"></param>
        /// <returns></returns>
        public bool SetDeadBandAdjust(bool IsStart)
        {
            // Sends 0x01 to start the dead-band adjustment and 0x00 otherwise, the opposite
            // mapping to SetToAutoTune's start/stop byte.
            byte kk = 0x00;
            if (IsStart)
            {
                kk = 0x01;
            }
            var cppiRequest = new iCppiTelegram(this.Address, 628, new byte[] { kk });
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            var result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(628, $"{IsStart}", result);
            return result;
        }

        /// <summary>
        /// 设置气源压力伺服模块调整
        /// </summary>
        /// <returns></returns>
        public bool SetToGasSupplyModuleCalibration()
        {
            // Command 630 has no payload. Only the status is checked, and nothing is recorded.
            var cppiRequest = new iCppiTelegram(this.Address, 630);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(cppiResponse))
            {
                return true;
            }
            return false;
        }

        #endregion

        #region 切换测试

        /// <summary>
        /// 获取切换测试版本
        /// </summary>
        /// <param name="majorVer"></param>
        /// <param name="minorVer"></param>
        /// <returns></returns>
        public bool GetSwitchTestVersion(out ushort majorVer, out ushort minorVer)
        {
            // Both versions stay 0 on failure. Nothing is recorded for this read.
            majorVer = 0;
            minorVer = 0;
            var cppiRequest = new iCppiTelegram(this.Address, 665);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // The reply must be at least 4 bytes: major and minor versions as 2-byte unsigned
            // values at offsets 0 and 2.
            if (iCppiTelegram.IsStatusOk(cppiResponse) && cppiResponse.Block.Length >= 4)
            {
                majorVer = XBitConverter.ToUInt16(cppiResponse.Block, 0, false);
                minorVer = XBitConverter.ToUInt16(cppiResponse.Block, 2, false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置切换测试参数 
        /// </summary>
        /// <param name="state"></param>
        /// <param name="mode"></param>
        /// <param name="pressLower"></param>
        /// <param name="pressUpper"></param>
        /// <param name="maxSlewRate"></param>
        /// <returns></returns>
        public bool SetSwichTestParameters(byte state, byte mode, float pressLower, float pressUpper, float maxSlewRate)
        {
            // Payload is 14 bytes: state, mode, then three floats for the lower pressure, upper
            // pressure and maximum slew rate. kk is reused as a scratch buffer for each float's
            // bytes.
            byte[] kk = null;
            var datalist = new List<byte>();
            datalist.Add(state);
            datalist.Add(mode);
            kk = XBitConverter.GetBytes(pressLower, false);
            datalist.AddRange(kk);
            kk = XBitConverter.GetBytes(pressUpper, false);
            datalist.AddRange(kk);
            kk = XBitConverter.GetBytes(maxSlewRate, false);
            datalist.AddRange(kk);
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 666, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(666, $"{state},{mode},{pressLower},{pressUpper},{maxSlewRate}", result);
            return result;
        }

        /// <summary>
        /// 设置泵堵转阈值电流
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public bool SetPumpBlockingsCurrent(float current)
        {
            // Sends the threshold current as a single 4-byte float.
            List<byte> datalist = new List<byte>();
            datalist.AddRange(XBitConverter.GetBytes(current, false));
            iCppiTelegram cppiRequest = new iCppiTelegram(this.Address, 681, datalist.ToArray());
            iCppiTelegram cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            bool result = iCppiTelegram.IsStatusOk(cppiResponse);
            GasControlBoard.Instance.AddOperationDataCommand(681, $"{current}", result);
            return result;
        }

        /// <summary>
        /// 获取泵堵转阈值电流
        /// </summary>
        /// <param name="current"></param>
        /// <returns></returns>
        public bool GetPumpBlockingsCurrent(out float current)
        {
            // current stays 0 on failure, and that 0 is what gets recorded in that case.
            current = 0;
            var cppiRequest = new iCppiTelegram(this.Address, 682);
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            // The reply must be at least 4 bytes so that a float can be read from offset 0.
            bool result = iCppiTelegram.IsStatusOk(cppiResponse) && !(cppiResponse.Block.Length < 4);
            if (result)
            {
                current = XBitConverter.ToSingle(cppiResponse.Block, 0, false);
            }
            // Recording happens after parsing, so on success the recorded text carries the value
            // read from the board.
            GasControlBoard.Instance.AddOperationDataCommand(682, $"{current}", result);
            return result;

        }

        /// <summary>
        /// 主机设置压力采样源
        /// </summary>
        /// <param name="pressureSource"></param>
        /// <returns></returns>
        private bool SetSwitchTestCapturedPressure(byte pressureSource)
        {
            // Sends the pressure-source byte as given, with command 667. Only the status decides
            // the result, and nothing is recorded.
            var cppiRequest = new iCppiTelegram(this.Address, 667, new byte[] { pressureSource });
            var cppiResponse = this.Dispatcher.Execute(cppiRequest) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(cppiResponse))
            {
                return true;
            }
            return false;
        }

        #endregion

        #endregion
    }
}
