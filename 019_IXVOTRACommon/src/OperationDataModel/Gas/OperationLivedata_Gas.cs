/*
 * Defines the protobuf-serialized live status snapshot of a gas pressure controller.
 * OperationLivedata_Gas holds the mode, progress, pressure readings, valve and pump outputs and
 * digital I/O bytes, plus four optional nested blocks for settings, raw calibration readings, rail
 * voltages and temperature. Each class is a plain property bag whose ProtoMember numbers fix the
 * wire layout, so renumbering or reusing a tag breaks decoding of data written with the old
 * numbers. The ToString overrides each build one log line, and the top-level one appends a nested
 * block's text only when that block is present. These types sit in the Gas namespace, apart from
 * the same-named types under Liquid.
 */
using IXVOTRA.Common.Enum;
using Newtonsoft.Json;
using System;
using Obdalio.Core;

namespace IXVOTRA.Common.OperationDataModel.Gas
{
    /// <summary>
    /// 运行时功能数据业务类 - 气体控制器的运行状态数据
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationLivedata_Gas
    {
        /// <summary>
        /// 设备工作模式：空闲0  控压1  排空2  扩增3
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
        /// <summary>
        /// 正在控制的压力类型 绝对 or  表压（00 保压 02吸空 04充正 06充负） 03，04
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public byte CtrllingPressureType { get; set; }

        /// <summary>   /// 压力值
        [ProtoBuf.ProtoMember(7)]
        public float Target { get; set; }

        /// <summary>/// 压力值
        [ProtoBuf.ProtoMember(8)]
        public float Pressure { get; set; }

        /// <summary>
        /// 高压模块            
        /// </summary>
        [ProtoBuf.ProtoMember(9)]
        public float HighPMPressure_kPa { get; set; }

        /// <summary>
        /// Tags 10 to 14 carry no summary. The ToString labels show them as the low-pressure
        /// module, positive supply, negative supply, external module and atmospheric readings.
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        public float LowPMPressure_kPa { get; set; }

        [ProtoBuf.ProtoMember(11)]
        public float PSupply_kPa { get; set; }

        [ProtoBuf.ProtoMember(12)]
        public float VSupply_kPa { get; set; }

        [ProtoBuf.ProtoMember(13)]
        public float ExtPMPressure_kPa { get; set; }

        /// <summary>
        /// The _Abs suffix sets this reading apart from the four above it, and ToString prints it
        /// under the atmospheric-pressure label.
        /// </summary>
        [ProtoBuf.ProtoMember(14)]
        public float BPMPressure_kPa_Abs { get; set; }

        /// <summary>
        /// 电磁阀输入量
        /// </summary>
        [ProtoBuf.ProtoMember(15)]
        public float VIn { get; set; }

        /// <summary>
        /// 电磁阀输出量
        /// </summary>
        [ProtoBuf.ProtoMember(16)]
        public float VOut { get; set; }

        /// <summary>
        /// 泵PWM值
        /// </summary>
        [ProtoBuf.ProtoMember(17)]
        public float PumpPWM { get; set; }

        /// <summary>
        /// DO1的状态（按byte8个通道）
        /// </summary>
        [ProtoBuf.ProtoMember(18)]
        public byte DO1 { get; set; }
        /// <summary>
        /// UI 上面的开关端口
        /// </summary>
        [ProtoBuf.ProtoMember(19)]
        public byte DO2 { get; set; }

        /// <summary>
        /// DI开关端口个数
        /// </summary>
        [ProtoBuf.ProtoMember(20)]
        public byte DI { get; set; }

        /// <summary>
        /// 压力开关状态：byte_3表示激活（关闭通道），byte_0表示未激活（正常通道）
        /// </summary>
        [ProtoBuf.ProtoMember(21)]
        public byte SwitchStatusByte { get; set; }


        /// <summary>
        /// 压力开关值
        /// </summary>
        [ProtoBuf.ProtoMember(22)]
        public float SwitchActionValue { get; set; }


        /// <summary>
        /// 外部Vent阀开度
        /// </summary>
        [ProtoBuf.ProtoMember(23)]
        public float ExtVentValveOpenedRatio { get; set; }


        /// <summary>
        /// 故障信息
        /// </summary>
        [ProtoBuf.ProtoMember(24)]
        public string? Exception { get; set; }

        /// <summary>
        /// 配置数据
        /// </summary>
        [ProtoBuf.ProtoMember(25)]
        public OperationSetting? Setting { get; set; }

        /// <summary>
        /// 控制器校准AD数据
        /// </summary>
        [ProtoBuf.ProtoMember(26)]
        public OperationCalibrationLiveData? Calibration { get; set; }
        /// <summary>
        /// 控制器电压ad数据
        /// </summary>
        [ProtoBuf.ProtoMember(27)]
        public OperationVoltageLiveData? Voltage { get; set; }

        /// <summary>
        /// 控制器温度ad数据
        /// </summary>
        [ProtoBuf.ProtoMember(28)]
        public OperationTemperatureLiveData? Temperature { get; set; }



        /// <summary>
        /// Builds a comma-separated log line in property order, then adds the nested blocks in the
        /// order calibration, voltage, temperature, settings. This differs from their tag order,
        /// because settings is tag 25 and calibration is tag 26.
        /// </summary>
        public override string ToString()
        {
            // Starts empty and grows by +=, so each step allocates a new string.
            var s = "";
            s += $"模式:{LiveDataType},";
            // Casting the byte to the enum prints the member name when the code is defined. An
            // undefined code such as 9 prints as the number 9, so unexpected status codes still
            // appear in the line.
            s += $"状态:{(ControllerRunningStatus)CtrlStatus},";
            s += $"进度:{CtrlExecutingProgress},";
            s += $"控制模块:{ctrlModule}";
            s += $"模块状态:{ModulesStatus},";
            // The same cast shows the pressure-type byte by enum name, again falling back to the
            // raw number for undefined codes.
            s += $"压力类型:{(PressureType)CtrllingPressureType},";
            s += $"目标值:{Target}";
            s += $"实际压力:{Pressure},";
            s += $"高压模块:{HighPMPressure_kPa},";
            s += $"低压模块:{LowPMPressure_kPa},";
            s += $"正压源:{PSupply_kPa},";
            s += $"负压源:{VSupply_kPa},";
            s += $"外接模块:{ExtPMPressure_kPa},";
            s += $"大气压值:{BPMPressure_kPa_Abs},";
            s += $"VIn:{VIn},";


            s += $"VOut:{VOut},";
            s += $"泵PWM:{PumpPWM},";
            s += $"开关量设置1:{DO1},";
            s += $"开关量设置2:{DO2},";
            s += $"开关量输入状态:{DI},";

            s += $"开关测试状态:{SwitchStatusByte},";
            s += $"开关动作值:{SwitchActionValue},";
            s += $"外部Vent阀开度:{ExtVentValveOpenedRatio},";
            // A null Exception interpolates as an empty string, so the fault label appears with
            // nothing after it.
            s += $"故障状态:{Exception},";


            // Each nested block is optional on the wire. Checking for null keeps a missing block
            // from throwing NullReferenceException on its ToString call and simply leaves its
            // section out.
            if (Calibration != null)
            {
                s += $"校准数据 {Calibration.ToString()}";
            }

            if (Voltage != null)
            {
                s += $"电压数据 {Voltage.ToString()}";
            }
            if (Temperature != null)
            {
                s += $"温度数据 {Temperature.ToString()}";
            }

            if (Setting != null)
            {
                s += $"配置数据 {Setting.ToString()}";
            }
            // When all four nested blocks are null, the line ends right after the fault field.
            return s;
        }
    }



