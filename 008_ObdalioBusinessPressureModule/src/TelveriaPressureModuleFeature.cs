/*
 * Derives a pressure module's capabilities from its firmware version. The constructor parses the
 * category from the version, and each property combines that category with the major and minor
 * numbers. Initialize and CreatePressureRange use IsQuartzSensor and IsHighPrecision, and
 * SetReadingRate uses IsRateChangingSupportInBurstMode. Empty is the placeholder used before a
 * version has been read.
 */
using Obdalio.Business.PressureModule.Commands;
using Obdalio.Core;
using Obdalio.DotNetEx;

namespace Obdalio.Business.PressureModule
{
    public class TelveriaPressureModuleFeature
    {
        public TelveriaPressureModelCategory Category { get; protected set; }
        public XVersion SWVersion { get; protected set; }

        /// <summary>
        /// True only for CDP with major 3, 4 or 8. Such modules also get the higher-precision digit
        /// counts whatever their accuracy.
        /// </summary>
        public bool IsQuartzSensor
        {
            get
            {
                if (this.Category == TelveriaPressureModelCategory.CDP
                    && (this.SWVersion.Major == 3
                    || this.SWVersion.Major == 4
                    || this.SWVersion.Major == 8))

                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Only CDP 3.0 to 3.8 lack it; 3.9 and every other version or category report support.
        /// </summary>
        public bool IsUserCalibrationSupport
        {
            get
            {
                var isSup = true;
                switch (this.Category)
                {
                    case TelveriaPressureModelCategory.CDP:
                        {
                            if (this.SWVersion.Major == 3
                            && this.SWVersion.Minor <= 8)
                                isSup = false;
                        }
                        break;
                }

                return isSup;
            }
        }

        /// <summary>
        /// False for CDP 1.0 and 1.1 and for PMK 1.0 to 1.2; true for everything else.
        /// </summary>
        public bool IsFactoryCalibrationSupport
        {
            get
            {
                var isSup = true;

                switch (this.Category)
                {
                    case TelveriaPressureModelCategory.CDP:
                        {
                            if (this.SWVersion.Major == 1
                                && this.SWVersion.Minor < 2)
                                isSup = false;
                        }
                        break;
                    case TelveriaPressureModelCategory.PMK:
                        {
                            if (this.SWVersion.Major == 1
                                && this.SWVersion.Minor < 3)
                                isSup = false;
                        }
                        break;
                }


                return isSup;
            }
        }

        /// <summary>
        /// Read support follows write-direct support exactly.
        /// </summary>
        public bool IsCalibrationDataReadSupport { get => this.IsCalibrationDataWriteDirectSupport; }

        /// <summary>
        /// False for CDP majors 1, 2, 4 and 5 and for every DPS_EX and DPG. Others, such as CDP
        /// 3.x, report true.
        /// </summary>
        public bool IsCalibrationDataWriteDirectSupport
        {
            get
            {
                var isSup = true;

                switch (this.Category)
                {
                    case TelveriaPressureModelCategory.CDP:
                        {
                            if (this.SWVersion.Major == 1
                                || this.SWVersion.Major == 2
                                || this.SWVersion.Major == 5
                                || this.SWVersion.Major == 4)
                                isSup = false;
                        }
                        break;
                    case TelveriaPressureModelCategory.DPS_EX:
                    case TelveriaPressureModelCategory.DPG:
                        isSup = false;
                        break;
                }


                return isSup;
            }
        }

        /// <summary>
        /// For CDP, majors 1, 4 and 5, versions 2.0 to 2.2 and 7.0 to 7.5 give None; majors 3, 6
        /// and 8 give OnlyOne; others such as 2.3 or 7.6 give Both. DPS, PMK and DPG give None,
        /// while DPS_EX and any other category give Both.
        /// </summary>
        public PressureModuleCalDateSupportType CalDateSupportType
        {
            get
            {
                var calSupType = PressureModuleCalDateSupportType.Both;

                var category = this.Category;
                var ver = this.SWVersion;
                switch (category)
                {
                    case TelveriaPressureModelCategory.CDP:
                        if (ver.Major == 1
                            || ver.Major == 4
                            || ver.Major == 5
                            || (ver.Major == 2 && ver.Minor < 3)
                            || (ver.Major == 7 && ver.Minor <= 5))
                        {
                            calSupType = PressureModuleCalDateSupportType.None;
                        }
                        else if (ver.Major == 3
                            || ver.Major == 6
                            || ver.Major == 8)
                        {
                            calSupType = PressureModuleCalDateSupportType.OnlyOne;
                        }
                        else
                        {
                            calSupType = PressureModuleCalDateSupportType.Both;
                        }
                        break;
                    case TelveriaPressureModelCategory.DPS:
                    case TelveriaPressureModelCategory.PMK:
                    case TelveriaPressureModelCategory.DPG:
                        calSupType = PressureModuleCalDateSupportType.None;
                        break;
                    case TelveriaPressureModelCategory.DPS_EX:
                    default:
                        calSupType = PressureModuleCalDateSupportType.Both;
                        break;
                }

                return calSupType;
            }
        }

        /// <summary>
        /// True only for DPS_EX and categories not listed; Unkown, DPS, PMK, DPG and CDP give
        /// false.
        /// </summary>
        public bool IsOverPressureRecordSupport
        {
            get
            {
                var isSup = true;

                switch (this.Category)
                {
                    case TelveriaPressureModelCategory.Unkown:
                    case TelveriaPressureModelCategory.DPS:
                    case TelveriaPressureModelCategory.PMK:
                    case TelveriaPressureModelCategory.DPG:
                        isSup = false;
                        break;
                    case TelveriaPressureModelCategory.CDP:
                        isSup = false;
                        break;
                }

                return isSup;
            }
        }

        /// <summary>
        /// Every CDP with major 1 to 8 is false, as are DPS_EX, DPS and PMK. DPG, Unkown and CDP
        /// with any other major report true.
        /// </summary>
        public bool IsRateChangingSupportInBurstMode
        {
            get
            {
                var isSup = true;

                switch (this.Category)
                {
                    case TelveriaPressureModelCategory.CDP:
                        {
                            if (this.SWVersion.Major == 1
                                || this.SWVersion.Major == 2
                                || this.SWVersion.Major == 4
                                || this.SWVersion.Major == 5
                                || this.SWVersion.Major == 6
                                || this.SWVersion.Major == 7)
                                isSup = false;
                            else if (this.SWVersion.Major == 3
                                || this.SWVersion.Major == 8)
                                isSup = false;
                        }
                        break;
                    case TelveriaPressureModelCategory.DPS_EX:
                    case TelveriaPressureModelCategory.DPS:
                    case TelveriaPressureModelCategory.PMK:
                        isSup = false;
                        break;
                }

                return isSup;
            }
        }

        /// <summary>
        /// 38400 unless the module is CDP with major 3 or 8, which uses 4800.
        /// </summary>
        public int Baudrate
        {
            get
            {
                int baudrate = 38400;
                switch (this.Category)
                {
                    case TelveriaPressureModelCategory.CDP:
                        if (this.SWVersion.Major == 3
                            || this.SWVersion.Major == 8)
                            baudrate = 4800;
                        break;
                }
                return baudrate;
            }
        }

        /// <summary>
        /// The category comes from the version alone, so two features built from equal versions
        /// report the same capabilities.
        /// </summary>
        public TelveriaPressureModuleFeature(XVersion swVersion)
        {
            this.SWVersion = swVersion;
            this.Category = TelveriaPressureModuleCommandsFactory.ParsePressureModelCategory(swVersion);
        }

        /// <summary>
        /// Quartz sensors always count. Otherwise a %FS fraction at or below 0.0001 (0.01 %FS)
        /// counts.
        /// </summary>
        public bool IsHighPrecision(double accuracyFS)
        {
            if (this.IsQuartzSensor)
                return true;
            else if (XMath.IsLessEqual(accuracyFS, 0.0001))
                return true;
            return false;
        }

        /// <summary>
        /// Quartz sensors always count. Otherwise an FS accuracy counts only as a single value at
        /// or below 0.0001. An absolute accuracy counts when its value, taken against a Pa range
        /// with NaN limits and a NaN reading, is at most 10. Both always counts, and every other
        /// category does not. A null accuracy throws unless the sensor is quartz.
        /// </summary>
        public bool IsHighPrecision(TAccuracy accuracy)
        {
            if (this.IsQuartzSensor)
                return true;
            else
            {
                switch (accuracy.Category)
                {
                    case AccuracyCategory.FS:
                        if (accuracy is TSingleAccuracy acc_FS
                        && XMath.IsLessEqual(acc_FS.Value, 0.0001))
                            return true;
                        break;
                    case AccuracyCategory.AbsoluteValue:
                        var value = accuracy.GetAccuracyAbsValue(new TRange("", PressureUnit.Pa, double.NaN, double.NaN, 6), double.NaN);
                        if (XMath.IsLessEqual(value, 10))
                            return true;

                        break;
                    case AccuracyCategory.Both:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// IsNullOrEmpty compares by reference with this instance, so a feature newly built from an
        /// empty version is not treated as empty.
        /// </summary>
        public static TelveriaPressureModuleFeature Empty = new TelveriaPressureModuleFeature(new XVersion(string.Empty));
        public static bool IsNullOrEmpty(TelveriaPressureModuleFeature feature)
        {
            if (feature == null || feature == Empty)
                return true;
            return false;
        }
    }
}
