/*
 * Handles electrical-unit requests arriving over the NNG reply service. Each handler decodes a
 * typed model from the incoming message, finds the connected device whose UsbDeviceID matches the
 * request, sends device commands, and wraps the outcome in a reply model. InitHandler_Electrical
 * binds the method names to these handlers, so it has to run before such requests can be
 * dispatched. Measurement-item handlers go through ElectricalConfigHelper, which both resolves a
 * category to an item and config and records the category last applied. Calibration handlers map
 * channels 1 to 3 to fixed ranges (1 V, 10 V, 22 mA) and to the CH1 to CH3 data slots, and reply
 * empty or false when the device or channel is unknown.
 */
using IXVOTRA.BLL.Electrical.Enums;
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using Obdalio.Message.NNG.CommMsg;
using static Obdalio.Message.NNG.CommMsg.NngCommMsg;

namespace IXVOTRA.BLL.NngService
{
    partial class RepMgr
    {
        /// <summary>
        /// Binds each MethodName to its handler on RepService. GetElectricalCalibrationChannels is
        /// served by GetElectricalCalibrationChannelInfos, so trace that request by handler name
        /// rather than method name.
        /// </summary>
        static void InitHandler_Electrical()
        {
            RepService.RegisterMessageHandler(MethodName.SetElectricalMeasurementItem, SetElectricalMeasurementItem);
            RepService.RegisterMessageHandler(MethodName.SetElectricalZero, SetElectricalZero);
            RepService.RegisterMessageHandler(MethodName.SetElectricalCancelZero, SetElectricalCancelZero);

            RepService.RegisterMessageHandler(MethodName.GetElectricalCalibrationChannels, GetElectricalCalibrationChannelInfos);
            RepService.RegisterMessageHandler(MethodName.ClearElectricalCalibrationData, ClearElectricalCalibrationData);
            RepService.RegisterMessageHandler(MethodName.GetElectricalHistoricalCalibrationData, GetElectricalHistoricalCalibrationData);
            RepService.RegisterMessageHandler(MethodName.GetElectricalCalibrationPoints, GetElectricalCalibrationPoints);
            RepService.RegisterMessageHandler(MethodName.WriteElectricalCalibrationData, WriteElectricalCalibrationData);

            RepService.RegisterMessageHandler(MethodName.SetElectricalDigitals, SetElectricalDigitals);
            RepService.RegisterMessageHandler(MethodName.GetElectricalInfo, GetElectricalInfo);
        }

        /// <summary>
        /// Returns serial number, model and firmware and hardware version text for the device named
        /// by the request's StringValue. When no device matches, or GetElectricals yields null, the
        /// reply is a default NngEletricalInfo with nothing filled in.
        /// </summary>
        static NngEletricalInfo GetElectricalInfo(NngCommMsg msg)
        {
            NngStringModel para = msg.GetNngModel<NngStringModel>();
            var electricals = ServiceManager.ElectricalManager.GetElectricals();
            // FirstOrDefault means that if two devices reported the same UsbDeviceID, only the
            // first in the manager's list would be answered.
            var electrical = electricals?.FirstOrDefault(o => o.UsbDeviceID == para.StringValue);

            var info = new NngEletricalInfo();
            // Fields are copied only after a match, so a miss still sends a well-formed but empty
            // model rather than null.
            if (electrical is not null)
            {
                info = new NngEletricalInfo
                {
                    SN = electrical.SN,
                    Model = electrical!.Model,
                    FirmwareVersion = electrical.FirmwareVersion.Text,
                    HardwareVersion = electrical.HardwareVersion.Text
                };
            }
            return info;
        }

