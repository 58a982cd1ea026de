/*
 * Reads and writes the manufacturer-side settings held in one static dictionary of setting
 * collections. These cover common and per-model board feature values, product feature flags,
 * product identity, authorization dates and the instruction list. LoadProduct fills the dictionary
 * from the current manufacturer config folder and its BoardFeature subfolder. Each Get method
 * looks keys up by config file name and key name, and changes a field only when the key exists
 * and, for typed values, its text parses. Each Set method writes all of its keys as text through
 * SetSetting, then calls SaveMfrConfig once for that file. All access goes through the private
 * helpers at the end and the ConfigManager base.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVOTRA.Common;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Instruction;
using Obdalio.Core;

namespace IXVOTRA.ConfigCenter
{
    /// <summary>
    /// 客户配置中心
    /// </summary>
    public class MfrConfigManager : ConfigManager
    {
        #region 配置
        /// <summary>
        /// 通用板卡特征量配置
        /// </summary>
        public static CommonBoardFeatureConfig GetCommonBoardFeatureConfig()
        {
            //赋默认值
            CommonBoardFeatureConfig _config = new CommonBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            // All twelve keys below live in the CommonBoardFeature file. A missing key, or text
            // that does not parse, leaves the value the new CommonBoardFeatureConfig already
            // holds, so a partly filled file still yields a complete object.
            ConfigFileName _fileName = ConfigFileName.CommonBoardFeature;

            // The medium is stored by enum member name, because SetCommonBoardFeatureConfig writes
            // it with ToString, and Enum.TryParse reads that name back.
            _setting = GetSetting(_fileName, "Feature_Medium");
            if (_setting != null)
            {
                PressureMedium _value;
                // Enum.TryParse also accepts plain numeric text. The nested IsDefined check is
                // what turns away a number with no declared member. A stored "99", for example, is
                // dropped unless PressureMedium declares that value, and the default stays.
                if (Enum.TryParse<PressureMedium>(_setting.Value, out _value))
                    if (Enum.IsDefined(typeof(PressureMedium), _value))
                        _config.Medium = _value;
            }

            // bool.TryParse ignores case and takes the "True"/"False" text that bool.ToString
            // writes, so the flag round-trips. Text such as "1" or "yes" fails and keeps the
            // default.
            _setting = GetSetting(_fileName, "Feature_CheckFrontDoorEnable");
            if (_setting != null)
            {
                bool _value;
                if (bool.TryParse(_setting.Value, out _value))
                    _config.CheckFrontDoorEnable = _value;
            }

            // Each bound of the nominal control pressure is read under its own key and stored as
            // found. The pair is not compared here, so the file decides both values independently.
            _setting = GetSetting(_fileName, "Feature_NominalControlPressureLower");
            if (_setting != null)
            {
                double _value;
                // double.TryParse uses the current culture's separators, the same culture the
                // setter's ToString uses. Text written and read on one machine agrees, but a file
                // written under another culture is read with this machine's rules.
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.NominalControlPressureLower = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_NominalControlPressureUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.NominalControlPressureUpper = _value;
                }
            }

            // The unit is kept as its numeric id, the same Id the setter writes, rather than as a
            // name.
            _setting = GetSetting(_fileName, "Feature_NominalControlPressureUnit");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    // The result of Units.GetUnitById is converted with `as`. An id that resolves
                    // to a unit that is not a PressureUnit therefore sets this field to null
                    // instead of throwing.
                    _config.NominalControlPressureUnit = Units.GetUnitById(_value) as PressureUnit;
                }
            }

            // This uses the same parse-then-IsDefined rule as the medium, written with the generic
            // IsDefined overload. The stored text has to name, or numerically equal, a declared
            // PressureType member before it replaces the default.
            _setting = GetSetting(_fileName, "Feature_NominalControlPressurePType");
            if (_setting != null)
            {
                PressureType _value;
                if (Enum.TryParse(_setting.Value, out _value) && Enum.IsDefined<PressureType>(_value))
                {
                    _config.NominalControlPressurePType = _value;
                }
            }

            // The door wait time is a whole number of seconds. Text such as "2.5" fails
            // int.TryParse and keeps the default.
            _setting = GetSetting(_fileName, "Feature_FrontDoorOpenWaitingTimeSeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FrontDoor_OpenWaitingTimeSeconds = _value;
                }
            }

            // The PWM level is read as a float, then held to a floor before it is stored.
            _setting = GetSetting(_fileName, "Feature_DRVLowPowerPWM");
            if (_setting != null)
            {
                float _value;
                if (float.TryParse(_setting.Value, out _value))
                {
                    // Values below 0.3 are raised to 0.3: "0.1" yields 0.3, while "0.3" and "0.8"
                    // pass unchanged. The floor is applied only on read, so
                    // SetCommonBoardFeatureConfig can still write a smaller number, and that
                    // number reads back as 0.3.
                    if (_value < 0.3f)
                    {
                        _value = 0.3f;
                    }
                    _config.DRVLowPowerPWM = _value;
                }
            }

            // The three flags that follow use the same bool.TryParse rule as CheckFrontDoorEnable,
            // each under its own key.
            _setting = GetSetting(_fileName, "Feature_CPSAutoCheckEnable");
            if (_setting != null)
            {
                bool _value;
                if (bool.TryParse(_setting.Value, out _value))
                {
                    _config.CPSAutoCheckEnable = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_DeadBandSelfAdaptiveEnable");
            if (_setting != null)
            {
                bool _value;
                if (bool.TryParse(_setting.Value, out _value))
                {
                    _config.DeadBandSelfAdaptiveEnable = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_ElectronicDecompressorShootThrough");
            if (_setting != null)
            {
                bool _value;
                if (bool.TryParse(_setting.Value, out _value))
                {
                    _config.ElectronicDecompressorShootThrough = _value;
                }
            }

            // PumpBlockingsCurrent is also read as a float, but unlike DRVLowPowerPWM it gets no
            // lower limit, so any parsable value, including zero or a negative number, is stored.
            _setting = GetSetting(_fileName, "Feature_PumpBlockingsCurrent");
            if (_setting != null)
            {
                float _value;
                if (float.TryParse(_setting.Value, out _value))
                {
                    _config.PumpBlockingsCurrent = _value;
                }
            }

            // Each call builds a new object from the stored text. Changing the returned object
            // does not touch the dictionary until it is passed to SetCommonBoardFeatureConfig.
            return _config;
        }

        /// <summary>
        /// Writes the twelve keys GetCommonBoardFeatureConfig reads, each as text. Enums go in by
        /// member name, booleans as True/False, the unit as its numeric Id, and numbers through
        /// current-culture ToString. NominalControlPressureUnit has to be non-null, because its Id
        /// is read at the unit line.
        /// </summary>
        public static void SetCommonBoardFeatureConfig(CommonBoardFeatureConfig config)
        {
            ConfigFileName _fileName = ConfigFileName.CommonBoardFeature;

            SetSetting(_fileName, "Feature_Medium", config.Medium.ToString());
            SetSetting(_fileName, "Feature_CheckFrontDoorEnable", config.CheckFrontDoorEnable.ToString());
            SetSetting(_fileName, "Feature_NominalControlPressureLower", config.NominalControlPressureLower.ToString());
            SetSetting(_fileName, "Feature_NominalControlPressureUpper", config.NominalControlPressureUpper.ToString());
            // The Id written here is the value the getter passes to Units.GetUnitById, so only a
            // unit whose id resolves back to a PressureUnit round-trips.
            SetSetting(_fileName, "Feature_NominalControlPressureUnit", config.NominalControlPressureUnit.Id.ToString());
            SetSetting(_fileName, "Feature_NominalControlPressurePType", config.NominalControlPressurePType.ToString());
            SetSetting(_fileName, "Feature_FrontDoorOpenWaitingTimeSeconds", config.FrontDoor_OpenWaitingTimeSeconds.ToString());
            // The PWM value is written as given. The 0.3 floor lives only in the getter, so a
            // caller that wants the stored text to match what is read back should pass 0.3 or
            // more.
            SetSetting(_fileName, "Feature_DRVLowPowerPWM", config.DRVLowPowerPWM.ToString());
            SetSetting(_fileName, "Feature_CPSAutoCheckEnable", config.CPSAutoCheckEnable.ToString());
            SetSetting(_fileName, "Feature_DeadBandSelfAdaptiveEnable", config.DeadBandSelfAdaptiveEnable.ToString());
            SetSetting(_fileName, "Feature_ElectronicDecompressorShootThrough", config.ElectronicDecompressorShootThrough.ToString());
            SetSetting(_fileName, "Feature_PumpBlockingsCurrent", config.PumpBlockingsCurrent.ToString());

            // All keys are in memory by now, so one save writes the complete CommonBoardFeature
            // file. This method does not return the bool from SaveMfrConfig, unlike
            // SetProductFeatureConfig.
            SaveMfrConfig(_fileName);
        }

        /// <summary>
        /// 压力排气能力测试、压力转排快速度测试默认使用的特征量
        /// 获取缺省配置
        /// </summary>
        public static SpecialBoardFeatureConfig GetDefault_BoardFealtConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;

            // Unlike the per-model getters below, this one assigns no defaults of its own. Any key
            // missing from the Default_BoardFeatureConfig file, or failing to parse, leaves
            // whatever a new SpecialBoardFeatureConfig holds. It reads eighteen vent, rate,
            // stability and supply-ability keys, but not the two SupplySource limits.
            ConfigFileName _fileName = ConfigFileName.Default_BoardFeatureConfig;

            // Key names must match SetSpecialBoardFealtConfig character for character, because the
            // lookup is by literal key text. That includes the case difference between KPa in the
            // vent keys and kPa in the control and stability keys.
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            // The vent and control rates come as lower/upper pairs. Each member of a pair is
            // parsed on its own, so the file may supply one bound and leave the other at its
            // default.
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            // The stability percentages are doubles, while the matching durations just below are
            // whole seconds read with int.TryParse. Text such as "1.5" for a duration fails and
            // keeps the default.
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            // This key, the property and the setter's key all read StandardModeStablilitySeconds.
            // The three have to stay identical for the value to round-trip through the file.
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            // The stability percent bounds, single-side bounds and second bounds below are three
            // more lower/upper pairs. They follow the same rule: each half is replaced only by its
            // own parsable key.
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            // The supply-ability pair ends this getter's list. The SupplySource keys that several
            // per-model getters also read are not looked up in this file.
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }


            // The returned object mixes file values with the constructor's values, and which is
            // which depends only on which keys were present and parsable.
            return _config;
        }

        /// <summary>
        /// Reads the HHP_BoardFeatureConfig file with the default getter's eighteen keys plus the
        /// two SupplySource limits. Each field is first given an explicit default and is then
        /// overwritten only by a parsable file value. The defaults specific to this model are the
        /// supply ability ceiling 45100, the supply source limit 48000, the test limit 50000, and
        /// vent and control rate ceilings of 5000.
        /// </summary>
        public static SpecialBoardFeatureConfig GetHHP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.HHP_BoardFeatureConfig;

            // Assigning the default before the lookup is what gives the fallback. If the key is
            // missing, or holds text such as "abc", the TryParse branch never assigns and the
            // field keeps 100.
            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            // The vent pressure range defaults to 100 to 1000 in every per-model getter, so only
            // the file can make it differ between models.
            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            // Both rate floors default to 0.01 here. Every per-model getter uses that floor except
            // BP's control rate, which starts at 0.008.
            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            // The upper rate defaults vary by model. They are 5000 here and for HP, 1000 for MP,
            // 200 for IDP and DP, 100 for LP, and 10000 for HPL. BP uses 200 for vent and 100 for
            // control.
            _config.VentRateUpper_KPaPreSecond = 5000;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 5000;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            // Fast mode defaults to 0.05 over 1 second, and standard mode to 0.005 over 2 seconds,
            // in every per-model getter.
            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            // StabilityInPercentLower defaults to 0.001 here and in every per-model getter except
            // HPL, which uses 0.005. The upper bound is 1 in all of them.
            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            // Single-side stability bounds default to 0 and 1000, and the stability seconds to 1
            // and 60, identically in every per-model getter.
            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            // Supply-ability lower bound defaults to 0 here and in every per-model getter except
            // HPL, which starts at 100.
            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            // Per-model defaults, given as supply-ability upper / supply source limit / test
            // limit, are: HHP 45100/48000/50000, HP 28100/28000/30000, MP 8100/8000/10000, DP
            // 900/600/10000, BP 150/600/10000. IDP (900), LP (250) and HPL (103600) read no supply
            // source keys.
            _config.PressureSupplyAbility_Upper_kPa_Abs = 45100;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            // The two SupplySource limits are read only by the HHP, HP, MP, DP and BP getters. For
            // other models these fields keep the constructor's values, even if the file holds
            // them.
            _config.SupplySourceUpperLimit_kPa = 48000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceUpperLimit_kPa = _value;
                }
            }

            _config.SupplySourceTestUpperLimit_kPa = 50000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceTestUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceTestUpperLimit_kPa = _value;
                }
            }

            // Each call re-reads the dictionary and builds a fresh object, so callers can modify
            // it and hand it to SetSpecialBoardFealtConfig with
            // ConfigFileName.HHP_BoardFeatureConfig.
            return _config;
        }

        /// <summary>
        /// Reads the HP_BoardFeatureConfig file with the same twenty keys and fallback pattern as
        /// the HHP getter. The defaults differ from HHP only in the supply values: ability up to
        /// 28100, supply source limit 28000 and test limit 30000.
        /// </summary>
        public static SpecialBoardFeatureConfig GetHP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.HP_BoardFeatureConfig;

            // For example, if the HP file holds Feature_VentPressureLower_KPa as "250", this block
            // replaces 100 with 250; if the key is absent, 100 stays.
            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            _config.VentRateUpper_KPaPreSecond = 5000;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 5000;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            // With these defaults the supply-ability ceiling, 28100, is above the supply source
            // limit set next, 28000. The two values are set independently and are not compared in
            // this method.
            _config.PressureSupplyAbility_Upper_kPa_Abs = 28100;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            _config.SupplySourceUpperLimit_kPa = 28000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceUpperLimit_kPa = _value;
                }
            }

            _config.SupplySourceTestUpperLimit_kPa = 30000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceTestUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceTestUpperLimit_kPa = _value;
                }
            }

            // As with every per-model getter, the file named at the top is the only source
            // consulted. Keys saved under a different ConfigFileName have no effect here.
            return _config;
        }

        /// <summary>
        /// Reads the MP_BoardFeatureConfig file with the HHP getter's twenty keys. Its defaults
        /// differ in the vent and control rate ceilings, 1000 each, and in the supply values:
        /// ability 8100, supply source 8000 and test limit 10000.
        /// </summary>
        public static SpecialBoardFeatureConfig GetMP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.MP_BoardFeatureConfig;


            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            // The vent rate ceiling here matches the control rate ceiling below, both 1000. Only
            // BP gives the two different defaults.
            _config.VentRateUpper_KPaPreSecond = 1000;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 1000;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            // The MP supply-ability ceiling, 8100, is 100 above its supply source limit, 8000. HHP
            // uses 45100 against 48000, so the two are not tied by a fixed offset.
            _config.PressureSupplyAbility_Upper_kPa_Abs = 8100;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            _config.SupplySourceUpperLimit_kPa = 8000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceUpperLimit_kPa = _value;
                }
            }

            _config.SupplySourceTestUpperLimit_kPa = 10000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceTestUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceTestUpperLimit_kPa = _value;
                }
            }

            return _config;
        }

        /// <summary>
        /// Reads the IDP_BoardFeatureConfig file with the default getter's eighteen keys and no
        /// SupplySource limits, so those two fields keep what the new object holds. Defaults
        /// specific to IDP are rate ceilings of 200 and a supply-ability upper bound of 900.
        /// </summary>
        public static SpecialBoardFeatureConfig GetIDP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.IDP_BoardFeatureConfig;

            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            // The IDP vent and control rate ceilings are both 200, the same as DP. They share all
            // other defaults too, except that IDP reads no supply source keys.
            _config.VentRateUpper_KPaPreSecond = 200;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 200;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            _config.PressureSupplyAbility_Upper_kPa_Abs = 900;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            // Any SupplySource values that SetSpecialBoardFealtConfig writes to the IDP file stay
            // in the dictionary, but this method never returns them.
            return _config;
        }

        /// <summary>
        /// Reads the DP_BoardFeatureConfig file with the full twenty-key set. Its defaults match
        /// IDP's (rate ceilings 200, ability upper 900) and add a supply source limit of 600 and a
        /// test limit of 10000.
        /// </summary>
        public static SpecialBoardFeatureConfig GetDP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.DP_BoardFeatureConfig;

            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            _config.VentRateUpper_KPaPreSecond = 200;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 200;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            _config.PressureSupplyAbility_Upper_kPa_Abs = 900;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            // The supply source limit is 600 for DP and BP, while their test limit is 10000, the
            // same test limit MP uses.
            _config.SupplySourceUpperLimit_kPa = 600;
            _setting = GetSetting(_fileName, "Feature_SupplySourceUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceUpperLimit_kPa = _value;
                }
            }

            _config.SupplySourceTestUpperLimit_kPa = 10000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceTestUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceTestUpperLimit_kPa = _value;
                }
            }

            // Values parsed from the DP file can fall outside these defaults in either direction.
            // No range check follows the parse.
            return _config;
        }

        /// <summary>
        /// Reads the LP_BoardFeatureConfig file with the eighteen-key set and no SupplySource
        /// limits. Its defaults are vent and control rate ceilings of 100 and a supply-ability
        /// upper bound of 250.
        /// </summary>
        public static SpecialBoardFeatureConfig GetLP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.LP_BoardFeatureConfig;

            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            // At 100, the LP vent and control rate ceilings are the lowest defaults for these keys
            // among the per-model getters.
            _config.VentRateUpper_KPaPreSecond = 100;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 100;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            // The supply-ability ceiling 250 is second only to BP's 150 as the smallest of the
            // per-model defaults.
            _config.PressureSupplyAbility_Upper_kPa_Abs = 250;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            return _config;
        }

        /// <summary>
        /// Reads the HPL_BoardFeatureConfig file with seventeen keys: everything the default getter
        /// reads except the supply-ability upper bound. That bound is assigned without a lookup.
        /// Other defaults that set HPL apart are rate ceilings of 10000, StabilityInPercentLower
        /// 0.005 and a supply-ability lower bound of 100.
        /// </summary>
        public static SpecialBoardFeatureConfig GetHPL_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.HPL_BoardFeatureConfig;

            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            // The HPL rate ceilings, 10000 for both vent and control, are the largest defaults for
            // these keys in this class.
            _config.VentRateUpper_KPaPreSecond = 10000;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            _config.ControlRateLower_kPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            _config.ControlRateUpper_kPaPreSecond = 10000;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            // The default is 0.005 here, where the other per-model getters use 0.001. The upper
            // bound stays at 1.
            _config.StabilityInPercentLower = 0.005;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            // The default is 100 here; every other per-model getter starts this lower bound at 0.
            _config.PressureSupplyAbility_Lower_kPa_Abs = 100;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            // This value has no GetSetting call. Feature_PressureSupplyAbility_Upper_kPa_Abs in
            // the HPL file, including one written by SetSpecialBoardFealtConfig, does not change
            // what this method returns.
            _config.PressureSupplyAbility_Upper_kPa_Abs = 103600;

            return _config;
        }

        /// <summary>
        /// Reads the BP_BoardFeatureConfig file with the full twenty-key set. Its defaults give
        /// vent and control different ranges: vent rate up to 200, control rate from 0.008 to 100.
        /// Supply ability runs up to 150, with a supply source limit of 600 and a test limit of
        /// 10000.
        /// </summary>
        public static SpecialBoardFeatureConfig GetBP_BoardFeatureConfig()
        {
            //赋默认值
            SpecialBoardFeatureConfig _config = new SpecialBoardFeatureConfig();
            //从文件中获取数据
            Setting _setting = null;
            ConfigFileName _fileName = ConfigFileName.BP_BoardFeatureConfig;

            _config.VentPressureLower_KPa = 100;
            _setting = GetSetting(_fileName, "Feature_VentPressureLower_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureLower_KPa = _value;
                }
            }

            _config.VentPressureUpper_KPa = 1000;
            _setting = GetSetting(_fileName, "Feature_VentPressureUpper_KPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentPressureUpper_KPa = _value;
                }
            }

            _config.VentRateLower_KPaPreSecond = 0.01;
            _setting = GetSetting(_fileName, "Feature_VentRateLower_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateLower_KPaPreSecond = _value;
                }
            }

            _config.VentRateUpper_KPaPreSecond = 200;
            _setting = GetSetting(_fileName, "Feature_VentRateUpper_KPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.VentRateUpper_KPaPreSecond = _value;
                }
            }

            // 0.008 is the only control-rate floor among the per-model getters that differs from
            // 0.01.
            _config.ControlRateLower_kPaPreSecond = 0.008;
            _setting = GetSetting(_fileName, "Feature_ControlRateLower_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateLower_kPaPreSecond = _value;
                }
            }

            // BP is the one model whose control rate ceiling, 100, is lower than its vent rate
            // ceiling, 200.
            _config.ControlRateUpper_kPaPreSecond = 100;
            _setting = GetSetting(_fileName, "Feature_ControlRateUpper_kPaPreSecond");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.ControlRateUpper_kPaPreSecond = _value;
                }
            }

            _config.FastModeStabilityInPercent = 0.05;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilityInPercent = _value;
                }
            }

            _config.FastModeStabilitySeconds = 1;
            _setting = GetSetting(_fileName, "Feature_FastModeStabilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.FastModeStabilitySeconds = _value;
                }
            }

            _config.StandardModeStabilityInPercent = 0.005;
            _setting = GetSetting(_fileName, "Feature_StandardModeStabilityInPercent");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStabilityInPercent = _value;
                }
            }

            _config.StandardModeStablilitySeconds = 2;
            _setting = GetSetting(_fileName, "Feature_StandardModeStablilitySeconds");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StandardModeStablilitySeconds = _value;
                }
            }

            _config.StabilityInPercentLower = 0.001;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentLower");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentLower = _value;
                }
            }

            _config.StabilityInPercentUpper = 1;
            _setting = GetSetting(_fileName, "Feature_StabilityInPercentUpper");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityInPercentUpper = _value;
                }
            }

            _config.StabilityValueInSingleSideLower_kPa = 0;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideLower_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideLower_kPa = _value;
                }
            }

            _config.StabilityValueInSingleSideUpper_kPa = 1000;
            _setting = GetSetting(_fileName, "Feature_StabilityValueInSingleSideUpper_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.StabilityValueInSingleSideUpper_kPa = _value;
                }
            }

            _config.StabilitySecondLower = 1;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondLower");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondLower = _value;
                }
            }

            _config.StabilitySecondUpper = 60;
            _setting = GetSetting(_fileName, "Feature_StabilitySecondUpper");
            if (_setting != null)
            {
                int _value;
                if (int.TryParse(_setting.Value, out _value))
                {
                    _config.StabilitySecondUpper = _value;
                }
            }


            _config.PressureSupplyAbility_Lower_kPa_Abs = 0;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Lower_kPa_Abs = _value;
                }
            }

            _config.PressureSupplyAbility_Upper_kPa_Abs = 150;
            _setting = GetSetting(_fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.PressureSupplyAbility_Upper_kPa_Abs = _value;
                }
            }

            _config.SupplySourceUpperLimit_kPa = 600;
            _setting = GetSetting(_fileName, "Feature_SupplySourceUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceUpperLimit_kPa = _value;
                }
            }

            _config.SupplySourceTestUpperLimit_kPa = 10000;
            _setting = GetSetting(_fileName, "Feature_SupplySourceTestUpperLimit_kPa");
            if (_setting != null)
            {
                double _value;
                if (double.TryParse(_setting.Value, out _value))
                {
                    _config.SupplySourceTestUpperLimit_kPa = _value;
                }
            }

            // As in the other getters, a file value replaces these defaults only when it parses. A
            // stored "abc" for the control rate floor leaves 0.008.
            return _config;
        }

        /// <summary>
        /// SupplySource limits are written even for models whose getters never read them.
        /// </summary>
        public static void SetSpecialBoardFealtConfig(ConfigFileName fileName, SpecialBoardFeatureConfig config)
        {
            // The caller picks the target file, so this single writer serves the default getter
            // and every per-model getter. Pass the ConfigFileName the matching getter reads, for
            // example ConfigFileName.HP_BoardFeatureConfig for GetHP_BoardFeatureConfig. All
            // twenty keys are written on every call, numbers through current-culture ToString.
            SetSetting(fileName, "Feature_VentPressureLower_KPa", config.VentPressureLower_KPa.ToString());
            SetSetting(fileName, "Feature_VentPressureUpper_KPa", config.VentPressureUpper_KPa.ToString());
            SetSetting(fileName, "Feature_VentRateLower_KPaPreSecond", config.VentRateLower_KPaPreSecond.ToString());
            SetSetting(fileName, "Feature_VentRateUpper_KPaPreSecond", config.VentRateUpper_KPaPreSecond.ToString());
            SetSetting(fileName, "Feature_ControlRateLower_kPaPreSecond", config.ControlRateLower_kPaPreSecond.ToString());
            SetSetting(fileName, "Feature_ControlRateUpper_kPaPreSecond", config.ControlRateUpper_kPaPreSecond.ToString());
            SetSetting(fileName, "Feature_FastModeStabilityInPercent", config.FastModeStabilityInPercent.ToString());
            // Integer fields such as the stability seconds are written as plain integers, which is
            // the form the getters' int.TryParse expects. A double written into these keys would
            // not read back.
            SetSetting(fileName, "Feature_FastModeStabilitySeconds", config.FastModeStabilitySeconds.ToString());
            SetSetting(fileName, "Feature_StandardModeStabilityInPercent", config.StandardModeStabilityInPercent.ToString());
            SetSetting(fileName, "Feature_StandardModeStablilitySeconds", config.StandardModeStablilitySeconds.ToString());
            SetSetting(fileName, "Feature_StabilityInPercentLower", config.StabilityInPercentLower.ToString());
            SetSetting(fileName, "Feature_StabilityInPercentUpper", config.StabilityInPercentUpper.ToString());
            SetSetting(fileName, "Feature_StabilityValueInSingleSideLower_kPa", config.StabilityValueInSingleSideLower_kPa.ToString());
            SetSetting(fileName, "Feature_StabilityValueInSingleSideUpper_kPa", config.StabilityValueInSingleSideUpper_kPa.ToString());
            SetSetting(fileName, "Feature_StabilitySecondLower", config.StabilitySecondLower.ToString());
            SetSetting(fileName, "Feature_StabilitySecondUpper", config.StabilitySecondUpper.ToString());
            SetSetting(fileName, "Feature_PressureSupplyAbility_Lower_kPa_Abs", config.PressureSupplyAbility_Lower_kPa_Abs.ToString());
            SetSetting(fileName, "Feature_PressureSupplyAbility_Upper_kPa_Abs", config.PressureSupplyAbility_Upper_kPa_Abs.ToString());
            SetSetting(fileName, "Feature_SupplySourceUpperLimit_kPa", config.SupplySourceUpperLimit_kPa.ToString());
            SetSetting(fileName, "Feature_SupplySourceTestUpperLimit_kPa", config.SupplySourceTestUpperLimit_kPa.ToString());

            // One save follows the last key, for the file that was passed in.
            SaveMfrConfig(fileName);
        }
        /// <summary>
        /// Fills _MfrConfigs from two folders, the current manufacturer config path first and then
        /// its BoardFeature subfolder, into the same dictionary. Every getter here reads only from
        /// _MfrConfigs, so file values appear only after this has run. Until then lookups run
        /// against an empty dictionary and the getters return their defaults.
        /// </summary>
        public static void LoadProduct()
        {
            LoadDirectory(ConfigDefine.ConfigPath_Current_Mfr, _MfrConfigs);
            LoadDirectory(Path.Combine(ConfigDefine.ConfigPath_Current_Mfr, "BoardFeature"), _MfrConfigs);
        }



        #region 特征量

        /// <summary>
        /// Builds product feature settings from the ProductInfo file, the same file
        /// GetProductInfoConfig reads. Each key is optional and keeps the ProductFeatureConfig
        /// default when missing or unparsable. Two exceptions: AppList is always rebuilt in this
        /// method, and ImportanceUsersDiagnosis is replaced by a new list whenever its key holds
        /// non-empty text.
        /// </summary>
        public static ProductFeatureConfig GetProductFeatureConfig()
        {
            ProductFeatureConfig config = new ProductFeatureConfig();
            Setting setting = null;

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_IsSupportPressureTypeChange");
            if (setting != null)
            {
                bool IsSupportPressureTypeChange = false;
                if (bool.TryParse(setting.Value, out IsSupportPressureTypeChange))
                    config.IsSupportPressureTypeChange = IsSupportPressureTypeChange;
            }

            // The default pressure type is read from the member name that SetProductFeatureConfig
            // writes with ToString.
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_DefaultPressureType");
            if (setting != null)
            {
                PressureType DefaultPressureType;
                if (Enum.TryParse(setting.Value, out DefaultPressureType))
                    config.DefaultPressureType = DefaultPressureType;
            }

            // Empty text is ignored, so a blank Product_Language keeps the default instead of
            // clearing it.
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_Language");
            if (setting != null)
            {
                if (!String.IsNullOrEmpty(setting.Value))
                {
                    config.Language = setting.Value;
                }
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_IsCustomLanguage");
            if (setting != null)
            {
                bool IsCustomLanguage = false;
                if (bool.TryParse(setting.Value, out IsCustomLanguage))
                    config.IsCustomLanguage = IsCustomLanguage;
            }

            // The language list is written by SetProductFeatureConfig as a comma-joined string and
            // split back here.
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_Languages");
            if (setting != null)
            {
                // A non-empty string always splits into at least one element, so any non-empty
                // text replaces the list. Entries are kept exactly as split: "en, zh" keeps the
                // leading space in its second entry, and "en,,zh" yields an empty middle entry.
                if (!String.IsNullOrEmpty(setting.Value) && setting.Value.Split(',').ToList().Count > 0)
                {
                    config.Languages = setting.Value.Split(',').ToList();
                }
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_ImportanceUsersDiagnosis");
            if (setting != null)
            {
                // Each comma-separated entry that int.TryParse accepts is appended in order, and
                // the rest are skipped. "3,x,5" gives [3, 5]. "x" gives an empty list, which still
                // replaces the default.
                if (!String.IsNullOrEmpty(setting.Value) && setting.Value.Split(',').ToList().Count > 0)
                {
                    config.ImportanceUsersDiagnosis = new List<int>();
                    foreach (string user in setting.Value.Split(',').ToList())
                    {
                        int importancelevel = 1;
                        if (int.TryParse(user, out importancelevel))
                            config.ImportanceUsersDiagnosis.Add(importancelevel);
                    }
                }
            }

            // AppList starts with every AppName member in the order Enum.GetValues returns them.
            // It stays that way unless Product_AppNameList yields at least one valid name.
            config.AppList = new List<AppName>();
            foreach (AppName item in Enum.GetValues(typeof(AppName)))
            {
                config.AppList.Add(item);
            }
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_AppNameList");
            // The null-conditional chain skips this block when the setting or its Value is null.
            // An empty string splits into one empty entry, so the block runs, but that entry fails
            // Enum.TryParse, appnames stays empty and the full list is kept.
            if (setting?.Value?.Split(",")?.ToList()?.Count > 0)
            {
                List<AppName> appnames = new List<AppName>();
                foreach (var item in setting.Value.Split(",").ToList())
                {
                    AppName appname;
                    // Enum.TryParse without an ignoreCase argument matches names case-sensitively
                    // and also accepts numeric text. IsDefined drops numbers that match no member.
                    // Duplicates are not removed, so a name listed twice appears twice.
                    if (Enum.TryParse(item, out appname) && Enum.IsDefined(appname))
                    {
                        appnames.Add(appname);
                    }
                }
                // Only a list with at least one valid name replaces the default. A key that holds
                // only unknown names behaves as if it were absent.
                if (appnames.Count > 0)
                {
                    // Sorting compares the enums' underlying values, so the order written in the
                    // file is not kept. The list comes out in member-value order, like the default
                    // list.
                    appnames.Sort();
                    config.AppList = appnames;
                }
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_IsFactoryRequestFlagSet");
            if (setting != null)
            {
                bool IsFactoryRequestFlagSet = false;
                if (bool.TryParse(setting.Value, out IsFactoryRequestFlagSet))
                    config.IsFactoryRequestFlagSet = IsFactoryRequestFlagSet;
            }

            // Product_Const850Config packs four feature flags into one byte, written by
            // SetProductFeatureConfig.
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_Const850Config");
            if (setting != null)
            {
                byte const850ConfigValue;
                // The byte is a bit set: bit 0 is the expansion interface, bit 1 external PM, bit
                // 2 CC30 and bit 3 high-precision PM. A stored "5" (binary 0101) enables the
                // expansion interface and CC30. Bits 4 to 7 are not read, so "21" gives the same
                // flags as "5". Text outside 0 to 255 fails byte.TryParse and leaves
                // Const850Config as it was.
                if (byte.TryParse(setting.Value, out const850ConfigValue))
                {
                    // A new Const850Config replaces the existing one, so any field not set here,
                    // such as the precision limits, starts from that type's defaults. That is why
                    // the limit keys are read after this block: reading them first would lose them
                    // to this replacement.
                    Const850Config t = new Const850Config();
                    t.IsExpansionInterfaceEnabled = (const850ConfigValue & (1 << 0)) != 0;
                    t.IsExternalPMEnabled = (const850ConfigValue & (1 << 1)) != 0;
                    t.IsCC30Enabled = (const850ConfigValue & (1 << 2)) != 0;
                    t.IsHighPrecisionPMEnabled = (const850ConfigValue & (1 << 3)) != 0;
                    config.Const850Config = t;
                }
            }

            // The limits go into whatever Const850Config the product config holds at this point.
            // That is the one just built from the bitmask, or the one ProductFeatureConfig began
            // with if the bitmask key was missing or did not parse.
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_AllowedPrecisionLowLimit");
            if (setting != null)
            {
                double AllowedPrecisionLowLimit;
                if (double.TryParse(setting.Value, out AllowedPrecisionLowLimit))
                    config.Const850Config.AllowedPrecisionLowLimit = AllowedPrecisionLowLimit;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_AllowedPrecisionHighLimit");
            if (setting != null)
            {
                double AllowedPrecisionHighLimit;
                if (double.TryParse(setting.Value, out AllowedPrecisionHighLimit))
                    config.Const850Config.AllowedPrecisionHighLimit = AllowedPrecisionHighLimit;
            }
            // The returned object is newly built on every call and shares no mutable state with
            // _MfrConfigs.
            return config;
        }

        /// <summary>
        /// Writes the product feature keys back to ProductInfo and, unlike the other setters here,
        /// returns SaveMfrConfig's result. Languages, Const850Config and ImportanceUsersDiagnosis
        /// are dereferenced without a null check, so the caller must supply all three.
        /// </summary>
        public static bool SetProductFeatureConfig(ProductFeatureConfig config)
        {
            ConfigFileName fileName = ConfigFileName.ProductInfo;
            SetSetting(fileName, "Product_IsSupportPressureTypeChange", config.IsSupportPressureTypeChange.ToString());
            SetSetting(fileName, "Product_DefaultPressureType", config.DefaultPressureType.ToString());
            // The languages are joined with a comma, the separator the getter splits on. Entries
            // that themselves contain a comma would come back as several languages.
            SetSetting(fileName, "Product_Languages", String.Join(',', config.Languages));
            // Integers join as, for example, "3,5", which the getter splits and parses back to [3,
            // 5].
            SetSetting(fileName, "Product_ImportanceUsersDiagnosis", String.Join(',', config.ImportanceUsersDiagnosis));
            SetSetting(fileName, "Product_Language", config.Language);
            SetSetting(fileName, "Product_IsCustomLanguage", config.IsCustomLanguage.ToString());
            // AppName values join by member name, the form Enum.TryParse in the getter reads back
            // and sorts.
            SetSetting(fileName, "Product_AppNameList", String.Join(",", config.AppList));
            SetSetting(fileName, "Product_IsFactoryRequestFlagSet", config.IsFactoryRequestFlagSet.ToString());
            // The byte is rebuilt from the four flags, the inverse of the getter's bit tests.
            // Expansion interface and CC30 enabled give 1 | 4 = 5, stored as "5". Bits 4 to 7 seen
            // on read are not kept, so a stored 21 is saved back as 5.
            byte Const850Config = 0;
            if (config.Const850Config.IsExpansionInterfaceEnabled)
                Const850Config |= (1 << 0);
            if (config.Const850Config.IsExternalPMEnabled)
                Const850Config |= (1 << 1);
            if (config.Const850Config.IsCC30Enabled)
                Const850Config |= (1 << 2);
            if (config.Const850Config.IsHighPrecisionPMEnabled)
                Const850Config |= (1 << 3);
            SetSetting(fileName, "Product_Const850Config", Const850Config.ToString());

            // The precision limits are separate keys outside the byte, written with
            // current-culture double formatting to match the getter's double.TryParse.
            SetSetting(fileName, "Product_AllowedPrecisionLowLimit", config.Const850Config.AllowedPrecisionLowLimit.ToString());
            SetSetting(fileName, "Product_AllowedPrecisionHighLimit", config.Const850Config.AllowedPrecisionHighLimit.ToString());

            // The save result reaches the caller, so a false here means the ProductInfo file was
            // not persisted, even though the in-memory keys above were already updated.
            return SaveMfrConfig(fileName);
        }

        #endregion

        #region 产品信息

        /// <summary>
        /// Copies eight ProductInfo strings into a new ProductInfoConfig without parsing or
        /// validation. Any present key, even one with an empty value, overwrites the default, while
        /// a missing key leaves it.
        /// </summary>
        public static ProductInfoConfig GetProductInfoConfig()
        {
            ProductInfoConfig config = new ProductInfoConfig();
            Setting setting = null;

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_SN");
            if (setting != null)
            {
                config.SN = setting.Value;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_Model");
            if (setting != null)
            {
                config.Model = setting.Value;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_Tag");
            if (setting != null)
            {
                config.Tag = setting.Value;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_Name");
            if (setting != null)
            {
                config.Name = setting.Value;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_FactoryName");
            if (setting != null)
            {
                config.FactoryName = setting.Value;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_BoardID");
            if (setting != null)
            {
                config.BoardID = setting.Value;
            }

            // Manufacture and ex-factory dates stay as the stored text. No date parsing happens
            // here, unlike the authorization dates further down.
            setting = GetSetting(ConfigFileName.ProductInfo, "Product_ManufactureDate");
            if (setting != null)
            {
                config.ManufactureDate = setting.Value;
            }

            setting = GetSetting(ConfigFileName.ProductInfo, "Product_ExfactoryDate");
            if (setting != null)
            {
                config.ExfactoryDate = setting.Value;
            }
            return config;
        }

        /// <summary>
        /// Writes the same eight keys back unchanged and saves ProductInfo once. This file also
        /// holds the keys of SetProductFeatureConfig, so both setters update the same ProductInfo
        /// entry in _MfrConfigs before their own saves.
        /// </summary>
        public static void SetProductInfoConfig(ProductInfoConfig config)
        {
            ConfigFileName fileName = ConfigFileName.ProductInfo;

            SetSetting(fileName, "Product_SN", config.SN);
            SetSetting(fileName, "Product_Model", config.Model);
            SetSetting(fileName, "Product_Tag", config.Tag);
            SetSetting(fileName, "Product_Name", config.Name);
            SetSetting(fileName, "Product_FactoryName", config.FactoryName);
            SetSetting(fileName, "Product_BoardID", config.BoardID);
            SetSetting(fileName, "Product_ManufactureDate", config.ManufactureDate);
            SetSetting(fileName, "Product_ExfactoryDate", config.ExfactoryDate);

            // The save covers the whole ProductInfo entry, so feature keys changed in memory but
            // not yet saved are persisted along with the identity keys.
            SaveMfrConfig(fileName);
        }

        #endregion

        #region 授权

        /// <summary>
        /// 设置当前授权版本配置
        /// </summary>
        /// <param name="config">当前授权版本</param>
        public static void SetAuthorizationExpirationConfig(AuthorizationExpirationConfig config)
        {
            // Writes the enable flag, the prompt value, five authorization flags and ten dates to
            // the AuthorizationExpirationConfig file, then saves once.
            ConfigFileName fileName = ConfigFileName.AuthorizationExpirationConfig;

            SetSetting(fileName, "AuthorizationExpirationConfig_Enable", config.Enable.ToString());
            SetSetting(fileName, "AuthorizationExpirationConfig_AdvancePrompt", config.AdvancePrompt.ToString());
            SetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T0", config.IsAuthorized_T0.ToString());
            SetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T1", config.IsAuthorized_T1.ToString());
            SetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T2", config.IsAuthorized_T2.ToString());
            SetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T3", config.IsAuthorized_T3.ToString());
            SetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T4", config.IsAuthorized_T4.ToString());
            // Dates use the custom pattern yyyy-MM-dd, so the time of day is dropped. A value with
            // an afternoon time reads back through the getter as midnight of the same day.
            SetSetting(fileName, "AuthorizationExpirationConfig_T0", config.T0.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T1", config.T1.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T2", config.T2.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T3", config.T3.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T4", config.T4.ToString("yyyy-MM-dd"));
            // The _Old dates are written under their own keys with the same pattern, so the
            // current and _Old values of each index are stored and read independently.
            SetSetting(fileName, "AuthorizationExpirationConfig_T0_Old", config.T0_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T1_Old", config.T1_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T2_Old", config.T2_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T3_Old", config.T3_Old.ToString("yyyy-MM-dd"));
            SetSetting(fileName, "AuthorizationExpirationConfig_T4_Old", config.T4_Old.ToString("yyyy-MM-dd"));

            SaveMfrConfig(fileName);
        }
        /// <summary>
        /// 获取客户授权版本配置
        /// </summary>
        /// <returns>授权配置文件</returns>
        public static AuthorizationExpirationConfig GetAuthorizationExpirationConfig()
        {

            // Reads each authorization key independently. A missing key or failed parse leaves the
            // AuthorizationExpirationConfig default for that field only, so an unreadable T2, for
            // example, does not stop T3 from loading.
            AuthorizationExpirationConfig config = new AuthorizationExpirationConfig();
            Setting setting = null;
            ConfigFileName fileName = ConfigFileName.AuthorizationExpirationConfig;

            setting = GetSetting(fileName, "AuthorizationExpirationConfig_Enable");
            if (setting != null)
            {
                bool Enable;
                if (bool.TryParse(setting.Value, out Enable))
                {
                    config.Enable = Enable;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_AdvancePrompt");
            if (setting != null)
            {
                int AdvancePrompt;
                // AdvancePrompt is written by the setter with int ToString and needs whole-number
                // text to be read back.
                if (int.TryParse(setting.Value, out AdvancePrompt))
                {
                    config.AdvancePrompt = AdvancePrompt;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T0");
            if (setting != null)
            {
                bool IsAuthorized_T0;
                if (bool.TryParse(setting.Value, out IsAuthorized_T0))
                {
                    config.IsAuthorized_T0 = IsAuthorized_T0;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T1");
            if (setting != null)
            {
                bool IsAuthorized_T1;
                if (bool.TryParse(setting.Value, out IsAuthorized_T1))
                {
                    config.IsAuthorized_T1 = IsAuthorized_T1;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T2");
            if (setting != null)
            {
                bool IsAuthorized_T2;
                if (bool.TryParse(setting.Value, out IsAuthorized_T2))
                {
                    config.IsAuthorized_T2 = IsAuthorized_T2;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T3");
            if (setting != null)
            {
                bool IsAuthorized_T3;
                if (bool.TryParse(setting.Value, out IsAuthorized_T3))
                {
                    config.IsAuthorized_T3 = IsAuthorized_T3;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_IsAuthorized_T4");
            if (setting != null)
            {
                bool IsAuthorized_T4;
                if (bool.TryParse(setting.Value, out IsAuthorized_T4))
                {
                    config.IsAuthorized_T4 = IsAuthorized_T4;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T0");
            if (setting != null)
            {
                DateTime T0;
                // DateTime.TryParse uses the current culture, but accepts the yyyy-MM-dd text the
                // setter writes. The result carries no offset, so its Kind is Unspecified and its
                // time is midnight.
                if (DateTime.TryParse(setting.Value, out T0))
                {
                    config.T0 = T0;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T1");
            if (setting != null)
            {
                DateTime T1;
                if (DateTime.TryParse(setting.Value, out T1))
                {
                    config.T1 = T1;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T2");
            if (setting != null)
            {
                DateTime T2;
                if (DateTime.TryParse(setting.Value, out T2))
                {
                    config.T2 = T2;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T3");
            if (setting != null)
            {
                DateTime T3;
                if (DateTime.TryParse(setting.Value, out T3))
                {
                    config.T3 = T3;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T4");
            if (setting != null)
            {
                DateTime T4;
                if (DateTime.TryParse(setting.Value, out T4))
                {
                    config.T4 = T4;
                }
            }
            // The five _Old dates go through the same TryParse path as T0 to T4, each falling back
            // to its own default.
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T0_Old");
            if (setting != null)
            {
                DateTime T0_Old;
                if (DateTime.TryParse(setting.Value, out T0_Old))
                {
                    config.T0_Old = T0_Old;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T1_Old");
            if (setting != null)
            {
                DateTime T1_Old;
                if (DateTime.TryParse(setting.Value, out T1_Old))
                {
                    config.T1_Old = T1_Old;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T2_Old");
            if (setting != null)
            {
                DateTime T2_Old;
                if (DateTime.TryParse(setting.Value, out T2_Old))
                {
                    config.T2_Old = T2_Old;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T3_Old");
            if (setting != null)
            {
                DateTime T3_Old;
                if (DateTime.TryParse(setting.Value, out T3_Old))
                {
                    config.T3_Old = T3_Old;
                }
            }
            setting = GetSetting(fileName, "AuthorizationExpirationConfig_T4_Old");
            if (setting != null)
            {
                DateTime T4_Old;
                if (DateTime.TryParse(setting.Value, out T4_Old))
                {
                    config.T4_Old = T4_Old;
                }
            }
            // The returned object is rebuilt on every call, so a change made through
            // SetAuthorizationExpirationConfig shows in the next call that reads the same
            // dictionary.
            return config;
        }

        #endregion

        #endregion

        #region 指令集配置
        /// <summary>
        /// 获取指令集
        /// </summary>
        public static InstructionConfig GetInstructionConfig()
        {
            // Parses the Items key of the Instruction file with
            // InstructionConfig.ParaseItemsFromText, then makes sure an item named SCPI is
            // present.
            InstructionConfig config = new InstructionConfig();
            Setting setting = null;
            ConfigFileName fileName = ConfigFileName.Instruction;

            setting = GetSetting(fileName, "Items");
            if (setting != null)
            {
                // Empty or missing text skips parsing and leaves Items as the new
                // InstructionConfig provides it before the SCPI check.
                if (!String.IsNullOrEmpty(setting.Value))
                {
                    // 解析
                    config.Items.AddRange(InstructionConfig.ParaseItemsFromText(setting.Value));
                }
            }
            // SCPI is inserted at index 0, with an empty second argument, only when no item is
            // named exactly "SCPI" (case-sensitive). An existing SCPI item keeps its position and
            // content. Parsed items A, B become SCPI, A, B, and an empty list becomes just SCPI.
            if (config.Items.Count == 0 || !config.Items.Exists(o => o.Name == "SCPI"))
                config.Items.Insert(0, new InstructionConfigItem("SCPI", "")); //默认SCPI指令
            return config;
        }
        /// <summary>
        /// 保存指令集
        /// </summary>
        public static void SetInstructionConfig(InstructionConfig insCfg)
        {
            // Serializes the whole item list with InstructionConfig.GetText, the counterpart of
            // the parser used by GetInstructionConfig, into the single Items key.
            ConfigFileName fileName = ConfigFileName.Instruction;

            SetSetting(fileName, "Items", InstructionConfig.GetText(insCfg.Items));

            // If the caller passes back a list from GetInstructionConfig, any SCPI item the getter
            // inserted is saved with it, so later reads find it in the file.
            SaveMfrConfig(fileName);
        }
        #endregion
        /// <summary>
        /// Looks a key up in _MfrConfigs through the three-argument GetSetting overload, using
        /// fileName.ToString() (for example "ProductInfo") as the file key. The lambda is built and
        /// invoked at once, so this acts like a direct call. Every caller here treats a null result
        /// as a missing key.
        /// </summary>
        private static Setting? GetSetting(ConfigFileName fileName, string keyName)
        {
            return new Func<Setting?>(() =>
            {
                return GetSetting(_MfrConfigs, fileName.ToString(), keyName);
            })();
        }

        /// <summary>
        /// Forwards a key write to the SetSetting overload with the shared dictionary, the file key
        /// text and a lazily built path. Every setter in this class leaves saveFlag at false and
        /// persists with SaveMfrConfig after its last key.
        /// </summary>
        private static void SetSetting(ConfigFileName fileName, string keyName, string value,
            bool saveFlag = false)
        {
            new Action(() =>
            {
                SetSetting(_MfrConfigs, fileName.ToString(), keyName, value, GetFilePath(fileName), saveFlag);
            })();
        }

        /// <summary>
        /// 获取文件的路径
        /// </summary>
        private static Lazy<string> GetFilePath(ConfigFileName fileName)
        {
            // The path lookup is wrapped in a Lazy, so ConfigDefine.ConfigPath_Current_Mfr and
            // ConfigManager.GetFilePath are evaluated only if the receiver reads Value, and only
            // at that moment. Each call creates a fresh Lazy, so nothing is cached between writes.
            Lazy<string> fileNameLazy = new Lazy<string>(() =>
            {
                string path = ConfigDefine.ConfigPath_Current_Mfr;
                return ConfigManager.GetFilePath(fileName, path);
            });

            return fileNameLazy;
        }

        /// <summary>
        /// Asks ConfigManager.SaveConfig to persist the _MfrConfigs entry named by
        /// fileName.ToString() and returns its success flag. It is the only place in this class
        /// that calls SaveConfig.
        /// </summary>
        private static bool SaveMfrConfig(ConfigFileName fileName)
        {
            return ConfigManager.SaveConfig(_MfrConfigs, fileName.ToString());
        }

        /// <summary>
        /// Static state shared by every method here, keyed by config file name text, with a
        /// SettingCollections per file. It starts empty and LoadProduct fills it. The Get methods
        /// read it, and the Set methods change it in memory before SaveMfrConfig writes a file.
        /// </summary>
        private static Dictionary<string, SettingCollections> _MfrConfigs = new Dictionary<string, SettingCollections>();
    }
}