    /// <summary>
    /// 配置其数据范围-从控制器上获取初始值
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
        /// 控压速率类型
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public byte SlewRateType { get; set; }
        /// <summary>
        /// 控压速率 
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public double SlewRatekPaPerSeconds { get; set; }

        /// <summary>
        /// 容腔类型
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public int VolumeType { get; set; }

        /// <summary>
        /// 定值容积
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public int VolumeML_Fixed { get; set; }

        /// <summary>
        /// 被动控制
        /// </summary>
        [ProtoBuf.ProtoMember(7)]
        public bool MuteControlEnable { get; set; }

        /// <summary>
        /// 控压自适应死区
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public bool DeadBandSelfAdaptiveEnable { get; set; }


        /// <summary>
        /// 电子减压阀直通
        /// </summary>
        [ProtoBuf.ProtoMember(9)]
        public bool ElectronicDecompressorShootThrough { get; set; }

        /// <summary>
        /// 排空速率类型:03自动，04 定值 05关闭 06不调整 81-段压力使能
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        public byte VentSlewRateType { get; set; }
        /// <summary>
        /// 排空速率
        /// </summary>
        [ProtoBuf.ProtoMember(11)]
        public double VentSlewRatekPaPerSeconds { get; set; }
        /// <summary>
        /// Prints every setting as one line. The output order differs from tag order, because the
        /// vent rate fields (tags 10 and 11) come before the volume fields (tags 5 and 6).
        /// </summary>
        public override string ToString()
        {
            // (PressureType)PressureType compiles because C# resolves the parenthesised name to
            // the enum type and the operand to this byte property. RangeSelectionMode works the
            // same way, and VolumeType is cast from int to VesselVolumeType. Undefined codes print
            // as numbers.
            return ($"量程模式:{(RangeSelectionMode)RangeSelectionMode}," +
                $"压力类型:{(PressureType)PressureType}," +
                $"控压速率类型:{SlewRateType}," +
                $"控压速率:{SlewRatekPaPerSeconds}," +
                $"排空速率类型:{VentSlewRateType}," +
                $"排空速率:{VentSlewRatekPaPerSeconds}," +
                $"容腔类型:{(VesselVolumeType)VolumeType}," +
                $"固定容腔值:{VolumeML_Fixed}," +
                $"被动控制:{MuteControlEnable}," +
                $"死区自适应:{DeadBandSelfAdaptiveEnable}," +
                $"电磁阀直通:{ElectronicDecompressorShootThrough},");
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
        /// 大气压模块
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public float BPMRaw_kPa { get; set; }

        /// <summary>
        /// 正压源模块
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public float PSupplyRaw_kPa { get; set; }

        /// <summary>
        /// 负压源模块
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public float VSupplyRaw_kPa { get; set; }

        /// <summary>
        /// 外接模块
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public float EPMRaw_kPa { get; set; }

        /// <summary>
        /// Lists the six raw module readings in tag order, each followed by a comma, including the
        /// last one.
        /// </summary>
        public override string ToString()
        {
            // Labels are Chinese descriptions rather than property names, so IPMHRaw_kPa appears
            // under the high-range module label.
            return ($"高量程模块:{IPMHRaw_kPa}," +
                $"地量程模块:{IPMLRaw_kPa}," +
                $"大气压模块:{BPMRaw_kPa}," +
                $"正压源模块:{PSupplyRaw_kPa}," +
                $"负压源模块:{VSupplyRaw_kPa}," +
                $"外接模块:{EPMRaw_kPa},");
        }

    }