        /// <summary>
        /// 设置测量通道
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        static NngBooleanModel SetElectricalMeasurementItem(NngCommMsg msg)
        {
            // success stays false unless every step succeeds: the device is found, the category
            // resolves to an item and config, and the device accepts them.
            bool success = false;
            NngElectricalMeasureItem para = msg.GetNngModel<NngElectricalMeasureItem>();
            var electricals = ServiceManager.ElectricalManager.GetElectricals();
            var electrical = electricals?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
            if (electrical is not null)
            {
                if (ElectricalConfigHelper.GetMeasurementItemAndConfigInfo(para.Category, out var item, out var config))
                {
                    if (electrical.Commands.SetMeasurementItem(item, config))
                    {
                        success = true;
                        // The category is recorded only after the device accepts the item, so the
                        // helper's stored category follows what was actually applied.
                        ElectricalConfigHelper.SetElectricalCategory(para.Category);
                    }
                }
            }
            return new NngBooleanModel(success);
        }
        /// <summary>
        /// Turns zero compensation on, first switching the device to the requested category if its
        /// live data reports a different one.
        /// </summary>
        static NngBooleanModel SetElectricalZero(NngCommMsg msg)
        {
            bool success = false;
            NngElectricalMeasureItem para = msg.GetNngModel<NngElectricalMeasureItem>();
            var electricals = ServiceManager.ElectricalManager.GetElectricals();
            var electrical = electricals?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
            if (electrical is not null)
            {
                // Comparing with Livedata.Category avoids resending the measurement item when the
                // device is already on it. If a switch is needed and either resolving or applying
                // fails, the handler returns false without touching zero.
                if (para.Category != electrical.Livedata.Category)
                {
                    if (ElectricalConfigHelper.GetMeasurementItemAndConfigInfo(para.Category, out var item, out var config))
                    {
                        if (electrical.Commands.SetMeasurementItem(item, config))
                        {
                            ElectricalConfigHelper.SetElectricalCategory(para.Category);
                        }
                        else
                        {
                            return new NngBooleanModel(false);
                        }
                    }
                    else
                    {
                        return new NngBooleanModel(false);
                    }
                }
                // SetZero(true) enables zero compensation, and the reply carries its result
                // directly.
                success = electrical.Commands.SetZero(true);
            }
            return new NngBooleanModel(success);
        }
        /// <summary>
        /// Counterpart of SetElectricalZero that calls SetZero(false) to cancel compensation,
        /// followed by extra steps for the 4-20 mA category.
        /// </summary>
        static NngBooleanModel SetElectricalCancelZero(NngCommMsg msg)
        {
            bool success = false;
            NngElectricalMeasureItem para = msg.GetNngModel<NngElectricalMeasureItem>();
            var electricals = ServiceManager.ElectricalManager.GetElectricals();
            var electrical = electricals?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
            if (electrical is not null)
            {
                // Same category guard as in SetElectricalZero: a failed switch returns false
                // before any zero command is sent.
                if (para.Category != electrical.Livedata.Category)
                {
                    if (ElectricalConfigHelper.GetMeasurementItemAndConfigInfo(para.Category, out var item, out var config))
                    {
                        if (electrical.Commands.SetMeasurementItem(item, config))
                        {
                            ElectricalConfigHelper.SetElectricalCategory(para.Category);
                        }
                        else
                        {
                            return new NngBooleanModel(false);
                        }
                    }
                    else
                    {
                        return new NngBooleanModel(false);
                    }
                }
                success = electrical.Commands.SetZero(false);

                // The follow-up sequence runs only after a successful cancel and never changes
                // success, so its own failures do not reach the reply.
                if (success)
                {
                    // 取消零点补偿后，数据会出现闪烁现象，需要重新设置一下通道
                    if (para.Category == ElectricalCategory._4_20mA)
                    {
                        // For 4-20 mA the item is bounced through 0-20 mA, where zero is cancelled
                        // a second time, and then the 4-20 mA item is applied again.
                        var oldCategory = ElectricalCategory._0_20mA;
                        if (ElectricalConfigHelper.GetMeasurementItemAndConfigInfo(oldCategory, out var oldItem, out var oldConfig))
                        {
                            if (electrical.Commands.SetMeasurementItem(oldItem, oldConfig))
                            {
                                // The helper records para.Category (4-20 mA), not 0-20 mA, so the
                                // stored category stays on the requested one throughout the
                                // bounce.
                                ElectricalConfigHelper.SetElectricalCategory(para.Category);

                                // 再次取消零点补偿
                                electrical.Commands.SetZero(false);
                            }
                        }
                        // Restoring 4-20 mA is attempted even if the 0-20 mA step failed, so the
                        // device ends on the requested item whenever this last call succeeds.
                        if (ElectricalConfigHelper.GetMeasurementItemAndConfigInfo(para.Category, out var item, out var config))
                        {
                            if (electrical.Commands.SetMeasurementItem(item, config))
                            {
                                ElectricalConfigHelper.SetElectricalCategory(para.Category);
                            }
                        }
                    }
                }
            }
            return new NngBooleanModel(success);
        }
        /// <summary>
        /// Describes the three calibration channels for the device named by StringValue. Without a
        /// match the reply has no device ID and no channel list.
        /// </summary>
        static NngElectricalCalibrationChannelInfos GetElectricalCalibrationChannelInfos(NngCommMsg msg)
        {
            NngStringModel para = msg.GetNngModel<NngStringModel>();
            NngElectricalCalibrationChannelInfos info = new NngElectricalCalibrationChannelInfos();
            var electrical = ServiceManager.ElectricalManager?.GetElectricals()?.FirstOrDefault(o => o.UsbDeviceID == para.StringValue);
            if (electrical is not null)
            {
                info.ElectricalUsbDeviceID = electrical.UsbDeviceID;
                // Flags firmware older than V1.0.5.9. If FirmwareVersion is null, the lifted
                // comparison yields null, and null < 0 is false, so the flag stays false.
                info.CalibrationRequiresCancelZero = electrical?.FirmwareVersion?.CompareTo(new Obdalio.Core.XVersion("V1.0.5.9")) < 0; // 旧版本需要取消零点补偿
                // Each descriptor pairs a channel with its category, label and range from 0 to
                // full scale: 0 to 1 V, 0 to 10 V and 0 to 22 mA. The trailing 6 fills the slot
                // that GetElectricalCalibrationPoints takes from the user config's Digitals
                // values.
                info.Channels = new List<NngElectricalCalibrationChannel>
                {
                    new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel1, ElectricalCategory._1_5V, "1V", 0, 1, Obdalio.Core.ElectricUnit.V, 6),
                    new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel2, ElectricalCategory._0_10V, "10V", 0, 10, Obdalio.Core.ElectricUnit.V, 6),
                    new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel3, ElectricalCategory._4_20mA, "22mA",0, 22, Obdalio.Core.ElectricUnit.mA, 6)
                };
            }
            return info;
        }
        /// <summary>
        /// Erases one channel's stored calibration for the requested role. An unknown device or
        /// channel type returns false without sending a command.
        /// </summary>
        static NngBooleanModel ClearElectricalCalibrationData(NngCommMsg msg)
        {
            bool success = false;
            NngElectricalCalibrationParameter para = msg.GetNngModel<NngElectricalCalibrationParameter>();
            var electrical = ServiceManager.ElectricalManager?.GetElectricals()?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
            if (electrical is not null)
            {
                // The StandardInstrument role selects the SI data set, and any other role falls
                // through to User data.
                CalibrationDataType dataType = para.Role == NngCalibrationRole.StandardInstrument ? CalibrationDataType.SI : CalibrationDataType.User;
                CalibrationItem item;
                // Channel1 to Channel3 map one-to-one to CH1 to CH3, and any other value returns
                // early.
                if (para.ChannelType == ElectricalCalibrationChannelType.Channel1)
                {
                    item = CalibrationItem.CH1;
                }
                else if (para.ChannelType == ElectricalCalibrationChannelType.Channel2)
                {
                    item = CalibrationItem.CH2;
                }
                else if (para.ChannelType == ElectricalCalibrationChannelType.Channel3)
                {
                    item = CalibrationItem.CH3;
                }
                else
                {
                    return new NngBooleanModel(success);
                }
                success = electrical.Commands.ClearCalibrationData(item, dataType);
            }
            return new NngBooleanModel(success);
        }

        /// <summary>
        /// Reads back one channel's stored calibration and turns it into reply points. It attaches
        /// the same channel descriptor that GetElectricalCalibrationChannelInfos lists.
        /// </summary>
        static NngElectricalHistoricalCalibrationData GetElectricalHistoricalCalibrationData(NngCommMsg msg)
        {
            NngElectricalCalibrationParameter para = msg.GetNngModel<NngElectricalCalibrationParameter>();
            var calibrationData = new NngElectricalHistoricalCalibrationData();

            var electrical = ServiceManager.ElectricalManager?.GetElectricals()?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
            if (electrical is not null)
            {
                CalibrationDataType type = para.Role == NngCalibrationRole.StandardInstrument ? CalibrationDataType.SI : CalibrationDataType.User;
                CalibrationItem item;
                if (para.ChannelType == ElectricalCalibrationChannelType.Channel1)
                {
                    item = CalibrationItem.CH1;
                    calibrationData.Channel = new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel1, ElectricalCategory._1_5V, "1V", 0, 1, Obdalio.Core.ElectricUnit.V, 6);
                }
                else if (para.ChannelType == ElectricalCalibrationChannelType.Channel2)
                {
                    item = CalibrationItem.CH2;
                    calibrationData.Channel = new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel2, ElectricalCategory._0_10V, "10V", 0, 10, Obdalio.Core.ElectricUnit.V, 6);
                }
                else if (para.ChannelType == ElectricalCalibrationChannelType.Channel3)
                {
                    item = CalibrationItem.CH3;
                    calibrationData.Channel = new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel3, ElectricalCategory._4_20mA, "22mA", 0, 22, Obdalio.Core.ElectricUnit.mA, 6);
                }
                else
                {
                    // An unknown channel returns a fresh empty model, so ElectricalUsbDeviceID is
                    // left unset here, unlike when data is merely absent.
                    return new NngElectricalHistoricalCalibrationData();
                }
                // Data counts only if the read succeeds, the stored type is not None and matches
                // the requested role, and there is at least one point. Otherwise
                // HasCalibrationData stays false.
                if (electrical.Commands.GetCalibrationData(item, type, out var data))
                {
                    if (data.DataType != CalibrationDataType.None && data.DataType == type && data.PointNumber > 0)
                    {
                        calibrationData.HasCalibrationData = true;
                        // The date is sent as text in year-month-day order with a four-digit year,
                        // not as a date value.
                        calibrationData.CalibrationDateTime = data.Date.ToString("yyyy-MM-dd");
                        calibrationData.Points = new List<NngElectricalHistoricalCalibrationPoint>();
                        for (int i = 0; i < data.PointNumber; i++)
                        {
                            // The length check repeats on each pass. If Actuals is null, or either
                            // list holds fewer than PointNumber entries, every pass is skipped, so
                            // Points stays empty while HasCalibrationData is already true.
                            if (data.Actuals?.Count >= data.PointNumber && data.Points.Count >= data.PointNumber)
                            {
                                // Channel 3 values are multiplied by 1000 before sending: a stored
                                // 0.02 goes out as 20, on the scale of the channel's mA unit.
                                if (para.ChannelType == ElectricalCalibrationChannelType.Channel3)
                                {
                                    calibrationData.Points.Add(new NngElectricalHistoricalCalibrationPoint
                                    {
                                        StandardValue = data.Points[i] * 1000,
                                        RealValue = data.Actuals[i] * 1000
                                    });
                                }
                                else
                                {
                                    calibrationData.Points.Add(new NngElectricalHistoricalCalibrationPoint
                                    {
                                        StandardValue = data.Points[i],
                                        RealValue = data.Actuals[i]
                                    });
                                }
                            }

                        }
                    }
                }

                // Set whenever the device exists and the channel is known, whether or not
                // calibration data was found.
                calibrationData.ElectricalUsbDeviceID = electrical.UsbDeviceID;
            }
            return calibrationData;
        }

        /// <summary>
        /// 获取电子测量单元的目标校准点
        /// </summary>
        static NngElectricalCalibrationPoints GetElectricalCalibrationPoints(NngCommMsg msg)
        {
            NngElectricalCalibrationParameter para = msg.GetNngModel<NngElectricalCalibrationParameter>();
            var points = new NngElectricalCalibrationPoints();

            var electrical = ServiceManager.ElectricalManager?.GetElectricals()?.FirstOrDefault(o => o.UsbDeviceID == para.ElectricalUsbDeviceID);
            // The config is read before the device check, so it is fetched even when the request
            // ends with an empty model.
            var config = ConfigCenter.UserConfigManager.GetElectricalConfig();
            if (electrical is not null)
            {
                if (para.ChannelType == ElectricalCalibrationChannelType.Channel1)
                {
                    points.Channel = new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel1, ElectricalCategory._1_5V, "1V", 0, 1, Obdalio.Core.ElectricUnit.V, config.Digitals_1V);
                    // All three channels share the same 0.1 check factors; only the channel
                    // descriptor and the point list differ.
                    points.CheckRealFactor = 0.1;
                    points.CheckStandardFactor = 0.1;
                    // The 1 V and 10 V channels each target just zero and full scale.
                    points.Points = new List<double> { 0, 1 };
                }
                else if (para.ChannelType == ElectricalCalibrationChannelType.Channel2)
                {
                    points.Channel = new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel2, ElectricalCategory._0_10V, "10V", 0, 10, Obdalio.Core.ElectricUnit.V, config.Digitals_10V);
                    points.CheckRealFactor = 0.1;
                    points.CheckStandardFactor = 0.1;
                    points.Points = new List<double> { 0, 10 };
                }
                else if (para.ChannelType == ElectricalCalibrationChannelType.Channel3)
                {
                    points.Channel = new NngElectricalCalibrationChannel(ElectricalCalibrationChannelType.Channel3, ElectricalCategory._4_20mA, "22mA", 0, 22, Obdalio.Core.ElectricUnit.mA, config.Digitals_22mA);
                    points.CheckRealFactor = 0.1;
                    points.CheckStandardFactor = 0.1;
                    // The 22 mA channel uses three points, -20, 0 and 20, which makes it the only
                    // one with a negative target and a middle point.
                    points.Points = new List<double> { -20, 0, 20 };
                }
                else
                {
                    // An unknown channel returns an empty model with no device ID, the same shape
                    // as the reply for an unknown device.
                    return new NngElectricalCalibrationPoints();
                }

                // The device ID is attached last, only after a known channel has filled the model.
                points.ElectricalUsbDeviceID = electrical.UsbDeviceID;
            }
            return points;
        }
    }
}
