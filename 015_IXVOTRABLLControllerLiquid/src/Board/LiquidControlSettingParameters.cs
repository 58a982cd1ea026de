/*
 * Holds the liquid controller's control settings and packs them into a byte telegram in a fixed
 * order. The settings are the slew rate option, auto-vent pressure, pressure type, atmospheric
 * reference, vessel volume and medium. An instance is filled from a ControlOption, from the
 * private defaults used by Empty, or left at its field defaults. Telegram is rebuilt from the
 * current property values on every read. The PressureType setter stores Absolute as Gauge. Clone
 * copies every setting and takes its own clone of the slew option.
 */
using System.Collections.Generic;
using Obdalio.Core;
using Obdalio.DotNetEx;

using IXVOTRA.BLL.Controller.Calculator;
using IXVOTRA.Common.Enum;

namespace IXVOTRA.BLL.Controller.Liquid.Board
{
	/// <summary>
	/// 控制参数，是根据usbTMC通讯可细化成的多个固件指令中，得到的全部参数列表
	/// 
	/// control parameters, which are the list of parameters obtained from the usbTMC communication to the firmware specification
	/// </summary>
	public class LiquidControlSettingParameters
	{

		/// <summary>
		/// 默认参数只用于测试，在需要的时候进行设置
		/// default parameters are just for test, and please set them when needed
		/// </summary>
		public static readonly LiquidControlSettingParameters Empty = new LiquidControlSettingParameters(PressureType.Gauge, true, 100, 500, ATMReferenceType.InternalBMP, VesselVolumeType.Small, 0, PressureMedium.Oil);

		/// <summary>
		/// Each member is cast to a single byte in Telegram, so its number is the code that gets
		/// sent.
		/// </summary>
		public enum ATMRefSettingType : int
		{
			InternalBMP = 0,
			ExtA = 1,
			ExtB = 2,
		}


		/// <summary>
		/// Every constructor except the parameterless one replaces this initial option. Clone
		/// replaces it too.
		/// </summary>
		public SlewRateOption ControlSlewRateOption { get; private set; } = new SlewRateOption();
		private float _AutoVentPressurekPa = 100;
		private PressureType _PressureType = PressureType.Gauge;
		private ATMRefSettingType _ATMReferenceType = ATMRefSettingType.InternalBMP;
		private float _Volume_mL = 0f;
		private PressureMedium _Medium = PressureMedium.Oil;


		private LiquidControlSettingParameters(PressureType pType, bool maxRateEnable, double slewRatekPa,
			double autoVentPressureKPa, ATMReferenceType atmRefType,
			VesselVolumeType volumeType, double volume_ml, PressureMedium medium)
		{
			ControlSlewRateOption = new SlewRateOption(2000);
			ControlSlewRateOption.MaxRateEnable = maxRateEnable;
			ControlSlewRateOption.CustomSlewRate_kPa_sec = 1000.0;

			AutoVentPressurekPa = (float)autoVentPressureKPa;
			PressureType = pType;
			ATMReferenceSettingType = ConverttoATMRefSettingType(atmRefType);
			// The converter works out the volume from the vessel type and the given mL value. The
			// result is narrowed to float.
			Volume_mL = (float)(VesselVolumeConverter.GetVolumeValue(volumeType, volume_ml));
			Medium = medium;
		}

		public LiquidControlSettingParameters(ControlOption ctrlOption)
		{
			ControlSlewRateOption = ctrlOption.ControlSlewRateOption;

			AutoVentPressurekPa = (float)(ctrlOption.AutoVentPressurekPa);
			PressureType = ctrlOption.PressureType;
			ATMReferenceSettingType = ConverttoATMRefSettingType(ctrlOption.ATMRefType);
			Volume_mL = (float)(VesselVolumeConverter.GetVolumeValue(ctrlOption.VolumeType,
				((float)(ctrlOption.VolumeML_Fixed))));
			Medium = ctrlOption.PressureMedium;
		}

		/// <summary>
		/// Leaves the field defaults in place: 100 kPa auto-vent, Gauge, InternalBMP, 0 mL and Oil.
		/// Clone starts from this and then overwrites each setting.
		/// </summary>
		public LiquidControlSettingParameters()
		{
		}

		/// <summary>
		/// 模式设置：快速响应（MaxRateEnable）即为bang-bang控制，   0
		///           平滑慢速（!MaxRateEnable）即为正常pid,        1
		/// </summary>
		public byte SlewRateType
		{
			// MaxRateEnable true gives 0 and false gives 1. Telegram sends this byte after the U2
			// value.
			get { return (byte)(ControlSlewRateOption.MaxRateEnable ? 0 : 1); }
		}

