/*
 * Handles network-settings requests that arrive as NngCommMsg messages: static or DHCP addressing
 * for wired and wireless adapters, switching the WLAN radio, listing and scanning access points,
 * and connecting, disconnecting or deleting saved Wi-Fi profiles. Most handlers unpack their
 * parameters with GetNngModel, act on the adapter and reply with an NngBooleanModel or
 * NngWlanPoints. The wireless handlers share the ServiceManager.Wifi adapter and find its radio in
 * two steps: first the NetworkInterface whose Id equals the adapter GUID as a braced, upper-case
 * string, then the WiFi radio carrying that interface's name. Windows async calls are blocked on
 * with .Result, so each handler replies only after the operation has finished.
 */
using IXVOTRA.NngComm.BusinessModel.SysData;
using System;
using System.Collections.Generic;
using System.Linq;
using Obdalio.Message.NNG.CommMsg;
using Obdalio.OS.Network;
using Microsoft.Win32;
using Obdalio.Log;
using IXVOTRA.Common;
using Windows.Devices.Radios;
using System.Runtime.Versioning;
using Windows.Networking.Connectivity;
using System.Net.NetworkInformation;
using Windows.Devices.WiFi;
using Obdalio.Business;

using NetworkInformation = Windows.Networking.Connectivity.NetworkInformation;
using IXVOTRA.NngComm.BusinessModel;



namespace IXVOTRA.BLL.NngService
{
    internal partial class RepMgr
    {
        /// <summary>
        /// Returns false when the message carries no parameters or when the named adapter is not in
        /// NetWorkUtil's Ethernet list. The adapter is left untouched only when DHCP is already on
        /// and DHCP is requested. A static request always rewrites address, mask and gateway, even
        /// when they are unchanged. For example, DhcpEnabled true with IsSelectedDHCP true returns
        /// true at once, while DhcpEnabled false with IsSelectedDHCP false reapplies all three
        /// values and restarts the adapter.
        /// </summary>
        static NngBooleanModel SetEthernet(NngCommMsg msg)
        {
            var paras = msg.GetNngModel<NngSetEthernet>();
            if (paras != null)
            {
                var adapterList = NetWorkUtil.GetEthernetAdapterList();
                if (!adapterList.Exists(o => o == paras.AdapterName))
                {   
                    return new NngBooleanModel(false);
                }
                var eth = new EthernetClass(paras.AdapterName);
                if (eth.DhcpEnabled != paras.IsSelectedDHCP || paras.IsSelectedDHCP == false)
                {
                    eth.SetDHCPEnabled(paras.IsSelectedDHCP);
                    if (!paras.IsSelectedDHCP)
                    {
                        eth.SetIpAddress(paras.IPAddress);
                        eth.SetSubnetMask(paras.SubnetMask);
                        eth.SetDefaultGateway(paras.Gateway);
                        // Flushing HKEY_LOCAL_MACHINE forces any pending changes there to disk
                        // before the adapter is restarted.
                        Registry.LocalMachine.Flush();
                    }
                    // The restart is tried at most twice. Success on either attempt returns true,
                    // and two failures return false.
                    if (!eth.RestartAdapter())
                    {
                        if (!eth.RestartAdapter())
                        {
                            return new NngBooleanModel(false);
                        }
                        else
                        {
                            return new NngBooleanModel(true);
                        }
                    }
                    else
                    {
                        return new NngBooleanModel(true);
                    }
                }
                else
                {
                    return new NngBooleanModel(true);
                }
            }
            return new NngBooleanModel(false);
        }

