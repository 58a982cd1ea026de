/*
 * Shows a value with increase and decrease buttons whose commands are bound from outside, along
 * with selection and visibility flags held as dependency properties. Releasing a button stops any
 * long-press timer and runs its command once. Pressing a button starts a one-shot timer; if the
 * button is still held after 2 seconds, the command starts repeating every 300 ms until release.
 * The long-press timers and interval are static, so all DigitalBox instances share them, and every
 * timer callback switches to the UI dispatcher before touching commands or properties.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace IXVOTRA.UI.UserControls
{
    /// <summary>
    /// DigitalBox.xaml 的交互逻辑
    /// </summary>
    public partial class DigitalBox : UserControl
    {
        public static readonly DependencyProperty IncreaseCommandProperty = DependencyProperty.Register("IncreaseCommand", typeof(ICommand), typeof(DigitalBox));
        public static readonly DependencyProperty IncreaseCommandParameterProperty = DependencyProperty.Register("IncreaseCommandParameter", typeof(object), typeof(DigitalBox));

        public static readonly DependencyProperty DecreaseCommandProperty = DependencyProperty.Register("DecreaseCommand", typeof(ICommand), typeof(DigitalBox));
        public static readonly DependencyProperty DecreaseCommandParameterProperty = DependencyProperty.Register("DecreaseCommandParameter", typeof(object), typeof(DigitalBox));

        public static readonly DependencyProperty IsEnableSelectedProperty =
           DependencyProperty.Register(nameof(IsEnableSelected), typeof(bool), typeof(DigitalBox), new PropertyMetadata(true));

        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DigitalBox), new PropertyMetadata(false));

        /// <summary>
        /// A separate dependency property defaulting to false, independent of UIElement's read-only
        /// IsVisible.
        /// </summary>
        public static readonly DependencyProperty IsVisibleProperty =
            DependencyProperty.Register(nameof(IsVisible), typeof(bool), typeof(DigitalBox), new PropertyMetadata(false));

        public static readonly DependencyProperty ValueProperty =
             DependencyProperty.Register(nameof(Value), typeof(string), typeof(DigitalBox), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Created with due time and period -1 (Timeout.Infinite), so it stays idle until Change is
        /// called. When it fires, SelectResetTimerCallback clears IsSelected.
        /// </summary>
        private Timer _CardSelectResetTimer;
        /// <summary>
        /// Static, so there is one increase timer for the whole process; it is null whenever no
        /// long press is pending or repeating.
        /// </summary>
        private static System.Threading.Timer _LongPressIncreaseTimer;
        private static System.Threading.Timer _LongPressDecreaseTimer;
        /// <summary>
        /// Repeat period used after the first long-press step; each press overwrites it with 300
        /// before the timer starts.
        /// </summary>
        private static int _acceleratedInterval = 2000;
        private static int _accelerateStep = 10;
        private static int _minInterval = 50;


        public DigitalBox()
        {
            InitializeComponent();
            _CardSelectResetTimer = new Timer(new TimerCallback(SelectResetTimerCallback), null, -1, -1);
            LongPressCommand = new RelayCommand(() =>
            {
                MessageBox.Show("长按触发！");
            });
        }
        public void SelectResetTimerCallback(object state)
        {
            // Timer callbacks run on a thread-pool thread, and dependency properties may only be
            // read or set on the dispatcher thread, hence the synchronous Invoke.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (IsSelected)
                {
                    IsSelected = false;
                }
            });
        }
        public ICommand IncreaseCommand
        {
            get { return (ICommand)GetValue(IncreaseCommandProperty); }
            set { SetValue(IncreaseCommandProperty, value); }
        }

        public object IncreaseCommandParameter
        {
            get { return GetValue(IncreaseCommandParameterProperty); }
            set { SetValue(IncreaseCommandParameterProperty, value); }
        }

        public ICommand DecreaseCommand
        {
            get { return (ICommand)GetValue(DecreaseCommandProperty); }
            set { SetValue(DecreaseCommandProperty, value); }
        }

        public object DecreaseCommandParameter
        {
            get { return GetValue(DecreaseCommandParameterProperty); }
            set { SetValue(DecreaseCommandParameterProperty, value); }
        }

        public bool IsEnableSelected
        {
            get { return (bool)GetValue(IsEnableSelectedProperty); }
            set { SetValue(IsEnableSelectedProperty, value); }
        }
        /// <summary>
        /// Get-only, and set in the constructor to a command that shows a message box.
        /// </summary>
        public ICommand LongPressCommand { get; }
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Disposes and nulls the shared timer first so no further repeats fire, then runs the
        /// command once with its parameter. A quick tap therefore gives exactly one step, and a
        /// long press gets one extra step on release. Despite its name, it takes TouchEventArgs.
        /// </summary>
        private void IncreaseBtn_PreviewMouseUp(object sender, TouchEventArgs e)
        {
            if (_LongPressIncreaseTimer != null)
            {
                _LongPressIncreaseTimer.Dispose();
                _LongPressIncreaseTimer = null;
            }

            if (this.IncreaseCommand != null && this.IncreaseCommand.CanExecute(this.IncreaseCommandParameter))
            {
                this.IncreaseCommand.Execute(this.IncreaseCommandParameter);
            }
        }

        private void DecreaseBtn_PreviewMouseUp(object sender, TouchEventArgs e)
        {
            if (_LongPressDecreaseTimer != null)
            {
                _LongPressDecreaseTimer.Dispose();
                _LongPressDecreaseTimer = null;
            }

            if (this.DecreaseCommand != null && this.DecreaseCommand.CanExecute(this.DecreaseCommandParameter))
            {
                this.DecreaseCommand.Execute(this.DecreaseCommandParameter);
            }
        }

        private void digitCard_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Starts a long press with a one-shot timer due in 2000 ms and period 0. If a timer
        /// already exists, this press disposes it instead of starting a new one, so the call
        /// toggles. Example, held for 3 s: one step at about 2.0 s, a second right away from the
        /// Change(0, 300) in that callback, then steps near 2.3, 2.6 and 2.9 s, plus one more on
        /// release.
        /// </summary>
        private void IncreaseBtn_MouseDown(object sender, TouchEventArgs e)
        {
            var time = 2000;
            _acceleratedInterval = 300;
            bool isfirstTimer = true;
            if (_LongPressIncreaseTimer == null)
            {
                _LongPressIncreaseTimer = new System.Threading.Timer(state =>
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        if (this.IncreaseCommand != null && this.IncreaseCommand.CanExecute(null))
                        {
                            this.IncreaseCommand.Execute(this.IncreaseCommandParameter);
                        }
                        //  逐步缩短 Timer 的间隔(加速)
                        if (isfirstTimer)
                        {
                            // isfirstTimer is a local captured by the lambda, so only the first
                            // firing reschedules. The zero-due callback this triggers blocks in
                            // Dispatcher.Invoke until this one has cleared the flag. The ?. covers
                            // a release that nulled the field while this callback was waiting for
                            // the dispatcher.
                            _LongPressIncreaseTimer?.Change(0, _acceleratedInterval);

                            isfirstTimer = false;
                        }
                    });

                }, null, time, 0);

            }
            else
            {
                _LongPressIncreaseTimer?.Dispose();
                _LongPressIncreaseTimer = null;
            }
        }

        /// <summary>
        /// Mirrors the increase press for DecreaseCommand and shares the same static
        /// _acceleratedInterval, so both directions repeat every 300 ms after the 2000 ms hold.
        /// </summary>
        private void DecreaseBtn_PreviewMouseDown(object sender, TouchEventArgs e)
        {

            var time = 2000;
            _acceleratedInterval = 300;
            bool isfirstTimer = true;
            if (_LongPressDecreaseTimer == null)
            {

                _LongPressDecreaseTimer = new System.Threading.Timer(state =>
                {
                    App.Current.Dispatcher.Invoke(() =>
                    {
                        if (this.DecreaseCommand != null && this.DecreaseCommand.CanExecute(null))
                        {
                            this.DecreaseCommand.Execute(this.DecreaseCommandParameter);
                        }
                        //  逐步缩短 Timer 的间隔(加速)
                        if (isfirstTimer)
                        {
                            _LongPressDecreaseTimer?.Change(0, _acceleratedInterval);
                            isfirstTimer = false;
                        }
                    });

                }, null, time, 0);
            }
            else
            {
                _LongPressDecreaseTimer.Dispose();
                _LongPressDecreaseTimer = null;
            }
        }
    }
}
