/*
 * Lets the user review and edit the pressure points for one module's system calibration before
 * starting the multipoint run. The constructor loads the point list and its limits for the module
 * and role through InitSysCalPoint, and in single mode uses one 100 kPa point converted to the
 * module's unit. It also loads the height correction settings. EditPoint replaces the selected
 * grid point through a keypad limited to the module range, and PressureAltitudeEdit edits the head
 * height and sends it to the service. SavePoint checks point spacing, removes duplicates and
 * sorts, opens SysCalMultipointWindow, then closes this window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using MaterialDesignThemesBase;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.API.Module;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;
using Obdalio.Core;

namespace IXVOTRA.UI.ViewModels;

public class SysCalPointEditViewModel : WindowViewModelBase
{
	private HeightCorrection heightCorrection;

	/// <summary>
	/// When true, InitSysCalPoint replaces the module's point list with a single point.
	/// </summary>
	private bool IsSingleCalibration;

	public CalibrationRole Role = CalibrationRole.NormalUser;

	public int ModuleIndex { get; set; }

	public double LowLim { get; set; }

	public double HighLim { get; set; }

	private int _GridSelIndex;

	public int GridSelIndex
	{
		get
		{
			return _GridSelIndex;
		}
		set
		{
			SetProperty(ref _GridSelIndex, value, "GridSelIndex");
		}
	}

	private bool _IsShowHeight = true;

	public bool IsShowHeight
	{
		get
		{
			return _IsShowHeight;
		}
		set
		{
			SetProperty(ref _IsShowHeight, value, "IsShowHeight");
		}
	}

	private string _PressureAltitude = "0";

	public string PressureAltitude
	{
		get
		{
			return _PressureAltitude;
		}
		set
		{
			SetProperty(ref _PressureAltitude, value, "PressureAltitude");
		}
	}

	private string _AltitudeTip = "∆H=0";

	public string AltitudeTip
	{
		get
		{
			return _AltitudeTip;
		}
		set
		{
			SetProperty(ref _AltitudeTip, value, "AltitudeTip");
		}
	}

	private string _PressureSouce;

	public string CurrentPressureSource
	{
		get
		{
			return _PressureSouce;
		}
		set
		{
			SetProperty(ref _PressureSouce, value, "CurrentPressureSource");
		}
	}

	private List<string> _PressureSouceList = new List<string>();

	public List<string> PressureSouceList
	{
		get
		{
			return _PressureSouceList;
		}
		set
		{
			SetProperty(ref _PressureSouceList, value, "PressureSouceList");
		}
	}

	private bool _IsShowHeightAndSource = true;

	public bool IsShowHeightAndSource
	{
		get
		{
			return _IsShowHeightAndSource;
		}
		set
		{
			SetProperty(ref _IsShowHeightAndSource, value, "IsShowHeightAndSource");
		}
	}

	private string _Unit;

	public string Unit
	{
		get
		{
			return _Unit;
		}
		set
		{
			SetProperty(ref _Unit, value, "Unit");
		}
	}

	private ObservableCollection<double> _Calpoints;

	public ObservableCollection<double> Calpoints
	{
		get
		{
			return _Calpoints;
		}
		set
		{
			SetProperty(ref _Calpoints, value, "Calpoints");
		}
	}

	private SysCalibrationModuleInfo _CalModule;

	public SysCalibrationModuleInfo CalModule
	{
		get
		{
			return _CalModule;
		}
		set
		{
			SetProperty(ref _CalModule, value, "CalModule");
		}
	}

	private int _PressureSourceWidth = 528;

	public int PressureSourceWidth
	{
		get
		{
			return _PressureSourceWidth;
		}
		set
		{
			SetProperty(ref _PressureSourceWidth, value, "PressureSourceWidth");
		}
	}

	public ICommand SavePointCommand { get; set; }

	public ICommand EditPointCommand { get; set; }

	public ICommand PressureAltitudeEditCommand { get; set; }

	public SysCalPointEditViewModel(SysCalibrationModuleInfo module, CalibrationRole role, bool isSingleCal = false)
	{
		ModuleIndex = module.ModuleIndex;
		CalModule = module;
		Role = role;
		IsSingleCalibration = isSingleCal;
		LanguageResource language = LanguageHelper.LanguageResource;
		ControllerBoardType boardType = ControllerAPI.GetLiveData().BoardType;
		PressureSouceList.AddRange(new string[2]
		{
			language["LAN_ExternalPressure"],
			language["LAN_InternalPressure"]
		});
		// PMC and PMCDualCell modules hide the height and source choices and use external
		// pressure. All other modules default to internal pressure.
		if (module.CalModuleType == BoardPMType.PMC || module.CalModuleType == BoardPMType.PMCDualCell)
		{
			IsShowHeightAndSource = false;
			CurrentPressureSource = language["LAN_ExternalPressure"];
		}
		else
		{
			CurrentPressureSource = language["LAN_InternalPressure"];
		}
		ModuleAPI.GetModuleInfoByIndex(ModuleIndex);
		EditPointCommand = new RelayCommand<double>(EditPoint);
		SavePointCommand = new RelayCommand(SavePoint);
		PressureAltitudeEditCommand = new RelayCommand(PressureAltitudeEdit);
		InitSysCalPoint();
		InitHeighCorrectionConfig();
	}

	/// <summary>
	/// Rebuilds Calpoints on each call. The Low and High values read here bound the keypad in
	/// EditPoint and set the spacing limits in SavePoint. Points are parsed with double.Parse under
	/// the current culture.
	/// </summary>
	public void InitSysCalPoint()
	{
		Calpoints = new ObservableCollection<double>();
		NngModuleCalPointList NngModuleCalPointList = ModuleAPI.ReadModuleCalPointList(ModuleIndex, Role);
		Unit = NngModuleCalPointList.UnitText;
		LowLim = NngModuleCalPointList.Low;
		HighLim = NngModuleCalPointList.High;
		if (IsSingleCalibration)
		{
			PressureUnit pu = Units.GetUnitById(CalModule.UnitId) as PressureUnit;
			double defaultSinglePressureKPa = 100f;
			double SinglePressure = ServiceAPI.UnitConvertFromKPa(defaultSinglePressureKPa, pu);
			Calpoints.Add(SinglePressure);
		}
		else
		{
			foreach (string item in NngModuleCalPointList.PointList)
			{
				Calpoints.Add(double.Parse(item));
			}
		}
	}

	private void InitHeighCorrectionConfig()
	{
		heightCorrection = CommonData.GetCalibrationHeightCorrection();
		PressureAltitude = heightCorrection.HeightText;
	}

	private void PressureAltitudeEdit()
	{
		// The dialog edits heightCorrection in place. Its values are then read back, copied into
		// an NngHeightCorrection and sent to the service whatever the dialog returned.
		new ACHeadHeightSettingWindow(heightCorrection).ShowDialog();
		PressureAltitude = heightCorrection.HeightText;
		// Only the sign of the height is shown: 0 gives "∆H=0", -2 gives "∆H<0" and 3 gives
		// "∆H>0".
		AltitudeTip = ((heightCorrection.Height == 0.0) ? "∆H=0" : ((heightCorrection.Height < 0.0) ? "∆H<0" : "∆H>0"));
		NngHeightCorrection nngHeightCorrection = new NngHeightCorrection();
		nngHeightCorrection.Height = heightCorrection.Height;
		nngHeightCorrection.Gravity = heightCorrection.Gravity;
		nngHeightCorrection.Density = heightCorrection.Density;
		nngHeightCorrection.Temperature = heightCorrection.Temperature;
		nngHeightCorrection.IsMetric = heightCorrection.IsMetric;
		nngHeightCorrection.TemperatureUnitId = heightCorrection.TemperatureUnitId;
		ServiceAPI.SetPressureAltitude(nngHeightCorrection);
	}

	/// <summary>
	/// Negative points are checked only when LowLim is below zero, with a minimum gap of 5% of
	/// |LowLim|. Positive points need 5% of the full span, and zero is in neither check. For LowLim
	/// -100 and HighLim 700, negative gaps must reach 5 and positive gaps 40, so the points 100 and
	/// 130 are rejected.
	/// </summary>
	private void SavePoint()
	{
		LanguageResource language = LanguageHelper.LanguageResource;
		if (LowLim < 0.0)
		{
			List<double> list = (from o in Calpoints
				where o < 0.0
				orderby o ascending
				select o).ToList();
			if (list.Count > 1)
			{
				double minDistance = Math.Abs(LowLim) * 0.05;
				for (int i = 0; i < list.Count - 1; i++)
				{
					double distance = Math.Abs(list[i] - list[i + 1]);
					if (distance < minDistance)
					{
						// The gap is printed with seven decimals and then trimmed, so 40 becomes
						// "40.0000000", then "40.", then "40".
						string message = string.Format(language["LAN_IntervalIsTooSmall"], list[i] + "、" + list[i + 1], minDistance.ToString("F7").TrimEnd('0').Trim('.') + " " + CalModule.Unit);
						new ErrorInfoDialog(language["LAN_Tip"], message).ShowDialog();
						return;
					}
				}
			}
		}
		List<double> list2 = (from o in Calpoints
			where o > 0.0
			orderby o ascending
			select o).ToList();
		if (list2.Count > 1)
		{
			double minDistance2 = Math.Abs(HighLim - LowLim) * 0.05;
			for (int j = 0; j < list2.Count - 1; j++)
			{
				double distance2 = Math.Abs(list2[j] - list2[j + 1]);
				if (distance2 < minDistance2)
				{
					string message2 = string.Format(language["LAN_IntervalIsTooSmall"], list2[j] + "、" + list2[j + 1], minDistance2.ToString("F7").TrimEnd('0').Trim('.') + " " + CalModule.Unit);
					new ErrorInfoDialog(language["LAN_Tip"], message2).ShowDialog();
					return;
				}
			}
		}
		// ConvertMultipointCalInfo also replaces Calpoints with the deduplicated, sorted list. The
		// source counts as internal only when the selection equals the localized internal-pressure
		// text.
		ObservableCollection<MultipointCalInfo> multipointCalInfos = ConvertMultipointCalInfo();
		bool isInternal = CurrentPressureSource.Equals(LanguageHelper.LanguageResource["LAN_InternalPressure"]);
		new SysCalMultipointWindow(CalModule, multipointCalInfos, Role, isInternal, heightCorrection, IsSingleCalibration).ShowDialog();
		Cancel();
	}

	/// <summary>
	/// Sorts the points ascending after removing duplicates, rebinds Calpoints, and builds one
	/// entry per point whose ID is its index and whose real value shows "---". Only the first entry
	/// starts active, and First throws InvalidOperationException when there are no points.
	/// </summary>
	private ObservableCollection<MultipointCalInfo> ConvertMultipointCalInfo()
	{
		ObservableCollection<MultipointCalInfo> multipointCalInfos = new ObservableCollection<MultipointCalInfo>();
		List<double> points = DelRepeat(Calpoints.ToList());
		points.Sort();
		Calpoints = new ObservableCollection<double>(points);
		for (int i = 0; i < Calpoints.Count; i++)
		{
			multipointCalInfos.Add(new MultipointCalInfo
			{
				CalibrationPoint = Calpoints[i].ToString(),
				ID = i,
				RealCalValue = "---",
				StandardCalValue = Calpoints[i].ToString(),
				IsActive = false,
				IsStable = false
			});
		}
		multipointCalInfos.First().IsActive = true;
		return multipointCalInfos;
	}

	/// <summary>
	/// The keypad limits input to LowLim through HighLim. A value that already exists at another
	/// index is rejected with a dialog, while re-entering the selected point's own value is
	/// accepted. Matching uses exact double equality.
	/// </summary>
	private void EditPoint(double value)
	{
		string desTip = "";
		ValueRangeType valueRange = new ValueRangeType(LowLim, HighLim, desTip);
		DigitalKeyboard dkDlg = new DigitalKeyboard("", valueRange, value.ToString());
		bool? dialogResult = dkDlg.ShowDialog();
		if (dialogResult.HasValue && dialogResult.Value)
		{
			double input = double.Parse(dkDlg.ReturnValue);
			int index = Calpoints.IndexOf(input);
			if (index >= 0 && index != GridSelIndex)
			{
				LanguageResource language = LanguageHelper.LanguageResource;
				new ErrorInfoDialog(language["LAN_Tip"], language["LAN_ExistsSameCalibrationPoint"]).ShowDialog();
			}
			else
			{
				Calpoints[GridSelIndex] = double.Parse(dkDlg.ReturnValue);
			}
		}
	}

	/// <summary>
	/// A HashSet gives no particular order, which is why ConvertMultipointCalInfo sorts the result
	/// afterwards.
	/// </summary>
	private List<double> DelRepeat(List<double> list)
	{
		return new List<double>(new HashSet<double>(list));
	}
}
