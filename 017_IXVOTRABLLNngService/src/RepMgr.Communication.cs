/*
 * Registers the NNG handlers for communication settings and implements several of them: remote
 * protocol, cloud service, Bluetooth, GPIB and RS-232. Most setters read the current config from
 * UserConfigManager, copy the message's fields onto it and save it back. InitHandler_Communication
 * must run before these method names can be served.
 */
using IXVOTRA.BLL.NngService.ConfigHelper;
using IXVOTRA.Common.Enum;
using IXVOTRA.ConfigCenter;
using IXVOTRA.ConfigCenter.Config;
using IXVOTRA.ConfigCenter.Config.Communication.Remote;
using IXVOTRA.ConfigCenter.Instruction;
using IXVOTRA.NngComm.BusinessModel;
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Linq;
using Windows.Devices.Radios;
using Obdalio.Core;
using Obdalio.Message.NNG;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.Windows.Devices.Bluetooths;

namespace IXVOTRA.BLL.NngService;

internal partial class RepMgr
{
	/// <summary>
	/// Marks the method as supported only on this Windows platform, which matches the Windows radio
	/// API that SetBluetoothSwitch uses.
	/// </summary>
	[System.Runtime.Versioning.SupportedOSPlatform("Windows10.0.15086.0")]
	private static void InitHandler_Communication()
	{
		RepService.RegisterMessageHandler(MethodName.GetRS232, GetRS232);
		RepService.RegisterMessageHandler(MethodName.SetRS232, SetRS232);
		RepService.RegisterMessageHandler(MethodName.SetEthernet, SetEthernet);
		RepService.RegisterMessageHandler(MethodName.SetWlanEth, SetWlanEthernet);
		RepService.RegisterMessageHandler(MethodName.SetWlanTurnOnOff, SetWlanTurnOnOff);
		RepService.RegisterMessageHandler(MethodName.GetWlanPoints, GetWlanPoints);
		RepService.RegisterMessageHandler(MethodName.WlanDisconnect, WlanDisconnect);
		RepService.RegisterMessageHandler(MethodName.WlanDeleteProfile, WlanDeleteProfile);
		RepService.RegisterMessageHandler(MethodName.WlanConnect, WlanConnect);
		RepService.RegisterMessageHandler(MethodName.WlanScan, WlanScan);
		RepService.RegisterMessageHandler(MethodName.GetCommunicationProtocolList, GetCommunicationProtocolList);
		RepService.RegisterMessageHandler(MethodName.SetCommunicationProtocol, SetCommunicationProtocol);
		RepService.RegisterMessageHandler(MethodName.GetCommunicationProtocolInfo, GetCommunicationProtocolInfo);
		RepService.RegisterMessageHandler(MethodName.SetGPIBInfo, SetGPIBInfo);
		RepService.RegisterMessageHandler(MethodName.SetBluetoothSwitch, SetBluetoothSwitch);
		RepService.RegisterMessageHandler(MethodName.GetCloudService, GetCloudService);
		RepService.RegisterMessageHandler(MethodName.SetCloudService, SetCloudService);
		RepService.RegisterMessageHandler(MethodName.GetRemoteProtocolConfig, GetRemoteProtocolConfig);
		RepService.RegisterMessageHandler(MethodName.SetRemoteProtocolConfig, SetRemoteProtocolConfig);
	}

	/// <summary>
	/// The message is read twice. First, as the base type to get ProtocolType, which Enum.Parse
	/// turns into the enum and throws on an unknown name, with no catch here. Then the factory
	/// reads it again as the concrete config type. The selected protocol is then looked up by name
	/// and reapplied whether or not the save succeeded.
	/// </summary>
	private static NngBooleanModel SetRemoteProtocolConfig(NngCommMsg msg)
	{
		var config = msg.GetNngModel<RemoteConfigBase>();

		var remoteProtocol = Enum.Parse<RemoteProtocolEnum>(config.ProtocolType);
		config = RemoteConfigFactory.GetInstanceFromNngMsg(remoteProtocol, msg);

		var ret = UserConfigManager.SetRemoteConfig(config);

		var instructionConfig = MfrConfigManager.GetInstructionConfig();
		var protocolCfg = UserConfigManager.GetProtocolConfig();
		var info = instructionConfig.Items.FirstOrDefault(o => o.Name == protocolCfg.Selected);

		if (info != null)
			// 切换协议
			SystemPubService.UpdateProtocol(new NngCommunicationProtocolInfo()
			{
				Name = info.Name,
				dllPath = info.Dll,
			});
		return new NngBooleanModel(ret);
	}

