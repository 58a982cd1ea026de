/*
 * Upgrades controller firmware over a serial link by switching the controller's power through
 * PlatformManager and running the CSTLoaderV2 protocol on a port the loader shares with the Client
 * property. UpgradeFirmware sets the order: power on, check the file, cycle the power, reopen the
 * port at the initial baud rate, handshake, optionally switch the baud rate, then download.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Obdalio.Comm.Client;
using Obdalio.Log;
using IXVOTRA.Platform;

namespace IXVOTRA.Updater
{
    public class ControllerUpgrader_CSTLoaderV2 : IUpgrader
    {
        #region 公共属性
        /// <summary>
        /// Both rates default to 115200, so the baud-rate switch in UpgradeFirmware is skipped
        /// unless a derived class sets them to different values.
        /// </summary>
        public int LoaderInitialBaudRate { get; protected set; } = 115200;

        public int LoaderRunningBaudRate { get; protected set; } = 115200;

        public XSerialClient Client { get; private set; }
        #endregion 公共属性

        #region 私有字段
        /// <summary>
        /// Loader协议
        /// </summary>
        private readonly CSTLoaderV2 _Loader;
        #endregion 私有字段

        #region 构造函数
        public ControllerUpgrader_CSTLoaderV2()
        {
            // Port name and settings are fixed here: COM3, 115200 baud, no parity, 8 data bits,
            // one stop bit.
            Client = new XSerialClient("COM3", 115200, Parity.None, 8, StopBits.One);
            _Loader = new CSTLoaderV2(Client);
        }
        #endregion 构造函数

        #region 公共方法
        public virtual bool Open()
        {
            if (Client != null)
                return Client.Connect();
            return false;
        }

        public void Close()
        {
            if (Client != null)
                Client.Disconnect();
        }

        public bool PowerOn()
        {
            // Any exception from the platform call becomes a false return; PowerOff does the same.
            try
            {
                PlatformManager.PowerOnController();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool PowerOff()
        {
            try
            {
                PlatformManager.PowerOffController();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

       
        #endregion

        public virtual bool UpgradeFirmware(string fileName, UpgradeOption option, Func<double, double, double> func)
        {
            bool upgradeSuccessful = false;
            // A failed first power-on or a missing firmware file returns false without changing
            // the baud rate or opening the port.
            if (PowerOn())
            {
                Thread.Sleep(500);
                XSerialClient client = Client;
                if (File.Exists(fileName))
                {
                    client.Client.BaudRate = LoaderInitialBaudRate;
                    Open();
                    PowerOff();
                    Thread.Sleep(100);
                    if (PowerOn())
                    {
                        Close();
                        client.Client.BaudRate = LoaderInitialBaudRate;
                        Open();

                        // A failed handshake throws TallaViaException with code 2 instead of
                        // returning false.
                        if (_Loader.HandShake_HardReset(1000))
                        {
                            // The port is reopened at the new rate only after the loader accepts
                            // ChangeBaudRate. If the loader refuses, the download runs at the
                            // initial rate.
                            if (LoaderRunningBaudRate != LoaderInitialBaudRate && _Loader.ChangeBaudRate(LoaderRunningBaudRate))
                            {
                                Close();
                                Thread.Sleep(100);
                                client.Client.BaudRate = LoaderRunningBaudRate;
                                Open();
                                LogHelper.Info("Program", new object[] { "BaudRate changed to 115200" });
                            }
                            if (_Loader.DownloadFirmware(fileName, func)) upgradeSuccessful = true;
                        }
                        else throw new TallaViaException(2, "hand shake failed");
                    }
                }
            }
            return upgradeSuccessful;
        }
    }
}
