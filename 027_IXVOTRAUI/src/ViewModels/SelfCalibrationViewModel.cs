/*
 * Runs either valve self-calibration or liquid source module calibration on the controller, chosen
 * by the constructor flag, and shows its live progress. The constructor fills the title and the
 * last-date text, switches the controller into self-calibration mode and subscribes to live data.
 * Start asks for confirmation and sends the matching start request. Each live packet is copied
 * into the bound LiveData and judged by JudgeRunningStatus, which detects completion, error or a
 * status change and then stops the run. GoBack and GoHomepage leave self-calibration mode and
 * unsubscribe, asking first when a run is in progress.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngComm.BusinessModel.Controller;
using IXVOTRA.NngComm.BusinessModel.Module;
using IXVOTRA.NngComm.BusinessModel.SysData;
using IXVOTRA.UI.MasterStyle;
using IXVOTRA.UI.Views;

namespace IXVOTRA.UI.ViewModels;

public class SelfCalibrationViewModel : WindowViewModelBase
{
	private NngCalibrationRole _Role;

	private string _Title;

	public ICommand StartCommand { get; private set; }

	public ICommand StopCommand { get; private set; }

	public ICommand RestoreFactoryCommand { get; private set; }

	public ICommand RestoreFactorySourceCalibrationCommand { get; private set; }

	private bool _IsSelfCalibration = false;

	public bool IsSelfCalibration
	{
		get
		{
			return _IsSelfCalibration;
		}
		set
		{
			SetProperty(ref _IsSelfCalibration, value, "IsSelfCalibration");
		}
	}

	public string Title
	{
		get
		{
			return _Title;
		}
		set
		{
			SetProperty(ref _Title, value, "Title");
		}
	}

	private string _DateTipText;

	public string DateTipText
	{
		get
		{
			return _DateTipText;
		}
		set
		{
			SetProperty(ref _DateTipText, value, "DateTipText");
		}
	}

	private string _DateText = "2022/11/05";

	public string DateText
	{
		get
		{
			return _DateText;
		}
		set
		{
			SetProperty(ref _DateText, value, "DateText");
		}
	}

	private bool _IsInProgress;

	public bool IsInProgress
	{
		get
		{
			return _IsInProgress;
		}
		set
		{
			SetProperty(ref _IsInProgress, value, "IsInProgress");
		}
	}

	private LiveData _LiveData = new LiveData();

	public LiveData LiveData
	{
		get
		{
			return _LiveData;
		}
		set
		{
			SetProperty(ref _LiveData, value, "LiveData");
		}
	}

	private LiquidCircuitInfo _LiquidCircuitInfo = new LiquidCircuitInfo();

	public LiquidCircuitInfo LiquidCircuitInfo
	{
		get
		{
			return _LiquidCircuitInfo;
		}
		set
		{
			SetProperty(ref _LiquidCircuitInfo, value, "LiquidCircuitInfo");
		}
	}

	private bool _IsUserRole;

	public bool IsUserRole
	{
		get
		{
			return _IsUserRole;
		}
		set
		{
			SetProperty(ref _IsUserRole, value, "IsUserRole");
		}
	}

	private bool _IsFactoryAndSourceModelCalibration;

	public bool IsFactoryAndSourceModelCalibration
	{
		get
		{
			return _IsFactoryAndSourceModelCalibration;
		}
		set
		{
			SetProperty(ref _IsFactoryAndSourceModelCalibration, value, "IsFactoryAndSourceModelCalibration");
		}
	}

	/// <summary>
	/// Becomes true once live data first reports the expected calibration status after Start, so a
	/// later mismatching status can be read as the run having ended; a mismatch before that point
	/// is ignored while the controller switches over. It is cleared after every stop.
	/// </summary>
	private bool realStart = false;

	public SelfCalibrationViewModel(bool isSelfCalibration, NngCalibrationRole role)
	{
		StartCommand = new RelayCommand(Start);
		StopCommand = new RelayCommand(Stop);
		RestoreFactoryCommand = new RelayCommand(RestoreFatory);
		RestoreFactorySourceCalibrationCommand = new RelayCommand(RestoreFactorySourceCalibration);
		IsSelfCalibration = isSelfCalibration;
		_Role = role;
		IsUserRole = role == NngCalibrationRole.User;
		// Only liquid source calibration opened with a role other than User sets this flag.
		if (!IsSelfCalibration && !IsUserRole)
		{
			IsFactoryAndSourceModelCalibration = true;
		}
		LanguageResource language = LanguageHelper.LanguageResource;
		if (isSelfCalibration)
		{
			Title = language["LAN_ValvesSelfCalibration"];
			DateTipText = CombineMultiLanguage(new List<string>
			{
				language["LAN_LastSelfCalibrationDate"],
				language["LAN_Colon"]
			});
			DateTime? selfCalibrationDate = ServiceAPI.GetAutoTuningTime(_Role);
			// A missing date shows the placeholder "----/--/--"; a date of 5 November 2022 shows
			// as "2022/11/05".
			DateText = ((!selfCalibrationDate.HasValue) ? "----/--/--" : selfCalibrationDate.Value.ToString("yyyy/MM/dd"));
		}
		else
		{
			Title = language["LAN_LiquidSourceModuleCalibration"];
			DateTipText = CombineMultiLanguage(new List<string>
			{
				language["LAN_LastCalibrationDate"],
				language["LAN_Colon"]
			});
			DateTime? calibrationDate = ControllerAPI.GetLiquidSourceModuleCalibrationDate(_Role);
			DateText = ((!calibrationDate.HasValue) ? "----/--/--" : calibrationDate.Value.ToString("yyyy/MM/dd"));
		}
		// The controller enters self-calibration mode as soon as the screen opens, and leaves it
		// when the screen is left through GoBack or GoHomepage.
		ControllerAPI.EntrySelfCalibration();
		// GoBack and GoHomepage remove this handler again when the screen is left.
		ControllerAPI.LiveDataReceived += ReceiveLiveData;
	}

	/// <summary>
	/// Copies fields into the existing bound LiveData object rather than replacing it. Circuit info
	/// is updated only when the packet carries it, so the last values stay on screen otherwise.
	/// </summary>
	private void ReceiveLiveData(IXVOTRA.NngClient.Model.LiveData liveData)
	{
		LiveData.ValueText = liveData.ValueText;
		LiveData.UnitID = liveData.UnitID;
		LiveData.UnitText = liveData.UnitText;
		LiveData.ControlStatus = liveData.ControlStatus;
		LiveData.ControlExecutinngProgress = liveData.ControlExecutinngProgress;
		JudgeRunningStatus(IsSelfCalibration ? ControllerRunningStatus.SelfCalibration : ControllerRunningStatus.LiquidSourceModuleCalibration);
		if (liveData.LiquidCircuitInfo != null)
		{
			ReceiveLiquidCircuitInfo(liveData.LiquidCircuitInfo);
		}
	}

	/// <summary>
	/// Returns at once unless a run was started through Start. The result handling is sent to the
	/// UI thread with Dispatcher.Invoke, because it shows a dialog and changes bound properties.
	/// </summary>
	private void JudgeRunningStatus(ControllerRunningStatus controllerRunningStatus)
	{
		if (!IsInProgress)
		{
			return;
		}
		if (LiveData.ControlStatus == controllerRunningStatus)
		{
			if (!realStart)
			{
				realStart = true;
			}
			// Progress exactly 100 is a success and more than 100 is an error: 100 ends the run
			// normally, 101 shows the error message, and 99 keeps waiting.
			if (LiveData.ControlExecutinngProgress >= 100)
			{
				Application.Current.Dispatcher.Invoke(delegate
				{
					LanguageResource language = LanguageHelper.LanguageResource;
					string title = (IsSelfCalibration ? language["LAN_ValvesSelfCalibration"] : language["LAN_LiquidSourceModuleCalibration"]);
					string message = string.Empty;
					bool isCompleted = true;
					if (LiveData.ControlExecutinngProgress == 100)
					{
						message = (IsSelfCalibration ? language["LAN_SelfCalibrationEnd"] : language["LAN_LiquidSourceModuleCalibrationEnd"]);
						isCompleted = true;
						if (IsSelfCalibration)
						{
							ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
						}
						else
						{
							ControllerAPI.SetLiquidSourceModuleCalibrationDate(_Role, DateTime.Now);
						}
						// The record uses the date from SystemAPI, while the stored calibration
						// date just above uses local DateTime.Now.
						SaveCalibrationRecord(SystemAPI.GetDateTime().DateTimeNow.ToString("yyyy-MM-dd"));
					}
					else if (LiveData.ControlExecutinngProgress > 100)
					{
						message = (IsSelfCalibration ? language["LAN_SelfCalibrationError"] : language["LAN_LiquidSourceModuleCalibrationError"]);
						isCompleted = false;
					}
					// StopCalibration clears IsInProgress, so any later packet with progress of
					// 100 or more hits the early return instead of repeating the dialog.
					StopCalibration();
					DateTime? calibrationDate = (IsSelfCalibration ? ServiceAPI.GetAutoTuningTime(_Role) : ControllerAPI.GetLiquidSourceModuleCalibrationDate(_Role));
					DateText = ((!calibrationDate.HasValue) ? "----/--/--" : calibrationDate.Value.ToString("yyyy/MM/dd"));
					new InformationDialog(title, message, isCompleted).ShowDialog();
					realStart = false;
				});
			}
		}
		else if (realStart)
		{
			// The status left the calibration state after the run had begun, so the run is stopped
			// quietly, with no dialog and no date update.
			StopCalibration();
			realStart = false;
		}
	}

	/// <summary>
	/// Builds one record typed by the current mode, marks it as manufacturer unless the role is
	/// User, and uses the record type's enum name as its ID. Returns the module API's success flag,
	/// which JudgeRunningStatus does not check.
	/// </summary>
	private bool SaveCalibrationRecord(string date)
	{
		NngCalibrationRecord record = new NngCalibrationRecord();
		NngProductInfo info = SystemAPI.GetProductInfo();
		// A blank host serial number falls back to the fixed name IXVOTRA.
		string name = ((info.Host.SN.Length == 0) ? "IXVOTRA" : info.Host.SN);
		record.RecordType.Value = (IsSelfCalibration ? CalibrationRecordType.ValveSelfCalibration : CalibrationRecordType.CalibrationSourceModule);
		record.RecordType.IsMfr = _Role != NngCalibrationRole.User;
		record.CalibrationDate = date;
		record.ID = record.RecordType.Value.ToString();
		record.Name = name;
		return IXVOTRA.NngClient.API.Module.ModuleAPI.SaveCalibrationRecord(record);
	}

	/// <summary>
	/// Copies only the text form of each circuit value into the bound object.
	/// </summary>
	private void ReceiveLiquidCircuitInfo(IXVOTRA.NngComm.BusinessModel.Controller.LiquidCircuitInfo info)
	{
		LiquidCircuitInfo.VinH = info.VinHText;
		LiquidCircuitInfo.VoutH = info.VoutHText;
		LiquidCircuitInfo.VinL = info.VinLText;
		LiquidCircuitInfo.VoutL = info.VoutLText;
		LiquidCircuitInfo.Pctl = info.PctlText;
		LiquidCircuitInfo.PMH = info.PMHText;
		LiquidCircuitInfo.PML = info.PMLText;
		LiquidCircuitInfo.Pin = info.PinText;
	}

	/// <summary>
	/// Proceeds only when the warning dialog returns true. IsInProgress is set before the start
	/// request so that the first live packets are already judged.
	/// </summary>
	private void Start()
	{
		LanguageResource language = LanguageHelper.LanguageResource;
		string title = (IsSelfCalibration ? language["LAN_ValvesSelfCalibration"] : language["LAN_LiquidSourceModuleCalibration"]);
		if (new WarningInfoDialog(title, language["LAN_SelfCalibrationStartTip"]).ShowDialog().Value)
		{
			IsInProgress = true;
			if (IsSelfCalibration)
			{
				ServiceAPI.StartAutoTune(_Role);
			}
			else
			{
				ControllerAPI.StartLiquidSourceModuleCalibration(_Role);
			}
		}
	}

	/// <summary>
	/// Ends the run without storing a date or showing a dialog, and clears realStart so a new Start
	/// begins fresh.
	/// </summary>
	private void Stop()
	{
		StopCalibration();
		realStart = false;
	}

	/// <summary>
	/// Acts only in self-calibration mode. It shows success or failure from RestoreAutoTune's
	/// result, then re-reads the title and the last self-calibration date.
	/// </summary>
	private void RestoreFatory()
	{
		if (IsSelfCalibration)
		{
			LanguageResource language = LanguageHelper.LanguageResource;
			if (!ServiceAPI.RestoreAutoTune())
			{
				new ErrorInfoDialog(language["LAN_RestoreFactory"], language["LAN_AutoTuneRestoreFailed"]).ShowDialog();
			}
			else
			{
				new InformationDialog(language["LAN_RestoreFactory"], language["LAN_RestoreIsDone"]).ShowDialog();
			}
			Title = language["LAN_ValvesSelfCalibration"];
			DateTipText = CombineMultiLanguage(new List<string>
			{
				language["LAN_LastSelfCalibrationDate"],
				language["LAN_Colon"]
			});
			DateTime? selfCalibrationDate = ServiceAPI.GetAutoTuningTime(_Role);
			DateText = ((!selfCalibrationDate.HasValue) ? "----/--/--" : selfCalibrationDate.Value.ToString("yyyy/MM/dd"));
		}
	}

	private void RestoreFactorySourceCalibration()
	{
		if (!IsSelfCalibration)
		{
			LanguageResource language = LanguageHelper.LanguageResource;
			// The clear request receives 2 for the User role and 1 for any other role. The date
			// text is re-read afterwards whichever way the clear ends.
			if (ControllerAPI.SetLiquidSourceModelCalibrationDataClear(IsUserRole ? 2 : 1))
			{
				new InformationDialog(language["LAN_ClearCalibrationData"], CombineMultiLanguage(new List<string>
				{
					language["LAN_ClearCalibrationData"],
					language["LAN_Complete"]
				})).ShowDialog();
			}
			else
			{
				new ErrorInfoDialog(language["LAN_ClearCalibrationData"], CombineMultiLanguage(new List<string>
				{
					language["LAN_ClearCalibrationData"],
					language["LAN_Failed"]
				})).ShowDialog();
			}
			Title = language["LAN_LiquidSourceModuleCalibration"];
			DateTipText = CombineMultiLanguage(new List<string>
			{
				language["LAN_LastCalibrationDate"],
				language["LAN_Colon"]
			});
			DateTime? calibrationDate = ControllerAPI.GetLiquidSourceModuleCalibrationDate(_Role);
			DateText = ((!calibrationDate.HasValue) ? "----/--/--" : calibrationDate.Value.ToString("yyyy/MM/dd"));
		}
	}

	/// <summary>
	/// Clears IsInProgress first, then sends the stop request for the current mode. With isSetDate
	/// set, it also stores the current local time as the calibration date.
	/// </summary>
	private void StopCalibration(bool isSetDate = false)
	{
		IsInProgress = false;
		if (IsSelfCalibration)
		{
			ServiceAPI.StopAutoTune(_Role);
			if (isSetDate)
			{
				ServiceAPI.SetAutoTuningTime(_Role, DateTime.Now);
			}
		}
		else
		{
			ControllerAPI.StopLiquidSourceModuleCalibration(_Role);
			if (isSetDate)
			{
				ControllerAPI.SetLiquidSourceModuleCalibrationDate(_Role, DateTime.Now);
			}
		}
	}

	/// <summary>
	/// During a run the user must confirm stopping, and answering No keeps both the screen and the
	/// run. The run is stopped before the controller leaves self-calibration mode, and the live
	/// data handler is removed before navigating.
	/// </summary>
	public override void GoBack()
	{
		if (IsInProgress)
		{
			LanguageResource language = LanguageHelper.LanguageResource;
			if (new QuestionDialog(language["LAN_Tip"], language["LAN_StopOrNot"], language["LAN_Yes"], language["LAN_No"]).ShowDialog().Value)
			{
				StopCalibration();
				ControllerAPI.ExitSelfCalibration();
				ControllerAPI.LiveDataReceived -= ReceiveLiveData;
				base.GoBack();
			}
		}
		else
		{
			ControllerAPI.ExitSelfCalibration();
			ControllerAPI.LiveDataReceived -= ReceiveLiveData;
			base.GoBack();
		}
	}

	/// <summary>
	/// Follows the same confirm, stop, exit and unsubscribe order as GoBack, but navigates to the
	/// home page.
	/// </summary>
	public override void GoHomepage()
	{
		if (IsInProgress)
		{
			LanguageResource language = LanguageHelper.LanguageResource;
			if (new QuestionDialog(language["LAN_Tip"], language["LAN_StopOrNot"], language["LAN_Yes"], language["LAN_No"]).ShowDialog().Value)
			{
				StopCalibration();
				ControllerAPI.ExitSelfCalibration();
				ControllerAPI.LiveDataReceived -= ReceiveLiveData;
				base.GoHomepage();
			}
		}
		else
		{
			ControllerAPI.ExitSelfCalibration();
			ControllerAPI.LiveDataReceived -= ReceiveLiveData;
			base.GoHomepage();
		}
	}
}
