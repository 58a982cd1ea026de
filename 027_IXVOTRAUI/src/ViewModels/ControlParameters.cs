/*
 * Holds the observable controller settings that ControlParameterEditViewModel displays and edits.
 * Every setter goes through SetProperty, so bindings are notified only when a value actually
 * changes. PressureMedium, ControlPressureRange and BoardPMFilter are created at construction, and
 * the edit code changes their members in place, so these properties' own setters are not reached
 * by those edits. IsShowZeroReturnerLimit, EditPumpBlockingsCurrentEnable and
 * EditControlPressureRangeEnable gate the matching edit commands.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Framework;
using IXVOTRA.Common.Enum;
using System.Collections.Generic;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels
{
    public class ControlParameters : ObservableObject
    {
        /// <summary>
        /// Fields without initializers start at their type default, 0 or false.
        /// </summary>
        private double _ZeroReturnerLimitPressurekPa;

        private bool _CheckFrontDoor;

        private bool _VolumeTypeIsAdaption;

        private int _VolumeML;

        private int _ControlPressureUnitId;

        private float _ReciprocationModeDrvLowPower;
        private bool _CPSAutoCheckEnable;
        private bool _DeadBandSelfAdaptiveEnable;

        public double ZeroReturnerLimitPressurekPa
        {
            get
            {
                return _ZeroReturnerLimitPressurekPa;
            }
            set
            {
                SetProperty(ref _ZeroReturnerLimitPressurekPa, value);
            }
        }

        public bool IsShowZeroReturnerLimit
        {
            get
            {
                return _IsShowZeroReturnerLimit;
            }
            set
            {
                SetProperty(ref _IsShowZeroReturnerLimit, value);
            }
        }

        /// <summary>
        /// True by default, so the zero-returner limit command stays active unless this is cleared.
        /// </summary>
        private bool _IsShowZeroReturnerLimit = true;

        /// <summary>
        /// 压力介质类型
        /// </summary>
        public PressureMedium PressureMedium
        {
            get
            {
                return _PressureMedium;
            }
            set
            {
                SetProperty(ref _PressureMedium, value);
            }
        }

        /// <summary>
        /// The edit view model's CurrentMedium setter changes this object's Medium in place.
        /// </summary>
        private PressureMedium _PressureMedium = new PressureMedium();

        public bool CheckFrontDoor
        {
            get
            {
                return _CheckFrontDoor;
            }
            set
            {
                SetProperty(ref _CheckFrontDoor, value);
            }
        }

        public bool VolumeTypeIsAdaption
        {
            get
            {
                return _VolumeTypeIsAdaption;
            }
            set
            {
                SetProperty(ref _VolumeTypeIsAdaption, value);
            }
        }

        public int VolumeML
        {
            get
            {
                return _VolumeML;
            }
            set
            {
                SetProperty(ref _VolumeML, value);
            }
        }

        public KeyboardUnitRange ControlPressureRange
        {
            get
            {
                return _ControlPressureRange;
            }
            set
            {
                SetProperty(ref _ControlPressureRange, value);
            }
        }

        /// <summary>
        /// After a successful range edit, the bounds and symbol are rewritten on this same instance
        /// and RefreshDesc is called.
        /// </summary>
        private KeyboardUnitRange _ControlPressureRange = new KeyboardUnitRange();

        public PressureType ControlPressurePType
        {
            get
            {
                return _ControlPressurePType;
            }
            set
            {
                SetProperty(ref _ControlPressurePType, value);
            }
        }

        /// <summary>
        /// Stays None until a range edit supplies a pressure type.
        /// </summary>
        private PressureType _ControlPressurePType = PressureType.None;

        public int ControlPressureUnitId
        {
            get
            {
                return _ControlPressureUnitId;
            }
            set
            {
                SetProperty(ref _ControlPressureUnitId, value);
            }
        }

        /// <summary>
        /// Logo name and logo list, each entry a LogoParamInfo; both start empty rather than null.
        /// </summary>
        private string _CurrentLogoName = string.Empty;

        public string CurrentLogoName
        {
            get
            {
                return _CurrentLogoName;
            }
            set
            {
                SetProperty(ref _CurrentLogoName, value);
            }
        }

        public List<LogoParamInfo> LogoInfoList
        {
            get
            {
                return _LogoInfoList;
            }
            set
            {
                SetProperty(ref _LogoInfoList, value);
            }
        }

        private List<LogoParamInfo> _LogoInfoList = new List<LogoParamInfo>();

        /// <summary>
        /// Edited by the view model within the range 0 to 1.
        /// </summary>
        public float ReciprocationModeDrvLowPower
        {
            get
            {
                return _ReciprocationModeDrvLowPower;
            }
            set
            {
                SetProperty(ref _ReciprocationModeDrvLowPower, value);
            }
        }

        public bool CPSAutoCheckEnable
        {
            get
            {
                return _CPSAutoCheckEnable;
            }
            set
            {
                SetProperty(ref _CPSAutoCheckEnable, value);
            }
        }

        public bool DeadBandSelfAdaptiveEnable
        {
            get
            {
                return _DeadBandSelfAdaptiveEnable;
            }
            set
            {
                SetProperty(ref _DeadBandSelfAdaptiveEnable, value);
            }
        }

        public BoardPMFilter BoardPMFilter
        {
            get
            {
                return _BoardPMFilter;
            }
            set
            {
                SetProperty(ref _BoardPMFilter, value);
            }
        }

        /// <summary>
        /// Starts with the filter enabled, 2 s sampling and 1 to 20 s allowed.
        /// </summary>
        private BoardPMFilter _BoardPMFilter = new BoardPMFilter();

        private bool _IsSupportElectronicDecompressorShootThrough = false;

        public bool IsSupportElectronicDecompressorShootThrough
        {
            get
            {
                return _IsSupportElectronicDecompressorShootThrough;
            }
            set
            {
                SetProperty(ref _IsSupportElectronicDecompressorShootThrough, value);
            }
        }

        private bool _ElectronicDecompressorShootThrough = false;

        public bool ElectronicDecompressorShootThrough
        {
            get
            {
                return _ElectronicDecompressorShootThrough;
            }
            set
            {
                SetProperty(ref _ElectronicDecompressorShootThrough, value);
            }
        }

        /// <summary>
        /// False by default, which makes SetPumpBlockingsCurrent return immediately.
        /// </summary>
        private bool _EditPumpBlockingsCurrentEnable = false;

        public bool EditPumpBlockingsCurrentEnable
        {
            get
            {
                return _EditPumpBlockingsCurrentEnable;
            }
            set
            {
                SetProperty(ref _EditPumpBlockingsCurrentEnable, value);
            }
        }

        /// <summary>
        /// Edited by the view model within the range 1 to 6 A.
        /// </summary>
        private float _PumpBlockingsCurrent = 0.0f;

        public float PumpBlockingsCurrent
        {
            get
            {
                return _PumpBlockingsCurrent;
            }
            set
            {
                SetProperty(ref _PumpBlockingsCurrent, value);
            }
        }

        public WarningWindowSetting WarningWindowSetting
        {
            get
            {
                return _WarningWindowSetting;
            }
            set
            {
                SetProperty(ref _WarningWindowSetting, value);
            }
        }

        /// <summary>
        /// Never null at start; it begins as ManualShutdown with a 0 s delay.
        /// </summary>
        private WarningWindowSetting _WarningWindowSetting = new WarningWindowSetting();

        public bool EditControlPressureRangeEnable
        {
            get
            {
                return _EditControlPressureRangeEnable;
            }
            set
            {
                SetProperty(ref _EditControlPressureRangeEnable, value);
            }
        }

        /// <summary>
        /// True by default, so the control pressure range can be edited unless this is cleared.
        /// </summary>
        private bool _EditControlPressureRangeEnable = true;
    }
}
