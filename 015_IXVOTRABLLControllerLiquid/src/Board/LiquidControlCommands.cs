/*
 * Sends each command of a liquid pressure controller board as a request telegram through the
 * inherited Dispatcher to the board at Address, and turns the reply into a bool plus typed out
 * values. Most setters and several getters then pass the command number, a text form of the
 * arguments and the success flag to LiquidControlBoard.Instance.AddOperationDataCommand. Live
 * readings go to AddOperationData instead. SetControlStatus is the hub for run-state changes: the
 * explicit interface members at the end route vent, measure, control and exhaust through it. In
 * load-volume expander mode it may push control parameters before the status command.
 */
namespace IXVOTRA.BLL.Controller.Liquid.Board
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using IXVOTRA.BLL.Controller.Board;
    using IXVOTRA.BLL.ExtInterface;
    using IXVOTRA.BLL.ExtInterface.Modes;
    using IXVOTRA.Common;
    using IXVOTRA.Common.Enum;
    using Obdalio.Business;
    using Obdalio.Comm.Client;
    using Obdalio.Comm.Dispatcher;
    using Obdalio.Core;
    using Obdalio.DotNetEx;
    using Obdalio.Protocols.Cppi;

    /// <summary>
    /// Command wrapper for one controller board. Every method does one Dispatcher exchange, or two
    /// or three when SetControlStatus pushes parameters first, and reports failure as false rather
    /// than by exception.
    /// </summary>
    public class LiquidControlCommands : CppiCommands, IControlCommands
    {
        /// <summary>
        /// Last run state that SetControlStatus accepted with IsSave set. Only CONTROL, VENT or
        /// MEASURE are stored, never EXHAUST, and a failed command leaves it unchanged. It stays
        /// NONE until the first such success.
        /// </summary>
        public ControllerRunningStatus LastExecutCtrlStatus = ControllerRunningStatus.NONE;

        /// <summary>
        /// Takes no action of its own: the client and board address go to CppiCommands, which
        /// supplies the Dispatcher and Address used by every command here.
        /// </summary>
        public LiquidControlCommands(ICommClient commClient, byte address)
            : base(commClient, address)
        {
        }


        #region IControlCommands - extension

        public bool GetFirmwareVersionEx(out XVersion fwVersion, out string crcCheck, out string buildTimeStr)
        {
            // Delegates to the shared ControlBoard helper, passing this object's Dispatcher so the
            // request reaches this board's address path.
            return ControlBoard.GetFirmwareVersionEx(this.Dispatcher, out fwVersion, out crcCheck, out buildTimeStr);
        }

        public bool GetLoaderFirmwareVersion(out XVersion fwLoaderVersion)
        {
            // Set before the exchange so the out value is defined even when the command fails.
            fwLoaderVersion = XVersion.Default;
            // Command 240 carries no payload; the reply block holds the loader version text.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)240)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                // Decodes only the first tlgRsp.Length bytes as ASCII, so any padding beyond the
                // reported length is left out of the text.
                string fwVersionText = Encoding.ASCII.GetString(tlgRsp.Block, 0, tlgRsp.Length);
                fwLoaderVersion.Text = fwVersionText;
                return true;
            }
            return false;
        }

        public bool SetExternalVent(float openRatio)
        {
            // Clamps the ratio into the 0 to 1 range before encoding. For example, 1.3 is sent as
            // 1 and -0.2 is sent as 0.
            if (openRatio < 0)
            {
                openRatio = 0;
            }
            else if (openRatio > 1)
            {
                openRatio = 1;
            }

            // The clamped ratio becomes a four-byte float payload through XBitConverter, with the
            // same false flag used for every float in this class.
            byte[] buf = XBitConverter.GetBytes(openRatio, false);

            // 情脚蟹盔: CPPI_CMD_EXTERNAL_VENT
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)430, buf)) as iCppiTelegram;
            // The logged argument is the clamped ratio, so the operation log shows the value
            // actually sent rather than the caller's input.
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(430, $"{openRatio}", isRspOk);
            return isRspOk;
        }

        #endregion

        #region ICtrlCommands

        /// <summary>
        /// Any state other than MEASURE, CONTROL, VENT or EXHAUST returns false at once, without
        /// sending or logging anything.
        /// </summary>
        public bool SetControlStatus(ControllerRunningStatus value, bool IsSave = true)
        {
            if (value == ControllerRunningStatus.MEASURE ||
                value == ControllerRunningStatus.CONTROL ||
                value == ControllerRunningStatus.VENT ||
                value == ControllerRunningStatus.EXHAUST)
            {
                #region Adjustable Expander

                // Slew Rate 5csea = 促弊 力茄. 
                // 措檀.
                if (ExtendInterfaceService.Instance?.DRV1?.RunningMode is LoadVolumeExpanderMode)
                {
                    if (value == ControllerRunningStatus.VENT)
                    {
                        // p is the board's stored parameter set; the VENT branch reads it but
                        // sends its changes on a clone.
                        LiquidControlSettingParameters p = LiquidControlBoard.Instance.ControlSettingParams;
                        bool isForceSet = false;

                        // 盒费父, 扁夯捞 酒聪绢唱 1000父.
                        if (p.ControlSlewRateOption.MaxRateEnable == false && p.ControlSlewRateOption.CustomSlewRate_kPa_sec > 1000)
                        {
                            isForceSet = true;
                        }

                        // 盒费啊 酒丰父.
                        else if (p.ControlSlewRateOption.MaxRateEnable)
                        {
                            isForceSet = true;
                        }

                        if (isForceSet)
                        {
                            // Edits go to the object Clone returns rather than to p, so the next
                            // CONTROL call can resend p's own values.
                            LiquidControlSettingParameters t = p.Clone();
                            t.ControlSlewRateOption.MaxRateEnable = false;
                            t.ControlSlewRateOption.CustomSlewRate_kPa_sec = 1000;
                            // The return value of this call is not checked, so the status command
                            // below is sent whether or not the capped parameters were accepted.
                            this.SetControlParameters(t);
                        }
                    }

                    else if (value == ControllerRunningStatus.CONTROL)
                    {
                        // Going to CONTROL resends the stored parameters, replacing any capped set
                        // an earlier VENT pushed to the board.
                        this.SetControlParameters(LiquidControlBoard.Instance.ControlSettingParams);
                    }
                }

                #endregion


                // Command 500 carries the run state as a single byte. In expander mode it always
                // follows any parameter write above.
                iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)500, new byte[] { (byte)value })) as iCppiTelegram;
                bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

                // 盔璃沥康 眉农
                LiquidControlBoard.Instance.AddOperationDataCommand(500, value.ToString() ?? "", isRspOk);
                if (isRspOk)
                {
                    // EXHAUST is left out on purpose of the remembered state, so
                    // LastExecutCtrlStatus keeps the last non-exhaust state even after a
                    // successful exhaust.
                    if (IsSave && (value == ControllerRunningStatus.CONTROL || value == ControllerRunningStatus.VENT || value == ControllerRunningStatus.MEASURE))
                    {
                        this.LastExecutCtrlStatus = value;
                    }

                    return true;
                }
            }
            return false;
        }

        public bool GetControlStatus(out ControllerRunningStatus status)
        {
            // MEASURE is the value the caller sees when the read fails.
            status = ControllerRunningStatus.MEASURE;

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)501)) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(501, null, isRspOk);

            if (isRspOk)
            {
                // The first reply byte is cast straight to the run-state enum.
                status = (ControllerRunningStatus)tlgRsp.Block[0];
                return true;
            }

            return false;
        }

        public bool SetTargetPressure(float valuekPa)
        {
            // The target in kPa goes out as a four-byte float under command 502; GetTargetPressure
            // reads it back with the same encoding.
            byte[] buf = XBitConverter.GetBytes(valuekPa, false);
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)502, buf)) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(502, $"{valuekPa}", isRspOk);
            return isRspOk;
        }

        public bool GetTargetPressure(out float valuekPa)
        {
            // On failure the caller gets 0, not NaN, unlike the range getters below.
            valuekPa = 0.0f;

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)503)) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(503, null, isRspOk);
            if (isRspOk)
            {
                // The target is the float in reply bytes 0 to 3.
                valuekPa = XBitConverter.ToSingle(tlgRsp.Block, 0, false);
                return true;
            }

            return false;
        }

        public bool GetControlModuleRange(byte ctrlModuleType, out float lrv, out float urv, out short unitId, out PressureType pType)
        {
            // NaN limits, unit 0 and Gauge are the values left when the read fails or the reply is
            // too short.
            lrv = urv = float.NaN;
            unitId = 0;
            pType = PressureType.Gauge;

            // Command 510 asks for the range of the module type given as its single payload byte.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)510, new byte[] { ctrlModuleType })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);
            if (isRspOk)
            {
                // A reply that reports OK but has fewer than 10 bytes is treated as a failure and
                // logged that way, since the parse below reads bytes 0 to 9.
                if (tlgRsp.Block.Length < 10)
                {
                    isRspOk = false;
                }
            }

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(510, $"{ctrlModuleType}", isRspOk);
            if (isRspOk)
            {
                // Layout: bytes 0 to 3 are the lower range value and bytes 4 to 7 the upper. Byte
                // 8 is a board unit code mapped through PressureUnitMap to a system unit id. Byte
                // 9 is cast to PressureType.
                lrv = XBitConverter.ToSingle(tlgRsp.Block, 0, false);
                urv = XBitConverter.ToSingle(tlgRsp.Block, 4, false);
                unitId = PressureUnitMap.GetSystemUnitId(tlgRsp.Block[8]);
                pType = (PressureType)tlgRsp.Block[9];

                return true;
            }

            return false;
        }

        public bool SetControlPressureRange(LiquidControlPressureRangeConfig config)
        {
            // The payload is built by LiquidControlPressureRangeConfig.GetBytes. The log records
            // only the two absolute limits and the control parameter.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)511, LiquidControlPressureRangeConfig.GetBytes(config))) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(
                511,
                $"{config.PressureAbility_LowLimit_kPa_Abs},{config.PressureAbility_HighLimit_kPa_Abs},{config.ControlParameter}",
                isRspOk);
            return isRspOk;
        }

        public bool GetControlPressureRange(out LiquidControlPressureRangeConfig config)
        {
            // Stays null unless the read succeeds, so callers must check the bool before using
            // config.
            config = null;
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)512)) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            if (isRspOk)
            {
                // Parsing is done entirely by LiquidControlPressureRangeConfig.Parse on the raw
                // reply block.
                config = LiquidControlPressureRangeConfig.Parse(tlgRsp.Block);
            }

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(
                512,
                $"{config?.PressureAbility_LowLimit_kPa_Abs},{config?.PressureAbility_HighLimit_kPa_Abs},{config?.ControlParameter}",
                isRspOk);
            // On failure the null-conditional log entry becomes two bare commas, because each
            // config field renders as empty.
            return isRspOk;
        }

        public bool SetControlModuleRange(bool isAutoRange, byte ctrlModuleRange)
        {
            // isAutoRange is not part of the telegram; only the range byte is sent under command
            // 516.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)516, new byte[] { ctrlModuleRange })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(516, $"{ctrlModuleRange}", isRspOk);
            return isRspOk;
        }

        public bool GetLiveData(LiquidBoardLiveDataType liveDataType, byte expander, out LiquidBoardLiveData live)
        {
            // default is what the caller sees if the status or the parse fails.
            live = default(LiquidBoardLiveData);
            // Command 517 sends the live data type and the expander index as two bytes.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)517, new byte[] { (byte)liveDataType, expander })) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                // Success needs both an OK status and a successful TryParse. Only parsed data is
                // forwarded, to AddOperationData rather than to the command log.
                if (LiquidBoardLiveData.TryParse(tlgRsp.Block, out live))
                {
                    LiquidControlBoard.Instance.AddOperationData(live);
                    return true;
                }
            }
            return false;
        }

        public bool SetControlParameters(LiquidControlSettingParameters controlParams)
        {
            // 屈弗.

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)518, controlParams.Telegram)) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(
                518,
                CommonMethod.JsonSerialize(controlParams),
                isRspOk);

            return isRspOk;
        }

        public bool GetAutoTuneRange(out float lowerkPa, out float upperkPa, out PressureType pType)
        {
            // NaN limits and PressureType.None mark a failed or short read.
            lowerkPa = upperkPa = float.NaN;
            pType = PressureType.None;

            // Command 519 is sent with an explicit null payload.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)519, null)) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);
            if (isRspOk)
            {
                // At least 9 bytes are required: two floats and a type byte. A shorter OK reply is
                // logged as a failure.
                if (tlgRsp.Block.Length < 9)
                {
                    isRspOk = false;
                }
            }
            
            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(519, null, isRspOk);
            if (isRspOk)
            {
                lowerkPa = XBitConverter.ToSingle(tlgRsp.Block, 0, false);
                upperkPa = XBitConverter.ToSingle(tlgRsp.Block, 4, false);
                // Only a type byte of 1 means Absolute; every other value, including 0, maps to
                // Gauge.
                pType    = tlgRsp.Block[8] == 1 ? PressureType.Absolute : PressureType.Gauge;

                return true;
            }

            return false;
        }

        public bool SelfCalibration(byte selfCalibrationType, bool isStart, CalibrationRole role)
        {
            // The start flag is inverted on the wire: starting sends 0x00 and stopping sends 0x01.
            // The third byte is the calibration role.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(
                        new iCppiTelegram(this.Address, (ushort)520,
                        new byte[] { selfCalibrationType, (byte)(isStart == true ? 0x00 : 0x01), (byte)role })) as iCppiTelegram;

            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(520,
                $"{selfCalibrationType},{(byte)(isStart == true ? 0x00 : 0x01)},{role.ToString()}", isRspOk);
            return isRspOk;
        }

        public bool RestoreCalibration(byte selfCalibrationType)
        {
            // Command 521 sends only the calibration type byte.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)521,
                new byte[] { selfCalibrationType })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(521, $"{selfCalibrationType}", isRspOk);
            return isRspOk;
        }

        public bool SetSelfCalibrationDate(byte selfCalibrationType, CalibrationRole calRole, DateTime date)
        {
            // Splits the date into year, month and day and defers to the integer overload, so both
            // overloads build the same telegram.
            return this.SetSelfCalibrationDate(selfCalibrationType, calRole, date.Year, date.Month, date.Day);
        }

        public bool SetSelfCalibrationDate(byte selfCalibrationType, CalibrationRole calRole, int year, int month, int day)
        {
            // Payload: type, role, then the year as a high byte and a low byte, then month and day
            // as one byte each. A year value of 0x012C goes out as 0x01 then 0x2C.
            // GetSelfCalibrationDate reassembles the year the same way.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)522,
                new byte[] { selfCalibrationType, (byte)calRole,
                    (byte)(year >> 8),
                    (byte)year,
                    (byte)month,
                    (byte)day })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(522, $"{selfCalibrationType},{calRole.ToString()},{year},{month},{day}", isRspOk);
            return isRspOk;
        }

        public bool GetSelfCalibrationDate(byte selfCalibrationType, CalibrationRole calRole, out DateTime date)
        {
            // A failed read leaves the current time in date, not a sentinel, so only the bool
            // tells success.
            date = DateTime.Now;
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)523,
                new byte[] { selfCalibrationType, (byte)calRole })) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                try
                {
                    // Rebuilds the year from the first two bytes, high byte first, reversing the
                    // packing in SetSelfCalibrationDate.
                    int year = tlgRsp.Block[0] << 8 | tlgRsp.Block[1];
                    int month = tlgRsp.Block[2];
                    int day = tlgRsp.Block[3];

                    // A zero year, month or day is taken as no stored date and reported as false.
                    if (year == 0 ||
                        month == 0 ||
                        day == 0)
                    {
                        return false;
                    }

                    // Out-of-range parts such as month 13 make the DateTime constructor throw. A
                    // reply shorter than 4 bytes throws on indexing. Both land in the catch below
                    // and return false.
                    date = new DateTime(year, month, day);
                    return true;
                }
                catch
                {
                    return false;
                }

            }

            return false;
        }

        public bool ClearException()
        {
            // Command 524 is sent with a fixed 0x01 byte. Like the BMP calls below, it writes
            // nothing to the operation log.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)524, new byte[] { 0x01 })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        public bool WriteBMPCalData(BMPCalData dbsData)
        {
            // The BMP write, restore and offset calls pass an iCppiPolicy built with 1000 to
            // Execute, unlike the plain calls elsewhere. The payload comes from dbsData.Telegram.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)525, dbsData.Telegram),
                new iCppiPolicy(1000)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        public bool RestoreBMPCalData(CalibrationRole role)
        {
            // Command 526 restores the BMP data for the given role, sent as a single byte.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)526, new byte[] { (byte)role }),
                new iCppiPolicy(1000)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        public bool ReadBMPCalData(CalibrationRole role, out BMPCalData dbsData)
        {
            // Pre-filled so the out value is non-null on every path, including the error-107 path
            // that returns true without parsing.
            dbsData = new BMPCalData();
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)527,
                new byte[] { (byte)role })) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                // An OK status alone is not enough; BMPCalData.TryParse must also accept the block
                // for the given role.
                if (BMPCalData.TryParse(role, tlgRsp.Block, out dbsData))
                    return true;
            }
            else if (iCppiTelegram.IsStatusCError(tlgRsp))
            {
                // A C-error reply with code 107 is reported as success, leaving dbsData as the
                // empty instance created above.
                if (tlgRsp.ErrorCode == 107)
                {
                    return true;
                }
            }

            return false;
        }

        public bool WriteBMPCalOffset(float offset, DateTime calDate)
        {
            // The 8-byte payload is the offset float in bytes 0 to 3, then the year high and low
            // bytes, month and day. ReadBMPCalOffset parses the same layout.
            byte[] offsetBytes = XBitConverter.GetBytes(offset, false);
            byte[] cmd = new byte[] { offsetBytes[0], offsetBytes[1], offsetBytes[2], offsetBytes[3],
                                      (byte)(calDate.Year >>8), (byte)(calDate.Year),
                                      (byte)(calDate.Month), (byte)(calDate.Day)
            };
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)529, cmd),
                new iCppiPolicy(1000)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        public bool ReadBMPCalOffset(out float offset, out DateTime calDate, out bool calibrated)
        {
            // Defaults: not calibrated, NaN offset and the current time. The error-107 path
            // returns true with these values unchanged.
            calibrated = false;
            offset = float.NaN;
            calDate = DateTime.Now;
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)530, null)) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                // A reply shorter than 8 bytes returns false without reading any field.
                if (tlgRsp.Block.Length < 8)
                {
                    return false;
                }

                offset = XBitConverter.ToSingle(tlgRsp.Block, 0, false);
                // A zero offset, compared through XMath.IsEqual, together with four zero date
                // bytes means nothing was stored. The call still succeeds, but calibrated stays
                // false and calDate keeps its default.
                if (XMath.IsEqual(offset, 0.0f) && tlgRsp.Block[4] == 0x00 && tlgRsp.Block[5] == 0x00 &&
                    tlgRsp.Block[6] == 0x00 && tlgRsp.Block[7] == 0x00)
                {
                    calibrated = false;
                }
                else
                {
                    // Any other content is decoded as a stored calibration: the year from bytes 4
                    // and 5, high byte first, with month and day in bytes 6 and 7.
                    calDate = new DateTime(tlgRsp.Block[4] << 8 | tlgRsp.Block[5], tlgRsp.Block[6], tlgRsp.Block[7]);
                    calibrated = true;
                }

                return true;
            }
            else if (iCppiTelegram.IsStatusCError(tlgRsp))
            {
                // As in ReadBMPCalData, error code 107 counts as success; here it returns NaN and
                // calibrated false.
                if (tlgRsp.ErrorCode == 107)
                {
                    return true;
                }
            }

            return false;
        }

        public bool RestoreBMPCalOffset()
        {
            // Command 531 has no payload but uses the same iCppiPolicy as the other BMP writes.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)531, null),
                new iCppiPolicy(1000)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        public bool ClearAutoZeroingShift()
        {
            // Command 528 sends a fixed 0x01 byte and is not logged.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)528, new byte[] { 0x01 })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        public bool SetValvesStatus(byte switchingValves, float vInL, float vOutL, float vInH, float vOutH, float pumpValue, float pistonValue)
        {
            // The payload is 25 bytes: the switching-valve byte, then six floats in parameter
            // order, from vInL through pistonValue.
            List<byte> buf = new List<byte>();
            buf.Add(switchingValves);
            buf.AddRange(XBitConverter.GetBytes(vInL, false));
            buf.AddRange(XBitConverter.GetBytes(vOutL, false));
            buf.AddRange(XBitConverter.GetBytes(vInH, false));
            buf.AddRange(XBitConverter.GetBytes(vOutH, false));
            buf.AddRange(XBitConverter.GetBytes(pumpValue, false));
            buf.AddRange(XBitConverter.GetBytes(pistonValue, false));

            // 情脚蟹盔: CPPI_CMD_MAINTENANCE_VALVE
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)535, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(535,
                $"{switchingValves},{vInL},{vOutL},{vInH},{vOutH},{pumpValue},{pistonValue},", isRspOk);
            return isRspOk;
        }

        public bool SetZeroEnableForAbs(bool enableDelta)
        {
            // Command 539 takes one byte: 0x01 when enableDelta is true, otherwise 0x00.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)539,
                new byte[] { (byte)(enableDelta ? 0x01 : 0x00) })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(539, $"{(byte)(enableDelta ? 0x01 : 0x00)}", isRspOk);
            return isRspOk;
        }

        public bool GetZeroOffsetForAbs(out float abs_offset_kPa)
        {
            abs_offset_kPa = float.NaN;
            // Command 540 has no payload; on success the offset is the float in reply bytes 0 to
            // 3, and a failed read leaves NaN.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)540)) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                abs_offset_kPa = XBitConverter.ToSingle(tlgRsp.Block, 0, false);
                return true;
            }

            return false;
        }

        public bool SetZeroReturnState(byte state)
        {
            // Command 541 sends the state byte unchanged and writes nothing to the operation log.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)541,
                new byte[] { state })) as iCppiTelegram;

            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Teat 芭 逞绢亚 矫 Control 抗 加档甫 函版 矫挪促.
        /// </summary>
        public bool SetSwichTestParameters(byte state, byte mode, float pressLower, float pressUpper, float maxSlewRate)
        {
            // The payload is 14 bytes: state, mode, then the lower pressure, upper pressure and
            // max slew rate as floats, sent under command 566.
            byte[] byData = null;

            List<byte> buf = new List<byte>();
            buf.Add(state);         // 矫累
            buf.Add(mode);          // 葛靛 - Calibration : 0, Diagnostics 0x01
            byData = XBitConverter.GetBytes(pressLower, false);
            buf.AddRange(byData);
            byData = XBitConverter.GetBytes(pressUpper, false);
            buf.AddRange(byData);
            byData = XBitConverter.GetBytes(maxSlewRate, false);   // 0x7F7F_FFFF : Infinite
            buf.AddRange(byData);

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)566,
                buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(566,
                $"{state},{mode},{pressLower},{pressUpper},{maxSlewRate}", isRspOk);
            return isRspOk;
        }

        public bool SetSwtichPRefChannel(byte refCH)
        {
            // Command 567 carries the reference channel as a single byte.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)567,
               new byte[] { refCH })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(567, $"{refCH}", isRspOk);
            return isRspOk;
        }

        public bool SetComponentPowerStatus(bool v24_PowerOn, bool v12_PowerOn, bool v7_PowerOn, bool ipm_PowerOn, bool epm_bpm_PowerOn)
        {
            // Each flag sets one bit: 24V is 0x01, 12V 0x02, 7V 0x04, ipm 0x08 and epm_bpm 0x10.
            // For example, only 24V and ipm on gives 0x09, logged as the decimal 9. Cleared bits
            // ask for power off.
            byte onOff = 0x00;

            if (v24_PowerOn == true)
                onOff |= 0x01;
            if (v12_PowerOn == true)
                onOff |= 0x02;
            if (v7_PowerOn == true)
                onOff |= 0x04;
            if (ipm_PowerOn == true)
                onOff |= 0x08;
            if (epm_bpm_PowerOn == true)
                onOff |= 0x10;

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)601, new byte[] { onOff })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(601, $"{onOff}", isRspOk);
            return isRspOk;
        }

        public bool SetFanValue(float PWMValue)
        {
            // The PWM value goes out as a single four-byte float under command 621.
            List<byte> buf = new List<byte>();
            buf.AddRange(XBitConverter.GetBytes(PWMValue, false));

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)621, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(621, $"{PWMValue}", isRspOk);
            return isRspOk;
        }
        /// <summary>
        /// speed is passed by ref and left untouched on failure. On success it is overwritten with
        /// the Int32 in reply bytes 0 to 3.
        /// </summary>
        public bool GetFanValue(ref int speed)
        {
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)622)) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                speed = XBitConverter.ToInt32(tlgRsp.Block, 0, false);
                return true;
            }
            return false;
        }

        public bool SetProcessDiagnosticItem(byte processTestItem)
        {
            // Command 536 selects the process diagnostic item by a single byte.
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)536, new byte[] { processTestItem })) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(536, $"{processTestItem}", isRspOk);
            return isRspOk;
        }

        public bool SetFixedATMPV_kPa_Abs(float value_kPa_Abs)
        {
            List<byte> buf = new List<byte>();

            // The absolute kPa value is the whole payload, four float bytes, sent under command
            // 612.
            buf.AddRange(XBitConverter.GetBytes(value_kPa_Abs, false));

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)612, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(612, $"{value_kPa_Abs}", isRspOk);
            return isRspOk;
        }

        public bool GetControllerFeRAMData(byte framIndex, ushort addr, ushort lengh, out byte[] datas)
        {
            // The result array is pre-sized to lengh and returned even on failure, as all zeros.
            datas = new byte[lengh];
            List<byte> buf = new List<byte>();

            // Request layout: FeRAM index byte, then address and length as two bytes each.
            buf.Add(framIndex);
            buf.AddRange(XBitConverter.GetBytes(addr, false));
            buf.AddRange(XBitConverter.GetBytes(lengh, false));

            // 情脚蟹盔: CPPI_CMD_GET_CONTROLLER_FRAM_DATA
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)1001, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(1001, $"{framIndex},{addr},{lengh}", isRspOk);
            if (isRspOk)
            {
                // The reply is copied to the start of datas. A shorter reply leaves trailing
                // zeros. A longer one makes CopyTo throw, because the destination was sized from
                // lengh.
                tlgRsp.Block.CopyTo(datas, 0);

                return true;
            }

            return false;
        }

        public bool SetControllerFeRAMData(byte framIndex, ushort addr, byte[] datas)
        {
            // A null array returns false before anything is sent or logged.
            if (datas == null)
                return false;

            List<byte> buf = new List<byte>();

            // The length field is the array length cast to short, written as two bytes just like
            // the address. A 10-byte array gives 0x000A.
            short lengh = (short)datas.Length;

            buf.Add(framIndex);
            buf.AddRange(XBitConverter.GetBytes(addr, false));
            buf.AddRange(XBitConverter.GetBytes(lengh, false));
            buf.AddRange(datas);

            // 情脚蟹盔: CPPI_CMD_SET_CONTROLLER_FRAM_DATA
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)1002, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(1002, $"{framIndex},{addr},{BitConverter.ToString(datas)}", isRspOk);
            return isRspOk;
        }

        public bool SetProcessDiagnosticStepState(byte processTestItem, byte state)
        {
            List<byte> buf = new List<byte>();

            // Command 1010 carries two bytes: the diagnostic item followed by its step state.
            buf.Add(processTestItem);
            buf.Add(state);

            // 情脚蟹盔: CPPI_CMD_PROCESS_DIAGNOSTIC_STEP_STATE
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)1010, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(1010, $"{processTestItem},{state}", isRspOk);
            return isRspOk;
        }

        public bool GetProcessDiagnosticMessages(byte processTestItem, out string errorMessage)
        {
            errorMessage = string.Empty;

            // 情脚蟹盔: CPPI_CMD_GET_PROCESS_DIAGNOSTIC_MESSAGES
            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)1020, new byte[] { processTestItem })) as iCppiTelegram;
            if (iCppiTelegram.IsStatusOk(tlgRsp))
            {
                // The whole reply block is decoded as ASCII. This differs from
                // GetLoaderFirmwareVersion, which stops at tlgRsp.Length.
                errorMessage = Encoding.ASCII.GetString(tlgRsp.Block, 0, tlgRsp.Block.Length);
                return true;
            }

            return false;
        }

        public bool LiquidSourceModelCalibrationDataClear(byte model, byte role)
        {
            List<byte> buf = new List<byte>();

            // Command 623 takes the model byte then the role byte.
            buf.Add(model);
            buf.Add(role);

            iCppiTelegram tlgRsp = this.Dispatcher.Execute(new iCppiTelegram(this.Address, (ushort)623, buf.ToArray())) as iCppiTelegram;
            bool isRspOk = iCppiTelegram.IsStatusOk(tlgRsp);

            // 盔璃沥康 眉农
            LiquidControlBoard.Instance.AddOperationDataCommand(623, $"{model},{role}", isRspOk);
            return isRspOk;
        }
        #endregion

        #region [--- IFaceControlCommands ---]

        /// <summary>
        /// The interface hands out this same object as its CppiCommands, so callers holding only
        /// the interface can still use base-class commands.
        /// </summary>
        CppiCommands IControlCommands.Commands => this;

        /// <summary>
        /// Both version reads go to the base CppiCommands implementations rather than to
        /// board-specific commands.
        /// </summary>
        bool IControlCommands.GetFirmwareVersion(out XVersion swVersion) => base.GetFirmwareVersion(out swVersion);

        bool IControlCommands.GetHardwareVersion(out XVersion hwVersion) => base.GetHardwareVersion(out hwVersion);

        bool IControlCommands.GetLoaderFirmwareVersion(out XVersion loaderSWVersion) => this.GetLoaderFirmwareVersion(out loaderSWVersion);

        bool IControlCommands.GetFirmwareVersionEx(out XVersion swVersion, out string crcCheck, out string buildTime)
            => this.GetFirmwareVersionEx(out swVersion, out crcCheck, out buildTime);

        /// <summary>
        /// Neither the vent pressure nor the slew rate is sent. The call only switches to VENT with
        /// saving on, so any rate limit comes from the expander handling in SetControlStatus.
        /// </summary>
        bool IControlCommands.SetToVent(float intVentPressure_kPa, float slewRate_kPa_s)
        {
            return this.SetControlStatus(ControllerRunningStatus.VENT, true);
        }

        bool IControlCommands.SetToMeasure(bool saveStatus)
        {
            // saveStatus becomes IsSave, so a caller can enter MEASURE without changing
            // LastExecutCtrlStatus.
            return this.SetControlStatus(ControllerRunningStatus.MEASURE, saveStatus);
        }

        bool IControlCommands.SetToControl(float targetPressure_kPa, float slewRate_kPa_s)
        {
            // The target is written first, and && skips the status change if that write fails.
            // slewRate_kPa_s is not sent.
            return this.SetTargetPressure(targetPressure_kPa) && this.SetControlStatus(ControllerRunningStatus.CONTROL, true);
        }

        bool IControlCommands.SetToExhaust()
        {
            // IsSave is true, yet SetControlStatus never stores EXHAUST, so LastExecutCtrlStatus
            // keeps its previous value.
            return this.SetControlStatus(ControllerRunningStatus.EXHAUST, true);
        }

        bool IControlCommands.SetZeroEnableForAbs(bool enableDelta, byte moduleIndex)
        {
            // moduleIndex is ignored; this board takes the enable flag without a module selector.
            return this.SetZeroEnableForAbs(enableDelta);
        }

        bool IControlCommands.GetZeroOffsetForAbs(byte moduleIndex, out float abs_offset_kPa)
        {
            return this.GetZeroOffsetForAbs(out abs_offset_kPa);
        }

        bool IControlCommands.SetExternalVentValveOpenedRatio(bool isControlledByHost, float openedRatio)
        {
            // isControlledByHost is ignored; only the ratio, clamped by SetExternalVent, reaches
            // the board.
            return this.SetExternalVent(openedRatio);
        }

        bool IControlCommands.SetFixedATMPV_kPa_Abs(float value_kPa_Abs)
        {
            return this.SetFixedATMPV_kPa_Abs(value_kPa_Abs);
        }

        #endregion region [--- IFaceControlCommands ---]
    }
}
