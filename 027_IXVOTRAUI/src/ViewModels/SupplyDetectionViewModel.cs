/*
 * Runs the supply-source pressure test and shows the live test-source pressure. The constructor
 * and ReDetection start the test through ControllerAPI and subscribe ReceiveLiveData to
 * LiveDataReceived; leaving the screen unsubscribes and stops measuring. Each sample is checked
 * against two limits. Above the test upper limit, the screen shows a tip, stops listening and
 * vents the pressure. Above the recommended upper limit, it only shows a warning and keeps
 * testing.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Configuration;
using Framework;
using IXVOTRA.Common.Enum;
using IXVOTRA.NngClient.API;
using IXVOTRA.NngClient.Model;
using System;
using System.Windows;
using Obdalio.Log;

namespace IXVOTRA.UI.ViewModels
{
    public class SupplyDetectionViewModel : WindowViewModelMainBase
    {
        /// <summary>
        /// The last test-source pressure seen. It is kept between samples, so a sample without that
        /// entry is judged on the previous value.
        /// </summary>
        private double _S1Value = 0;
        private ExtendInfo _SupplyInfo = new ExtendInfo();
        /// <summary>
        /// 实时气源压力信息
        /// </summary>
        public ExtendInfo SupplyInfo
        {
            get => _SupplyInfo;
            set => SetProperty(ref _SupplyInfo, value);
        }

        private bool _IsOverUpperLimit = false;
        private string _OverLimitText = string.Empty;
        /// <summary>
        /// 是否超出气源检测上限
        /// </summary>
        public bool IsOverUpperLimit
        {
            get => _IsOverUpperLimit;
            set => SetProperty(ref _IsOverUpperLimit, value);
        }
        /// <summary>
        /// 超出气源检测上限的文字
        /// </summary>
        public string OverLimitText
        {
            get => _OverLimitText;
            set => SetProperty(ref _OverLimitText, value);
        }

        /// <summary>
        /// 重新检测气源压力
        /// </summary>
        public IRelayCommand ReDetectionCommand { get; private set; }

        public SupplyDetectionViewModel()
        {
            ReDetectionCommand = new RelayCommand(ReDetection);

            ControllerAPI.SupplySourceStateTest();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        /// <summary>
        /// 接受压力信息
        /// </summary>
        private void ReceiveLiveData(LiveData liveData)
        {
            // Only the first TestSourcePressure entry is used, and its value is coloured
            // differently when it is above SupplySourceUpperLimit.
            if (liveData.RealTimeInfo != null)
            {
                for (int i = 0; i < liveData.RealTimeInfo.Count; i++)
                {
                    if (liveData.RealTimeInfo[i].Type == ExtendInfoType.TestSourcePressure)
                    {
                        _S1Value = liveData.RealTimeInfo[i].Value;
                        SupplyInfo.Value = liveData.RealTimeInfo[i].ValueText;
                        SupplyInfo.Unit = liveData.RealTimeInfo[i].UnitText;
                        SupplyInfo.ValueColor = _S1Value > liveData.SupplySourceUpperLimit ? "#FF0000" : "#0053DE";
                        break;
                    }
                }
            }

            //气源压力设置不为空，气源压力大于气源检测上限
            if (!double.IsNaN(liveData.SupplySourceTestUpperLimit) && _S1Value > liveData.SupplySourceTestUpperLimit)
            {
                // After this sample, no more live data reaches this view model until ReDetection
                // subscribes again.
                IsOverUpperLimit = true;
                var languageResourceModel = LanguageHelper.LanguageResource;
                OverLimitText = string.Format(languageResourceModel["LAN_SupplyOverLimitTip"], liveData.SupplySourceUpperLimit.ToString() + liveData.UnitName);
                //取消订阅
                ControllerAPI.LiveDataReceived -= ReceiveLiveData;

                //气源压力过高，泄压
                ControllerAPI.VentSupplySourceTestPressure();
            }
            else if (!double.IsNaN(liveData.SupplySourceUpperLimit) && _S1Value > liveData.SupplySourceUpperLimit)
            {
                IsOverUpperLimit = false;
                var languageResourceModel = LanguageHelper.LanguageResource;
                //给出提示并继续测试
                OverLimitText = string.Format(languageResourceModel["LAN_SupplyOverRecommendLimitTip"], liveData.SupplySourceUpperLimit.ToString() + liveData.UnitName);
            }
            else
            {
                IsOverUpperLimit = false;
                OverLimitText = string.Empty;
            }
        }

        private void StopDetection()
        {
            //取消订阅
            ControllerAPI.LiveDataReceived -= ReceiveLiveData;
            //压力关闭停止测试
            ControllerAPI.SetMeasure();
        }

        private void ReDetection()
        {
            // Starts a new test and subscribes again; this is how the screen resumes after an
            // over-limit stop.
            ControllerAPI.SupplySourceStateTest();
            ControllerAPI.LiveDataReceived += ReceiveLiveData;
        }

        public override void GoBack()
        {
            // Both ways off the screen stop the test before navigating.
            StopDetection();
            base.GoBack();
        }

        public override void GoHomepage()
        {
            StopDetection();
            base.GoHomepage();
        }
    }
}
