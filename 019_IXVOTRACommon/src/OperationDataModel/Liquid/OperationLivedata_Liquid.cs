/*
 * Defines the protobuf-serialized live status snapshot of a liquid pressure controller and its
 * optional nested blocks: settings, raw calibration readings, rail voltages, board temperature,
 * actuator currents, control-loop outputs and a control data record with a receive time. The types
 * share names with the gas-controller types but sit in the Liquid namespace. Their tag numbers
 * differ (Pressure and Target are tags 8 and 9 here), so the two contracts cannot decode each
 * other's bytes. Each class only carries data. The top-level ToString walks the scalar fields,
 * then appends each nested block's own ToString when that block is present.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Text;
using Obdalio.Core;

namespace IXVOTRA.Common.OperationDataModel.Liquid
{
    /// <summary>
    /// 运行时功能数据业务类 - 液体控制器的运行状态数据
    /// </summary>
    [ProtoBuf.ProtoContract]

    public class OperationLivedata_Liquid
    {
        /// <summary>
        /// 设备工作模式：空闲0 控压1  排空2  扩增3 诊断4
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public byte LiveDataType { get; set; }

        /// <summary>
        /// 控制请求状态（0 无操作 1:控压 2:排空 3:扩增 4:内部阀门操作三秒有效）
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public byte CtrlStatus { get; set; }
        /// <summary>
        ///  当前执行进度（0~100的百分比）
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public byte CtrlExecutingProgress { get; set; }

        /// <summary>
        /// 当前控制模块
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public byte ctrlModule { get; set; }
        /// <summary>
        /// 压力模块状态
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public byte ModulesStatus { get; set; }

        /// <summary>   /// 活塞模块当前压力值
        [ProtoBuf.ProtoMember(6)]
        public float CurrentCtrlModulePressureRaw { get; set; }

        /// <summary>
        /// 正在控制的压力类型 大气压 or 绝对（810）
        /// </summary>
        [ProtoBuf.ProtoMember(7)]
        public byte CtrllingPressureType { get; set; }

        /// <summary>   /// 实际压力值
        [ProtoBuf.ProtoMember(8)]
        public float Pressure { get; set; }

        /// <summary>   /// 目标压力值""
        [ProtoBuf.ProtoMember(9)]
        public float Target { get; set; }

        /// <summary>/// PIN传感器压力值
        [ProtoBuf.ProtoMember(10)]
        public float PumpSourcePressure { get; set; }
        /// <summary>
        /// PCTL传感器压力值
        /// </summary>
        [ProtoBuf.ProtoMember(11)]
        public float SuperchargeFrontPressure { get; set; }

        /// <summary>
        /// 活塞位置（整数部分+小数部分整数会随着压力值增加而减少0到35mm）
        /// </summary>
        [ProtoBuf.ProtoMember(12)]
        public float PistonPosition { get; set; }

        /// <summary>
        /// PMH外插值PHMH-2
        /// </summary>
        [ProtoBuf.ProtoMember(13)]
        public float IPMH_kPa_InnerPType { get; set; }

        /// <summary>
        /// ExtA 外接模块传感器1压力值
        /// </summary>
        [ProtoBuf.ProtoMember(14)]
        public float ExtAPressure { get; set; }

        /// <summary>
        /// ExtB 外接模块传感器2压力值
        /// </summary>
        [ProtoBuf.ProtoMember(15)]
        public float ExtBPressure { get; set; }

        /// <summary>
        /// 大气0 人为输入的或者是通过传感器获取的 大气压传感器
        /// </summary>
        [ProtoBuf.ProtoMember(16)]
        public float Atmosphere { get; set; }
        /// <summary>
        /// 大气压基准值 (回传数据的时候为：01为人为输入，02为大气压传感器读取的值)
        /// </summary>
        [ProtoBuf.ProtoMember(17)]
        public byte AtmReferenceValue { get; set; }

        /// <summary>
        /// 压力开关状态 压力开关传感器状态byte（2进制：1111 1111（字节表示8位（8通道）））byte_3表示接通状态，byte_0表示未通
        /// </summary>
        [ProtoBuf.ProtoMember(18)]
        public byte SwitchByte { get; set; }

        /// <summary>
        /// 压力开关值
        /// </summary>
        [ProtoBuf.ProtoMember(19)]
        public float SwitchActionValue { get; set; }


        /// <summary>
        /// 外部Vent阀开度
        /// </summary>
        [ProtoBuf.ProtoMember(20)]
        public float ExternalVentValveOpendRatio { get; set; }


        /// <summary>
        /// 扩增器专属数据
        /// </summary>
        [ProtoBuf.ProtoMember(21)]
        public byte ExpanderInfo { get; set; }


        /// <summary>
        /// 扩增器专属数据
        /// </summary>
        [ProtoBuf.ProtoMember(22)]
        public byte ExpanderStep { get; set; }


        /// <summary>
        /// 故障信息
        /// </summary>
        [ProtoBuf.ProtoMember(23)]
        public string? Exception { get; set; }

        /// <summary>
        /// 配置数据
        /// </summary>
        [ProtoBuf.ProtoMember(24)]
        public OperationSetting? Setting { get; set; }

        /// <summary>
        /// 控制器校准AD数据
        /// </summary>
        [ProtoBuf.ProtoMember(25)]
        public OperationCalibrationLiveData? Calibration { get; set; }

        /// <summary>
        /// 控制器电压ad数据
        /// </summary>
        [ProtoBuf.ProtoMember(26)]
        public OperationVoltageLiveData? Voltage { get; set; }

        /// <summary>
        /// 控制器温度ad数据
        /// </summary>
        [ProtoBuf.ProtoMember(27)]
        public OperationTemperatureLiveData? Temperature { get; set; }

        /// <summary>
        /// 控制器电流ad数据
        /// </summary>
        [ProtoBuf.ProtoMember(28)]
        public OperationCurrentLiveData? Current { get; set; }

        /// <summary>
        /// 控制器控制信息数据
        /// </summary>
        [ProtoBuf.ProtoMember(29)]
        public OperationCtrlInformationLiveData? CtrlInformation { get; set; }

        /// <summary>
        /// 控制策略信息数据
        /// </summary>
        [ProtoBuf.ProtoMember(30)]
        public OperationCtrlDataInfoLiveData? CtrlDataInfo { get; set; }


        /// <summary>
        /// Pressures get a kPa suffix and the piston position gets mm, but every value is printed
        /// as received. The suffix is only a label, and no conversion happens here.
        /// </summary>
        public override string ToString()
        {
            // One StringBuilder collects all of the roughly thirty segments, so no intermediate
            // string is created per append.
            StringBuilder sb = new StringBuilder();
            sb.Append($"模式:{LiveDataType},");
            // Enum casts print a member name for defined codes and the bare number otherwise, so
            // unknown controller states still appear.
            sb.Append($"控制状态:{(ControllerRunningStatus)CtrlStatus},");
            sb.Append($"进度:{CtrlExecutingProgress},");
            sb.Append($"控制模块:{ctrlModule},");

            sb.Append($"模块状态:{ModulesStatus},");
            // The raw module pressure gets the same kPa suffix as the processed readings, although
            // it is printed exactly as received.
            sb.Append($"当前模块压力值原始值:{CurrentCtrlModulePressureRaw}kPa,");
            sb.Append($"压力类型:{(PressureType)CtrllingPressureType},");
            sb.Append($"实际压力:{Pressure}kPa,");
            sb.Append($"目标值:{Target}kPa,");

            sb.Append($"Pin:{PumpSourcePressure}kPa,");
            sb.Append($"pctl:{SuperchargeFrontPressure}kPa,");
            sb.Append($"活塞位置:{PistonPosition}mm,");
            sb.Append($"PMH:{IPMH_kPa_InnerPType}kPa,");
            sb.Append($"ExtA:{ExtAPressure}kPa,");

            sb.Append($"ExtB:{ExtBPressure}kPa,");
            sb.Append($"Atm:{Atmosphere}kPa,");
            // AtmReferenceValue and the switch byte print as plain decimal numbers, so a switch
            // mask of binary 0000 0011 shows as 3.
            sb.Append($"大气压数据源:{AtmReferenceValue},");
            sb.Append($"压力开关状态:{SwitchByte},");
            sb.Append($"开关切换值:{SwitchActionValue},");


            sb.Append($"外部 Vent 阀:{ExternalVentValveOpendRatio},");

            sb.Append($"扩增器信息:{ExpanderInfo},");
            // The two expander bytes are likewise printed as plain numbers, with no decoding.
            sb.Append($"扩增器步骤:{ExpanderStep},");

            // A null fault string becomes empty text in the interpolation.
            sb.Append($"故障码:{Exception},");


            // Nested blocks follow in the order calibration, voltage, temperature, current,
            // control information, control data, settings. Settings (tag 24) comes last, and each
            // null block is skipped without a placeholder.
            if (Calibration != null)
            {
                sb.Append($" 校准数据 {Calibration.ToString()}");
            }

            if (Voltage != null)
            {
                sb.Append($" 电压数据 {Voltage.ToString()}");
            }
            if (Temperature != null)
            {
                sb.Append($" 温度数据 {Temperature.ToString()}");
            }

            if (Current != null)
            {
                sb.Append($" 电流信息 {Current.ToString()}");
            }

            if (CtrlInformation != null)
            {
                sb.Append($" 控制信息 {CtrlInformation.ToString()}");
            }
            if (CtrlDataInfo != null)
            {
                // This segment starts without the leading space the other block segments carry, so
                // its text follows the previous block directly.
                sb.Append($"数据信息{CtrlDataInfo.ToString()}");
            }
            if (Setting != null)
            {
                sb.Append($" 配置数据 {Setting.ToString()}");
            }
            return sb.ToString();
        }
    }




    /// <summary>
    /// Liquid-side settings hold only the range, pressure-type and rate fields in six tags. The
    /// vent rate type sits at tag 5 here, whereas the gas layout puts it at tag 10.
    /// </summary>
    [ProtoBuf.ProtoContract]

    public class OperationSetting
    {
        /// <summary>
        /// 量程选择模式 03自动，04强制大量程   05强制小量程
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public byte RangeSelectionMode { get; set; }

        /// <summary>
        /// 控制压力类型 03 绝对 04 大气压
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public byte PressureType { get; set; }
        /// <summary>
        /// 控压速率类型:03自动，04 定值 05关闭 06不调整 81-段压力使能
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public byte SlewRateType { get; set; }
        /// <summary>
        /// 控压速率 
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public double SlewRatekPaPerSeconds { get; set; }
        /// <summary>
        /// 排空速率类型:03自动，04 定值 05关闭 06不调整 81-段压力使能
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public byte VentSlewRateType { get; set; }
        /// <summary>
        /// 排空速率
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public double VentSlewRatekPaPerSeconds { get; set; }

        public override string ToString()
        {
            // The parenthesised names resolve to the enum types and the operands to the byte
            // properties of the same name. Both rate-type bytes print as raw numbers.
            return ($"量程模式:{(RangeSelectionMode)RangeSelectionMode}," +
                $"压力类型:{(PressureType)PressureType}," +
                $"控压速率类型:{SlewRateType}," +
                $"控压速率:{SlewRatekPaPerSeconds}," +
                $"排空速率类型:{VentSlewRateType}," +
                $"排空速率:{VentSlewRatekPaPerSeconds},");

        }
    }




    /// <summary>
    /// 当前测量的ADC电压值
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationCalibrationLiveData
    {
        /// <summary>
        /// 高量程模块
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float IPMHRaw_kPa { get; set; }

        /// <summary>
        /// 低量程模块
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public float IPMLRaw_kPa { get; set; }

        /// <summary>
        /// PIN传感器原始压力值（0~4000）
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public float PumpSourcePinRaw { get; set; }

        /// <summary>
        /// 电子减压前压力32~3600
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public float SuperchargeFrontPctlRaw { get; set; }

        /// <summary>
        /// 当前大气压raw表示
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public float ATM_Raw_kPa { get; set; }

        /// <summary>
        /// Prints five raw readings, but not in tag order: the atmosphere value (tag 5) comes
        /// third, ahead of Pin and Pctl.
        /// </summary>
        public override string ToString()
        {
            return ($"高量程模块:{IPMHRaw_kPa}," +
                $"低量程模块:{IPMLRaw_kPa}," +
                $"大气压模块:{ATM_Raw_kPa}," +
                $"Pin:{PumpSourcePinRaw}," +
                $"Pctl:{SuperchargeFrontPctlRaw}," +
                $"");
        }


    }
    /// <summary>
    /// Eight rail readings in tags 1 to 8, with no summary on the class. ToString prints them under
    /// shortened or descriptive labels.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationVoltageLiveData
    {
        /// <summary>
        /// 电源电压
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float PowerVoltage { get; set; }

        /// <summary>
        /// 24V
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public float P24V { get; set; }

        /// <summary>
        /// 12V
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public float P12V { get; set; }

        /// <summary>
        /// 7v
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public float P7V { get; set; }

        /// <summary>
        /// 内部模块+5V
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public float P5VForCtrlingModule { get; set; }

        /// <summary>
        /// 外部+7V电压
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public float P7VForExtModule { get; set; }

        /// <summary>
        /// //5V电压
        /// </summary>
        [ProtoBuf.ProtoMember(7)]
        public float P5V { get; set; }

        /// <summary>
        /// 光栅尺5
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public float Grating5V { get; set; }
        public override string ToString()
        {
            // Each reading prints as the received float with no unit, and a comma follows the last
            // one too.
            return ($"电源电压:{PowerVoltage}," +
                $"D24V :{P24V}," +
                $"D12V :{P12V}," +
                $"D7V:{P7V}," +
                $"内部模块+5V:{P5VForCtrlingModule}," +
                $"外部+7V:{P7VForExtModule}," +
                $"5V :{P5V}," +
                $"光栅尺5V:{Grating5V},");
        }

    }


    /// <summary>
    ///当前温度原始AD数值
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationTemperatureLiveData
    {
        /// <summary>
        /// //控制版温度
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float CtrlBoardTemperature { get; set; }

        public override string ToString()
        {
            // A single field, still followed by a trailing comma like the other block texts.
            return ($"控制版温度:{CtrlBoardTemperature},");
        }
    }

    /// <summary>
    /// 当前执行器的电流AD数据
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationCurrentLiveData
    {
        /// <summary>
        /// 预压泵--圆孔阀
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float PumpCurrent { get; set; }

        /// <summary>
        /// 隔离阀
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public float IsolationValveCurrent { get; set; }

        /// <summary>
        /// 减压阀短孔阀
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public float LinValveCurrent { get; set; }

        /// <summary>
        ///减压阀小孔阀
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public float LoutValveCurrent { get; set; }

        /// <summary>
        /// 增压阀短孔阀
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public float HinValveCurrent { get; set; }

        /// <summary>
        /// 增压阀小孔阀
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public float HoutValveCurrent { get; set; }

        /// <summary>
        /// Each current gets an A suffix. The four valve currents are labelled VinL, VoutL, VinH
        /// and VoutH, so LinValveCurrent appears as VinL.
        /// </summary>
        public override string ToString()
        {
            return ($"预压泵:{PumpCurrent}A," +
                $"隔离阀:{IsolationValveCurrent}A," +
                $"VinL:{LinValveCurrent}A," +
                $"VoutL:{LoutValveCurrent}A," +
                $"VinH:{HinValveCurrent}A,VoutH:{HoutValveCurrent}A,");
        }
    }




    /// <summary>
    /// 当前控制器控制值ad数据
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationCtrlInformationLiveData
    {
        /// <summary>
        /// 控压自己计算的PML压力
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float ControlPMLPressure { get; set; }

        /// <summary>
        /// 控压自己计算的PMH压力
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public float ControlPMHPressure { get; set; }

        /// <summary>
        /// 开关阀状态byte[0]为开关阀  1开、0关
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public byte OpenCloseValves { get; set; }
        /// <summary>
        /// 进入压力控制算法后的给出VinL指令
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public float ControlValveVinL { get; set; }

        /// <summary>
        ///进入压力控制算法后的给出VoutL指令
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public float ControlValveVoutL { get; set; }

        /// <summary>
        /// 进入压力控制算法后的给出VinH指令
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public float ControlValveVinH { get; set; }
        /// <summary>
        /// 进入压力控制算法后的给出VoutH指令
        /// </summary>
        [ProtoBuf.ProtoMember(7)]
        public float ControlValveVoutH { get; set; }

        /// <summary>
        /// 泵源控输出值
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public float PumpSourceOutput { get; set; }

        /// <summary>
        /// 进入压力控制算法后的给出活塞运动指令执行后的活塞位置
        /// </summary>
        [ProtoBuf.ProtoMember(9)]
        public float PistonOutput { get; set; }

        /// <summary>
        /// 泵转速
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        public float PumpSpeed { get; set; }

        /// <summary>
        /// 活塞的目标电机转速
        /// </summary>
        [ProtoBuf.ProtoMember(11)]
        public float PistonSpeed { get; set; }

        /// <summary>
        /// Unlike most ToString methods in these files, the segments have no separators. PML 1.5
        /// and PMH 2 produce "PML:1.5kPaPMH:2kPa", and the next label follows straight on.
        /// </summary>
        public override string ToString()
        {
            var s = "";
            s += $"PML:{ControlPMLPressure}kPa";
            s += $"PMH:{ControlPMHPressure}kPa";
            s += $"开关阀:{OpenCloseValves}";
            s += $"VinL:{ControlValveVinL}";
            s += $"VoutL:{ControlValveVoutL}";
            s += $"VinH:{ControlValveVinH}";
            s += $"VoutH:{ControlValveVoutH}";
            s += $"泵源控输出:{PumpSourceOutput}";
            // PistonOutput prints under the rotation-control-output label, and both speeds carry
            // an rpm label.
            s += $"旋转控制输出:{PistonOutput}";
            s += $"泵转速 rpm:{PumpSpeed}";
            s += $"活塞转速rpm:{PistonSpeed}";
            return s;
        }
    }



    /// <summary>
    /// A control data record without summaries. It mirrors the pressure, valve and pump fields of
    /// OperationCtrlInformationLiveData, adds Pin, a count, a receive-time string and free text,
    /// and has no piston fields.
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationCtrlDataInfoLiveData
    {
        [ProtoBuf.ProtoMember(1)]
        public float PML { get; set; }
        [ProtoBuf.ProtoMember(2)]
        public float PMH { get; set; }

        /// <summary>
        /// Pin takes tag 3, which moves the valve and pump fields one tag later than in
        /// OperationCtrlInformationLiveData, so the two classes are not interchangeable on the
        /// wire.
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public float Pin { get; set; }

        [ProtoBuf.ProtoMember(4)]
        public byte SwitchValve { get; set; }

        [ProtoBuf.ProtoMember(5)]
        public float VinL { get; set; }
        [ProtoBuf.ProtoMember(6)]
        public float VoutL { get; set; }

        [ProtoBuf.ProtoMember(7)]
        public float VinH { get; set; }
        [ProtoBuf.ProtoMember(8)]
        public float VoutH { get; set; }

        [ProtoBuf.ProtoMember(9)]
        public float PumpSourceOutput { get; set; }


        /// <summary>
        /// PumpSpeed keeps tag 10 in both classes, but tag 11 is DataCount here and PistonSpeed in
        /// the information class.
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        public float PumpSpeed { get; set; }


        /// <summary>
        /// A byte, so the count ranges from 0 to 255.
        /// </summary>
        [ProtoBuf.ProtoMember(11)]
        public byte DataCount { get; set; }

        /// <summary>
        /// 收到控制数据的时间
        /// </summary>
        [ProtoBuf.ProtoMember(12)]
        public string ReceivedTime { get; set; }
        /// <summary>
        /// When ReceivedTime or DataInfo is null, ToString prints it as empty text.
        /// </summary>
        [ProtoBuf.ProtoMember(13)]
        public string? DataInfo { get; set; }

        /// <summary>
        /// Uses the same unseparated format as the control information line. SwitchValve and
        /// DataCount print as plain numbers.
        /// </summary>
        public override string ToString()
        {
            var s = "";
            s += $"PML:{PML}kPa";
            s += $"PMH:{PMH}kPa";
            s += $"Pin:{Pin}kPa";
            s += $"开关阀:{SwitchValve}";
            s += $"VinL:{VinL}";
            s += $"VoutL:{VoutL}";
            s += $"VinH:{VinH}";
            s += $"VoutH:{VoutH}";
            s += $"泵源控输出:{PumpSourceOutput}";

            s += $"泵转速 rpm:{PumpSpeed}";

            // The count, receive time and free text close the line, so the record's timing and
            // text always come at its end.
            s += $"数据总数:{DataCount}";
            s += $"接收时间:{ReceivedTime}";
            s += $"数据内容:{DataInfo}";

            return s;
        }

    }






}
