/*
 * Shows power-on self-test progress and then opens the main window. On load, a background task
 * polls the progress every half second on the UI thread. Once progress reaches 100, an
 * authorization prompt may be shown first, and the task is cancelled before MainWindow opens.
 */
using Framework;
using System;
using System.Windows;
using System.Windows.Controls;

#nullable enable

namespace IXVOTRA.UI
{
    /// <summary>
    /// SelfTestWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelfTestWindow
    {
        public double SelfTestProgress
        {
            get { return (double)GetValue(SelfTestProgressProperty); }
            set { SetValue(SelfTestProgressProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelfTestProgressProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SelfTestProgressProperty =
            DependencyProperty.Register("SelfTestProgress", typeof(double), typeof(SelfTestWindow), new PropertyMetadata((double)0));

        CancellationTokenSource _SelfTestCancelTokenSource = new CancellationTokenSource();
        public SelfTestWindow()
        {
            InitializeComponent();
            Loaded += SelfTestWindow_Loaded;
        }

        private void SelfTestWindow_Loaded(object sender, RoutedEventArgs e)
        {
            var hWnd = new System.Windows.Interop.WindowInteropHelper(this);
            // Forces the window to the foreground through its native handle, which is available by
            // the time Loaded fires.
            Obdalio.OS.Native.NativeMethods.ForceForegroundWindow(hWnd.Handle);

            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(1000);
                while (true)
                {
                    if(_SelfTestCancelTokenSource.IsCancellationRequested)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(500);
                    // Invoke runs synchronously on the UI thread, which the dependency property
                    // and the windows require; while MainWindow's ShowDialog is open inside it,
                    // this loop stays blocked.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => 
                    {
                        SelfTestProgress = NngClient.API.SystemAPI.GetPowerOnSeflTestProgress();
                       
                        if (SelfTestProgress >= 100.0)
                        {
                            //显示产品授权
                            var authorizationInfo = NngClient.API.SystemAPI.ReadAuthorizationInfo();
                            // If the authorization dialog does not return true, the token is not
                            // cancelled, so 500 ms later the check runs again and the prompt
                            // reappears.
                            if (authorizationInfo != null && authorizationInfo.isNeedPrompt)
                            {
                                NngComm.BusinessModel.SysData.NngAuthorizationInfo? am = NngClient.API.SystemAPI.ReadAuthorizationInfo();
                                ProductAuthorizationWindow productAuthorization = new ProductAuthorizationWindow(am);
                                bool? result = productAuthorization.ShowDialog();
                                if (result is true)
                                {
                                    productAuthorization.Close();
                                    _SelfTestCancelTokenSource.Cancel();
                                    MainWindow mainWindow = new MainWindow(this);
                                    mainWindow.ShowDialog();
                                }
                            } 
                            else
                            {
                                // Cancelling first makes the loop break on its next pass once
                                // MainWindow closes.
                                _SelfTestCancelTokenSource.Cancel();
                                MainWindow mainWindow = new MainWindow(this);
                                mainWindow.ShowDialog();
                            }
                        }
                    });
                }
            });
        }
        /// <summary>
        /// When playback ends, the position is set back to one second into the media.
        /// </summary>
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            ((MediaElement)sender).Position = new TimeSpan(0, 0, 1);
        }
    }
}