    /// <summary>
    /// 当前控制板的各个点的电压 交流数据 AD数值
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationVoltageLiveData
    {
        /// <summary>
        /// //24V
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float VCC_D24V { get; set; }

        /// <summary>
        /// //12V
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public float VCC_D12V { get; set; }

        /// <summary>
        /// //12V
        /// </summary>
        [ProtoBuf.ProtoMember(3)]
        public float VCC_D12V_ADJ { get; set; }

        /// <summary>
        /// //7Vv
        /// </summary>
        [ProtoBuf.ProtoMember(4)]
        public float VCC_D7V { get; set; }

        /// <summary>
        /// //正输入源+7V压力控制电压值
        /// </summary>
        [ProtoBuf.ProtoMember(5)]
        public float VCC_SOURCE_CDP7V { get; set; }

        /// <summary>
        /// //负输入源+7V压力控制电压值
        /// </summary>
        [ProtoBuf.ProtoMember(6)]
        public float VCC_SOURCE_CDP7V1 { get; set; }

        /// <summary>
        /// //+7V压力控制电压值
        /// </summary>
        [ProtoBuf.ProtoMember(7)]
        public float VCC_CDP7V { get; set; }

        /// <summary>
        /// //+7V压力控制电压值
        /// </summary>
        [ProtoBuf.ProtoMember(8)]
        public float VCC_EX_CDP7V { get; set; }

        /// <summary>
        /// //5V电压
        /// </summary>
        [ProtoBuf.ProtoMember(9)]
        public float VCC_D5V { get; set; }

        /// <summary>
        /// //3.3V电压
        /// </summary>
        [ProtoBuf.ProtoMember(10)]
        public float A_3V3 { get; set; }

        /// <summary>
        /// Emits the ten rail readings in tag order, labelling each with a shortened rail name
        /// instead of the property name, and adds no unit to the values.
        /// </summary>
        public override string ToString()
        {
            return ($"D24V:{VCC_D24V}," +
                $"D12V:{VCC_D12V}," +
                $"D12V-ADJ:{VCC_D12V_ADJ}," +
                $"D7V:{VCC_D7V}," +
                $"SOURCE-CDP7V:{VCC_SOURCE_CDP7V}," +
                $"SOURCE-CDP7V1:{VCC_SOURCE_CDP7V1}," +
                $"CDP7V:{VCC_CDP7V}," +
                $"EX-CDP7V:{VCC_EX_CDP7V}," +
                $"D5V:{VCC_D5V}," +
                $"A-3.3V:{A_3V3},");

        }
    }


    /// <summary>
    ///当前温度原始AD数值
    /// </summary>
    [ProtoBuf.ProtoContract]
    public class OperationTemperatureLiveData
    {
        /// <summary>
        /// //泵转速接收 为RPM *2=PWM
        /// </summary>
        [ProtoBuf.ProtoMember(1)]
        public float PumpRPM { get; set; }

        /// <summary>
        /// //阀岛温度
        /// </summary>
        [ProtoBuf.ProtoMember(2)]
        public float SensorValveTerminalTemperature { get; set; }

        /// <summary>
        /// Prints just two values: the tag 1 reading under the pump-speed label and the tag 2
        /// reading under the valve-island temperature label.
        /// </summary>
        public override string ToString()
        {
            return ($"泵转速:{PumpRPM}," +
                $"阀岛温度:{SensorValveTerminalTemperature},");
        }
    }




}