	/// <summary>
	/// Enum.Parse throws here as well when the string does not name a RemoteProtocolEnum value.
	/// </summary>
	private static RemoteConfigBase GetRemoteProtocolConfig(NngCommMsg msg)
	{
		var type = msg.GetNngModel<NngStringModel>();

		var remoteProtocol = Enum.Parse<RemoteProtocolEnum>(type.StringValue);
		return UserConfigManager.GetRemoteConfig<RemoteConfigBase>(remoteProtocol);
	}

	/// <summary>
	/// Copies the three fields onto the stored config and replies true without checking the save.
	/// </summary>
	private static NngBooleanModel SetCloudService(NngCommMsg msg)
	{
		var service = msg.GetNngModel<NngCloudService>();
		var config = UserConfigManager.GetCloudServiceConfig();
		config.Enable = service.Enable;
		config.TenantName = service.TenantName;
		config.GroupName = service.GroupName;
		UserConfigManager.SetCloudServiceConfig(config);
		return new NngBooleanModel() { BooleanValue = true };
	}

	private static NngCloudService GetCloudService(NngCommMsg msg)
	{
		NngCloudService config = new NngCloudService();
		var cfg = UserConfigManager.GetCloudServiceConfig();
		config.Enable = cfg.Enable;
		config.TenantName = cfg.TenantName;
		config.GroupName = cfg.GroupName;
		return config;
	}
	/// <summary>
	/// Blocks on the asynchronous SetStateAsync through Result. Replies true only when access is
	/// Allowed, and false when there is no radio.
	/// </summary>
	private static NngBooleanModel SetBluetoothSwitch(NngCommMsg msg)
	{
		var model = msg.GetNngModel<NngBooleanModel>();
		bool ret = false;
		var mode = model.BooleanValue ? RadioState.On : RadioState.Off;
		if (Bluetooth.Radio != null)
		{
			var result = Bluetooth.Radio.SetStateAsync(mode).AsTask().Result;
			ret = (RadioAccessStatus.Allowed == result) ? true : false;
		}
		return new NngBooleanModel(ret);
	}
	/// <summary>
	/// Only the address is changed. The GPIB settings are published only after a successful save.
	/// </summary>
	public static NngBooleanModel SetGPIBInfo(NngCommMsg msg)
	{
		var info = msg.GetNngModel<NngGPIBInfo>();
		var config = UserConfigManager.GetGPIBConfig();
		config.Address = info.Address;
		var ret = UserConfigManager.SetGPIBConfig(config);
		if (ret)
		{
			SystemPubService.SystemPubGPIB();
		}
		return new NngBooleanModel(ret);
	}

	private static NngRS232 GetRS232(NngCommMsg msg)
	{
		return GetRS232();
	}
	/// <summary>
	/// Shared by the message handler and other callers, and copies the four serial settings from
	/// the stored config.
	/// </summary>
	internal static NngRS232 GetRS232()
	{
		NngRS232 rs = new NngRS232();
		var cfg = UserConfigManager.GetRS232Config();
		rs.BaudRate = cfg.BaudRate;
		rs.DataBits = cfg.DataBits;
		rs.COMStopBits = cfg.COMStopBits;
		rs.COMParity = cfg.COMParity;
		return rs;
	}

	/// <summary>
	/// Copies the four serial settings onto the stored config and replies true without checking the
	/// save.
	/// </summary>
	private static NngBooleanModel SetRS232(NngCommMsg msg)
	{
		NngRS232 rs = msg.GetNngModel<NngRS232>();
		var sc = UserConfigManager.GetRS232Config();

		sc.BaudRate = rs.BaudRate;
		sc.DataBits = rs.DataBits;
		sc.COMStopBits = rs.COMStopBits;
		sc.COMParity = rs.COMParity;

		UserConfigManager.SetRS232Config(sc);
		return new NngBooleanModel() { BooleanValue = true };
	}
}