        /// <summary>
        /// Follows the same DHCP/static and double-restart logic as SetEthernet. It does not check
        /// the name against the Ethernet adapter list. Instead it refuses an adapter whose
        /// AdapterEnabled is false.
        /// </summary>
        static NngBooleanModel SetWlanEthernet(NngCommMsg msg)
        {
            var paras = msg.GetNngModel<NngSetEthernet>();
            if (paras == null) return new NngBooleanModel(false);
            var eth = new EthernetClass(paras.AdapterName);
            if (eth == null || eth.AdapterEnabled == false)
                return new NngBooleanModel(false);
            if (eth.DhcpEnabled != paras.IsSelectedDHCP || paras.IsSelectedDHCP == false)
            {
                eth.SetDHCPEnabled(paras.IsSelectedDHCP);
                if (!paras.IsSelectedDHCP)
                {
                    eth.SetIpAddress(paras.IPAddress);
                    eth.SetSubnetMask(paras.SubnetMask);
                    eth.SetDefaultGateway(paras.Gateway);
                    Registry.LocalMachine.Flush();
                }
                if (!eth.RestartAdapter())
                {
                    if (!eth.RestartAdapter())
                    {
                        return new NngBooleanModel(false);
                    }
                    else
                    {
                        return new NngBooleanModel(true);
                    }
                }
                else
                {
                    return new NngBooleanModel(true);
                }
            }
            else
            {
                return new NngBooleanModel(true);
            }
        }

