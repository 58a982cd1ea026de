/*
 * Adds an attached KeyTone property that, when set to Enabled on a UI element, subscribes to its
 * PreviewMouseUp so a release can play a key tone through SoundManager. A tone also needs the
 * global IsEnableKeyTone switch and passes a throttle: a release within 50 ms of the last accepted
 * one is ignored. ResetLastClickTime moves that shared timestamp to now. The remaining static
 * methods pass straight through to SoundManager for error, prompt, dialog and screenshot sounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.CompilerServices;
using IXVOTRA.Platform;


namespace MaterialDesignThemesBase
{
    public class SoundHelper
    {
        /// <summary>
        /// One timestamp shared by every element, so the 50 ms throttle is global rather than per
        /// element; its default value lets the first release through.
        /// </summary>
        private static DateTime lastSendTime;
        #region 依赖属性

        /// <summary>
        /// 开启按键提示音 依赖属性
        /// </summary>
        public static readonly DependencyProperty KeyToneProperty =
           DependencyProperty.RegisterAttached("KeyTone", typeof(KeyToneStatus), typeof(SoundHelper), new FrameworkPropertyMetadata(KeyToneStatus.None, OnKeyToneChanged));

        /// <summary>
        /// Private, so the class is reached only through its static members.
        /// </summary>
        private SoundHelper()
        {
        }

      

        /// <summary>
        /// 开启按键提示音
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public static KeyToneStatus GetKeyTone(DependencyObject d)
        {
            return (KeyToneStatus)d.GetValue(KeyToneProperty);
        }

        /// <summary>
        /// 开启按键提示音
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        public static void SetKeyTone(DependencyObject d, KeyToneStatus value)
        {
            d.SetValue(KeyToneProperty, value);
        }

        /// <summary>
        /// 依赖属性KeyToneProperty修改事件
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnKeyToneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement uiElement)
            {
                KeyToneStatus keyTone = (KeyToneStatus)e.NewValue;

                if (keyTone == KeyToneStatus.Enabled)
                {
                    // Removing before adding keeps exactly one subscription when Enabled is set
                    // again, so one release never plays the tone twice.
                    uiElement.PreviewMouseUp -= UIElement_MouseUp;
                    uiElement.PreviewMouseUp += UIElement_MouseUp;
                }
                else
                {
                    // Any value other than Enabled, None or Disabled, detaches the handler.
                    uiElement.PreviewMouseUp -= UIElement_MouseUp;
                    uiElement.RemoveHandler(UIElement.PreviewMouseUpEvent, new MouseButtonEventHandler(UIElement_MouseUp));

                }
            }
        }

        /// <summary>
        /// 鼠标弹起时，播放按键提示音
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void UIElement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Example: a release 30 ms after the last accepted one is dropped without touching
            // lastSendTime, while one 60 ms after passes and restarts the window.
            if (new TimeSpan(DateTime.Now.Ticks - lastSendTime.Ticks).TotalMilliseconds > 50)
            {
                // The timestamp moves before the global switch and element checks, so releases are
                // throttled even while tones are off.
                lastSendTime = DateTime.Now;
                if (IsEnableKeyTone)
                {
                    if (!(sender is UIElement element))
                        return;
                    // Reads the property again from the sender, so the tone plays only while that
                    // element's value is still Enabled.
                    if ((KeyToneStatus)element.GetValue(KeyToneProperty) == KeyToneStatus.Enabled)
                    {
                        SoundManager.PlayKeyTone();
                    }
                }
            }
        }

        #endregion

        #region 全局开启按键提示音

        /// <summary>
        /// 是否启用按键提示音
        /// </summary>
        public static bool IsEnableKeyTone
        {
            get;set;
        }

        public static bool IsEnablePromptTone
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// 重置最后一次点击时间
        /// </summary>
        public static void ResetLastClickTime()
        {
            // Any key-tone release in the next 50 ms is then ignored.
            lastSendTime = DateTime.Now;
        }
        #region 普通方法
        /// <summary>
        /// 播放错误声音
        /// </summary>
        public static void PlayErrorAudio()
        {
            SoundManager.PlayError();
        }

        /// <summary>
        /// 主动播放按键提示音
        /// </summary>
        public static void PlayKeyTone()
        {
            SoundManager.PlayKeyTone();
        }

        /// <summary>
        /// 主动播放提示音
        /// </summary>
        public static void PlayPrompt()
        {
            SoundManager.PlayCueTone();
        }

        /// <summary>
        /// 播放弹出窗体提示音
        /// </summary>
        public static void PlayShowDialog()
        {
            SoundManager.PlayShowDialog();
        }

        /// <summary>
        /// 播放截屏提示音
        /// </summary>
        public static void PlayScreenShot()
        {
            SoundManager.PlayScreenShot();
        }
        #endregion
    }
}
