/*
 * Client-side wrappers for electrical-module operations. Each static method packs its arguments
 * into a request model and sends it with ReqClient.SendAndReceive under a MethodName key, using
 * JSON. Setter-style calls pass the reply to ReqClient.AnalyzeBooleanMsg to get a bool. Query
 * calls turn the reply into a typed model with GetNngModel. The methods keep no state and call
 * none of each other, so they can be used in any order; a module is addressed by its USB device ID
 * string, and the calibration calls add a role and a channel type.
 */
using IXVOTRA.NngClient.Model;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.Electrical;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.Common.Enum;
using Obdalio.Message.NNG;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Message.NNG.Serialization;
using Obdalio.Log;

namespace IXVOTRA.NngClient.API
{
    /// <summary>
    /// Non-static class whose members are all static. Each method returns only after SendAndReceive
    /// hands back the reply, so every call is one full request/reply round trip.
    /// </summary>
    public class ElectricalAPI
    {
        /// <summary>
        /// 设置某个USB设备（模块）需要测量的数据类型
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool SetElectricalMeasurementItem(string usbDeviceID, ElectricalCategory category)
        {
            // The same NngElectricalMeasureItem shape is used by set-item, zero and cancel-zero
            // below. Only the MethodName differs, so the receiver tells the three actions apart by
            // method key alone.
            NngElectricalMeasureItem item = new NngElectricalMeasureItem();
            item.ElectricalUsbDeviceID = usbDeviceID;
            item.Category = category;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetElectricalMeasurementItem,
                item, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 让某个α设备(模块)实体测量的值置零漂
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool SetElectricalZero(string usbDeviceID, ElectricalCategory category)
        {
            // Identical payload to SetElectricalMeasurementItem; only the SetElectricalZero key
            // makes this a zeroing request.
            NngElectricalMeasureItem item = new NngElectricalMeasureItem();
            item.ElectricalUsbDeviceID = usbDeviceID;
            item.Category = category;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetElectricalZero,
                item, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 取消某个α设备(模块)实体测量的值置零漂
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        public static bool SetElectricalCancelZero(string usbDeviceID, ElectricalCategory category)
        {
            // Identical payload again; the SetElectricalCancelZero key is the only thing
            // separating it from SetElectricalZero.
            NngElectricalMeasureItem item = new NngElectricalMeasureItem();
            item.ElectricalUsbDeviceID = usbDeviceID;
            item.Category = category;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetElectricalCancelZero,
                item, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取模块的校准通道信息
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <returns></returns>
        public static NngElectricalCalibrationChannelInfos? GetElectricalCalibrationChannelInfos(string usbDeviceID)
        {
            NngStringModel model = new NngStringModel(usbDeviceID);
            // The wire method is GetElectricalCalibrationChannels, not
            // GetElectricalCalibrationChannelInfos, so the two names must not be assumed to match
            // when tracing requests.
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetElectricalCalibrationChannels,
                model, SerializeType.Json);
            // The ! operator only silences the nullable warning and performs no runtime check. If
            // GetNngModel yields null, the caller still receives null, as the nullable return type
            // allows.
            return msg.GetNngModel<NngElectricalCalibrationChannelInfos>()!;
        }

        /// <summary>
        /// 清除校准点和校准数据
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <param name="role"></param>
        /// <param name="channelType"></param>
        /// <returns></returns>
        public static bool ClearElectricalCalibrationData(string usbDeviceID,
            NngCalibrationRole role, ElectricalCalibrationChannelType channelType)
        {
            // Device ID, role and channel type together name the calibration data being targeted.
            // Clear, history and points calls all use these three fields, so reading data back
            // after a clear needs identical values to address the same set.
            NngElectricalCalibrationParameter parameter = new NngElectricalCalibrationParameter();
            parameter.ElectricalUsbDeviceID = usbDeviceID;
            parameter.ChannelType = channelType;
            parameter.Role = role;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.ClearElectricalCalibrationData,
                parameter, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取历史校准
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <param name="role"></param>
        /// <param name="channelType"></param>
        /// <returns></returns>
        public static NngElectricalHistoricalCalibrationData? GetElectricalHistoricalCalibrationData(string usbDeviceID,
            NngCalibrationRole role, ElectricalCalibrationChannelType channelType)
        {
            NngElectricalCalibrationParameter parameter =
                new NngElectricalCalibrationParameter();
            parameter.ElectricalUsbDeviceID = usbDeviceID;
            parameter.ChannelType = channelType;
            parameter.Role = role;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetElectricalHistoricalCalibrationData,
                parameter, SerializeType.Json);

            // Same nullable-suppression pattern as the other getters; the reply is converted to
            // NngElectricalHistoricalCalibrationData and handed back as is.
            return msg.GetNngModel<NngElectricalHistoricalCalibrationData>()!;
        }

        /// <summary>
        /// 获取实际校准点
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <param name="role"></param>
        /// <param name="channelType"></param>
        /// <returns></returns>
        public static NngElectricalCalibrationPoints? GetElectricalCalibrationPoints(string usbDeviceID,
            NngCalibrationRole role, ElectricalCalibrationChannelType channelType)
        {
            NngElectricalCalibrationParameter parameter =
                new NngElectricalCalibrationParameter();
            parameter.ElectricalUsbDeviceID = usbDeviceID;
            parameter.ChannelType = channelType;
            parameter.Role = role;

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetElectricalCalibrationPoints,
                parameter, SerializeType.Json);

            // Returns GetNngModel's result without the ! used by its neighbours; the runtime
            // behaviour is the same.
            return msg.GetNngModel<NngElectricalCalibrationPoints>();
        }

        /// <summary>
        /// 写入某个α设备(模块)实体的校准点和校准数据
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static bool WriteElectricalCalibrationData(
            NngElectricalWriteCalibrationData data)
        {
            // The caller builds the whole write payload. It is serialized exactly as given, with
            // no local checks on its contents.
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.WriteElectricalCalibrationData, data,
                SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// Carries only a category and a digit count and no USB device ID, so nothing in this
        /// request ties it to one module.
        /// </summary>
        public static bool SetElectricalDigitals(ElectricalCategory category, int digitals)
        {
            NngElectricalDigitals model = new NngElectricalDigitals()
            {
                ElectricalCategory = category,
                Digitals = digitals
            };

            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.SetElectricalDigitals, model, SerializeType.Json);

            return ReqClient.AnalyzeBooleanMsg(msg);
        }

        /// <summary>
        /// 获取某个αα模块(设备)下面的详细的静态信息.
        /// </summary>
        /// <param name="usbDeviceID"></param>
        /// <returns></returns>
        public static NngEletricalInfo? GetElectricalInfo(string usbDeviceID)
        {
            NngStringModel model = new NngStringModel(usbDeviceID);
            // Reuses the single-string wrapper, as GetElectricalCalibrationChannelInfos does, with
            // the device ID as its only content.
            NngCommMsg msg = ReqClient.SendAndReceive(MethodName.GetElectricalInfo, model, SerializeType.Json);

            return msg.GetNngModel<NngEletricalInfo>()!;
        }
    }
}