        /// <summary>
        /// Acts only when the requested AdapterGuid matches the Wi-Fi adapter id exactly, as a
        /// braced, upper-case string. Any mismatch, a missing interface or an exception gives
        /// false.
        /// </summary>
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngBooleanModel SetWlanTurnOnOff(NngCommMsg msg)
        {
            bool result = false;
            try
            {
                NngSetWLANTurnOnOff siw = msg.GetNngModel<NngSetWLANTurnOnOff>();
                if (ServiceManager.Wifi != null && siw != null)
                {
                    // The "B" format adds braces around the GUID. Upper-casing makes it comparable
                    // with the caller's AdapterGuid and with NetworkInterface.Id.
                    var wlanGuid = ServiceManager.Wifi?.NetworkAdapter.NetworkAdapterId.ToString("B").ToUpper();
                    if (siw.AdapterGuid == wlanGuid)
                    {
                        NetworkInterface? network = NetworkInterface.GetAllNetworkInterfaces()?.FirstOrDefault(o => o.Id == wlanGuid);
                        if (network != null)
                        {
                            // The radio is matched by interface name and WiFi kind. When no radio
                            // is found, an enable request stays false, because the
                            // null-conditional call yields null rather than Allowed.
                            Radio? radio = Radio.GetRadiosAsync()?.AsTask().Result?.FirstOrDefault(o => o.Name == network.Name && o.Kind == RadioKind.WiFi);
                            if (siw.Enable)
                            {
                                // A radio that is already on counts as success without calling
                                // SetStateAsync.
                                if (radio != null && radio.State == RadioState.On)
                                {
                                    result = true;
                                }
                                else if (radio?.SetStateAsync(RadioState.On)?.AsTask()?.Result == RadioAccessStatus.Allowed)
                                {
                                    result = true;
                                }
                            }
                            else
                            {
                                if (radio != null && radio.State == RadioState.On)
                                {
                                    // The adapter is disconnected before the radio is switched
                                    // off. Success depends only on the radio access status being
                                    // Allowed.
                                    ServiceManager.Wifi?.Disconnect();
                                    if (radio?.SetStateAsync(RadioState.Off)?.AsTask()?.Result == RadioAccessStatus.Allowed)
                                        result = true;
                                }
                                else
                                {
                                    // Turning off a radio that is already off, or that could not
                                    // be found, is reported as success.
                                    result = true;
                                }
                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                result = false;
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Returns the adapter's current NetworkReport without starting a scan.
        /// </summary>
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngWlanPoints GetWlanPoints(NngCommMsg msg)
        {
            return GetWLanPoint();
        }

        // 扫描 WLAN
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngWlanPoints WlanScan(NngCommMsg msg)
        {
            // 开始扫描
            ServiceManager.Wifi?.ScanAsync().AsTask();

            // ScanAsync is started but not awaited. The list is therefore built from whatever
            // NetworkReport holds at this moment.
            return GetWLanPoint();
        }

        /// <summary>
        /// Builds the access-point list for the Wi-Fi adapter. WlanPoints stays unassigned when
        /// there is no adapter or matching interface, or when an exception is logged. It is set to
        /// an empty list when the radio is off or missing.
        /// </summary>
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngWlanPoints GetWLanPoint()
        {
            NngWlanPoints wlanPoints = new NngWlanPoints();
            var result = new List<NngWlanPoint>();
            try
            {
                if (ServiceManager.Wifi != null)
                {
                    var wlanGuid = ServiceManager.Wifi?.NetworkAdapter.NetworkAdapterId.ToString("B").ToUpper();
                    NetworkInterface? network = NetworkInterface.GetAllNetworkInterfaces()?.FirstOrDefault(o => o.Id == wlanGuid);
                    if (network != null)
                    {
                        Radio? radio = Radio.GetRadiosAsync()?.AsTask().Result?.FirstOrDefault(o => o.Name == network.Name && o.Kind == RadioKind.WiFi);
                        if (radio != null && radio.State == RadioState.On)
                        {
                            // The name of the connected profile is compared with each SSID below
                            // to mark the network currently in use. An empty name means no network
                            // is marked.
                            var connectedNet = ServiceManager.Wifi?.NetworkAdapter.GetConnectedProfileAsync().AsTask().Result;
                            string connectName = connectedNet?.ProfileName ?? string.Empty;
                            // Blank SSIDs are dropped, and only the first report per SSID is kept.
                            // Several entries with the same SSID therefore collapse into one point
                            // carrying that entry's signal and security settings.
                            var nets = ServiceManager.Wifi?.NetworkReport?.AvailableNetworks?
                                .Where(net => !string.IsNullOrEmpty(net.Ssid) && !string.IsNullOrWhiteSpace(net.Ssid))
                                .GroupBy(o => o.Ssid)
                                .Select(groups => groups.FirstOrDefault())
                                .ToList() ?? new List<WiFiAvailableNetwork>();

                            // Saved connection profiles are read once here and searched per
                            // network to set HasProfile.
                            var wifiConnectedProfile = NetworkInformation.GetConnectionProfiles()?.ToList();

                            foreach (var wifiNet in nets)
                            {
                                // NUL characters are turned into spaces first, so an SSID made
                                // only of NULs counts as blank and is skipped.
                                if (string.IsNullOrWhiteSpace(wifiNet?.Ssid.Replace('\0', ' ')))
                                    continue;
                                // HasProfile requires a profile on this same adapter whose name
                                // equals the SSID. IsPasswordRequired is false only for open
                                // 802.11 authentication with no encryption, and every other
                                // combination reports true.
                                result.Add(new NngWlanPoint
                                {
                                    SignalStrength = (uint)(wifiNet?.SignalBars ?? 0),
                                    Ssid = wifiNet?.Ssid ?? string.Empty,
                                    IsConnecting = (!string.IsNullOrEmpty(connectName)) && wifiNet?.Ssid == connectName,
                                    HasProfile = wifiConnectedProfile?.FirstOrDefault(profile =>
                                        profile.NetworkAdapter.NetworkAdapterId ==
                                        ServiceManager.Wifi?.NetworkAdapter.NetworkAdapterId &&
                                        profile.ProfileName == wifiNet?.Ssid) != null,
                                    IsPasswordRequired = wifiNet?.SecuritySettings.NetworkAuthenticationType == NetworkAuthenticationType.Open80211 && wifiNet?.SecuritySettings.NetworkEncryptionType == NetworkEncryptionType.None ? false : true
                                });
                            }
                        }
                        // The connected network sorts first, then the rest by signal bars from
                        // strongest to weakest.
                        result = result.OrderByDescending(p => p.IsConnecting).ThenByDescending(p => p.SignalStrength).ToList();
                        wlanPoints.WlanPoints = result;
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return wlanPoints;
        }

        /// <summary>
        /// Disconnects only when the given name equals the profile the adapter is currently
        /// connected to. An empty name or any other name returns false. A message without
        /// parameters throws, is logged and also returns false.
        /// </summary>
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngBooleanModel WlanDisconnect(NngCommMsg msg)
        {
            var result = false;
            try
            {
                var para = msg.GetNngModel<NngStringModel>();
                if (!string.IsNullOrEmpty(para.StringValue) && ServiceManager.Wifi?.NetworkAdapter?.GetConnectedProfileAsync().AsTask().Result?.ProfileName == para.StringValue)
                {
                    ServiceManager.Wifi?.Disconnect();
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Deletes a profile only if a connection profile with that name exists on the Wi-Fi
        /// adapter, and otherwise returns false.
        /// </summary>
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngBooleanModel WlanDeleteProfile(NngCommMsg msg)
        {
            var result = false;
            try
            {
                var para = msg.GetNngModel<NngStringModel>();
                if (!string.IsNullOrEmpty(para.StringValue) && NetworkInformation.GetConnectionProfiles()?.FirstOrDefault(profile =>
                    profile.NetworkAdapter.NetworkAdapterId == ServiceManager.Wifi?.NetworkAdapter.NetworkAdapterId &&
                    profile.ProfileName == para.StringValue) != null)
                {
                    // The name is passed through QuoteProfileName so that a name with spaces stays
                    // one netsh argument. The result is true once the command is issued, and its
                    // output is not examined.
                    CommonMethod.executeCmd($@" Netsh WLAN delete profile name ={QuoteProfileName(para.StringValue)}");
                    result = true;
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Looks up the requested SSID in the adapter's current NetworkReport. An SSID that is not
        /// listed there leaves the result false without a connection attempt.
        /// </summary>
        [SupportedOSPlatform("Windows10.0.15086.0")]
        static NngBooleanModel WlanConnect(NngCommMsg msg)
        {
            bool result = false;
            try
            {
                NngWifiConnect paras = msg.GetNngModel<NngWifiConnect>();
                var net = ServiceManager.Wifi?.NetworkReport?.AvailableNetworks?.FirstOrDefault(o => o.Ssid == paras.Name);
                if (net == null)
                {
                    net = ServiceManager.Wifi?.NetworkReport?.AvailableNetworks?.FirstOrDefault(o => o.Ssid == paras.Name);
                    if (net == null)
                    {
                        net = ServiceManager.Wifi?.NetworkReport?.AvailableNetworks?.FirstOrDefault(o => o.Ssid == paras.Name);
                    }
                }
                if (net != null)
                {
                    // A non-empty password is sent as a PasswordCredential. With an empty
                    // password, ConnectAsync is called without credentials, which covers open
                    // networks and those already saved.
                    if (!string.IsNullOrEmpty(paras.Password))
                    {
                        var passwordCredential = new Windows.Security.Credentials.PasswordCredential();
                        passwordCredential.Password = paras.Password;
                        var connectResult = ServiceManager.Wifi?.ConnectAsync(net, WiFiReconnectionKind.Automatic, passwordCredential)?.AsTask()?.Result;
                        if (connectResult?.ConnectionStatus == WiFiConnectionStatus.Success)
                            result = true;
                        else
                        {
                            // After a failed attempt, any profile on this adapter named after the
                            // SSID is deleted through netsh, so no saved profile for that SSID
                            // remains afterwards.
                            var profile = NetworkInformation.GetConnectionProfiles()?.FirstOrDefault(profile =>
                                profile.NetworkAdapter.NetworkAdapterId ==
                                ServiceManager.Wifi?.NetworkAdapter.NetworkAdapterId &&
                                profile.ProfileName == paras.Name);
                            if (profile != null)
                            {
                                CommonMethod.executeCmd($@" Netsh WLAN delete profile name ={QuoteProfileName(paras.Name)}");
                            }
                            result = false;
                        }
                    }
                    else
                    {
                        var connectResult = ServiceManager.Wifi?.ConnectAsync(net, WiFiReconnectionKind.Automatic)?.AsTask()?.Result;
                        if (connectResult?.ConnectionStatus == WiFiConnectionStatus.Success)
                            result = true;
                        else
                        {
                            // This failure path matches the password branch above: the profile
                            // named after the SSID is removed and false is returned.
                            var profile = NetworkInformation.GetConnectionProfiles()?.FirstOrDefault(profile =>
                                profile.NetworkAdapter.NetworkAdapterId ==
                                ServiceManager.Wifi?.NetworkAdapter.NetworkAdapterId &&
                                profile.ProfileName == paras.Name);
                            if (profile != null)
                            {
                                CommonMethod.executeCmd($@" Netsh WLAN delete profile name ={QuoteProfileName(paras.Name)}");
                            }
                            result = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                result = false;
            }
            return new NngBooleanModel(result);
        }

        /// <summary>
        /// Wraps the name in double quotes after stripping any quotes inside it, and treats null as
        /// empty. For example, My "Home" becomes "My Home", and null becomes a pair of quotes with
        /// nothing between them.
        /// </summary>
        static string QuoteProfileName(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", string.Empty) + "\"";
        }
    }
}