		/// <summary>
		/// 斜率设置：自定义斜率单位转化，  单位 kPa/sec
		/// 在usbTMC通讯指令定义，斜率单位kPa/s需要转化后再发送
		/// </summary>
		public float SlewRatekPa
		{
			// The value comes from the slew option's command-ready rate and is sent first in
			// Telegram.
			get { return (float)ControlSlewRateOption.SlewRate_kPa_sec_ForControlCommand; }
		}


		/// <summary>
		/// 大气压设置：默认为100kPa
		/// </summary>
		public float AutoVentPressurekPa
		{
			get { return _AutoVentPressurekPa; }
			set { _AutoVentPressurekPa = value; }
		}


		/// <summary>
		/// 压力类型设置
		/// </summary>
		public PressureType PressureType
		{
			get { return _PressureType; }
			// Every assignment goes through here, including from both constructors and Clone, so
			// Absolute is never stored. Setting Absolute reads back as Gauge.
			set { _PressureType = (value == PressureType.Absolute) ? PressureType.Gauge : value; }
		}

		/// <summary>
		/// 参考大气压位置设置：0.内部BMP  1.外置大气压表A  2.外置大气压表B
		/// </summary>
		public ATMRefSettingType ATMReferenceSettingType
		{
			get { return _ATMReferenceType; }
			set { _ATMReferenceType = value; }
		}

		/// <summary>
		/// 容器体积：由容器体积类型设置
		/// </summary>
		public float Volume_mL
		{
			get { return _Volume_mL; }
			set { _Volume_mL = value; }
		}

		/// <summary>
		/// 压力介质设置：使用介质类型进行设置（气体等其他不常用）
		/// </summary>
		public PressureMedium Medium
		{
			get { return _Medium; }
			set { _Medium = value; }
		}

		/// <summary>
		/// usbTMC通讯指令信息转化
		/// </summary>
		public byte[] Telegram
		{
			// Order: slew rate float, auto-vent float, U1 byte, pressure type byte, U2 float, slew
			// type byte, ATM reference byte, volume float, medium byte. Reordering these steps
			// changes the layout that every reader of Telegram receives.
			get
			{
				byte[] _bytes = null;
				List<byte> listBytes = new List<byte>();


				_bytes = XBitConverter.GetBytes(SlewRatekPa, false);  //设置斜率
				listBytes.AddRange(_bytes);

				_bytes = XBitConverter.GetBytes(AutoVentPressurekPa, false);  //设置大气压
				listBytes.AddRange(_bytes);

				listBytes.Add(0);  //设置模块U1储存值0   

				// The enum's number is sent. Because the setter maps Absolute to Gauge, Absolute's
				// number never appears here.
				listBytes.Add((byte)PressureType);  //设置压力模式

				_bytes = XBitConverter.GetBytes(0.005f, false);  //设置U2储存值
				listBytes.AddRange(_bytes);

				listBytes.Add(SlewRateType);  //设置模式

				listBytes.Add((byte)ATMReferenceSettingType);

				listBytes.AddRange(XBitConverter.GetBytes(Volume_mL, false));  //设置容器体积

				// Oil becomes 2 and Gas becomes 1. Any other medium keeps the starting value 2,
				// the same as Oil.
				byte medium = 2;
				switch (Medium)
				{
					case PressureMedium.Oil:
						medium = 2;
						break;
					case PressureMedium.Gas:
						medium = 1;
						break;
				}
				listBytes.Add(medium);  //设置介质

				return listBytes.ToArray();
			}
		}

		/// <summary>
		/// ExtA and ExtB map by name. Every other value, including InternalBMP, becomes
		/// InternalBMP.
		/// </summary>
		public static ATMRefSettingType ConverttoATMRefSettingType(ATMReferenceType atmRefType)
		{
			ATMRefSettingType atmRefSettingType = ATMRefSettingType.InternalBMP;
			switch (atmRefType)
			{
				case ATMReferenceType.ExtA:
					atmRefSettingType = ATMRefSettingType.ExtA;
					break;
				case ATMReferenceType.ExtB:
					atmRefSettingType = ATMRefSettingType.ExtB;
					break;
			}
			return atmRefSettingType;
		}

		/// <summary>
		/// The copy gets its own slew option from SlewRateOption.Clone rather than sharing this
		/// instance's option.
		/// </summary>
		public LiquidControlSettingParameters Clone()
		{
			LiquidControlSettingParameters other = new LiquidControlSettingParameters();

			other.ControlSlewRateOption = this.ControlSlewRateOption.Clone();
			other.AutoVentPressurekPa = this.AutoVentPressurekPa;
			other.PressureType = this.PressureType;
			other.ATMReferenceSettingType = this.ATMReferenceSettingType;
			other.Volume_mL = this.Volume_mL;
			other.Medium = this.Medium;
			return other;
		}
	}
}
