/*
 * Runs an ICommand when the left mouse button is held on an element for a set time. Setting
 * LongPressCommand hooks the element's preview mouse-down, mouse-up and lost-capture events.
 * Mouse-down starts a per-element DispatcherTimer and captures the mouse. If the timer ticks
 * before release, the command runs. Release or lost capture stops the timer. The timer and a
 * triggered flag live in private attached properties, so one set of static handlers serves every
 * element.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace IXVOTRA.UI.UserControls.LongPressBehavior
{
    public static class ButtonLongPressBehavior
    {
        /// <summary>
        /// Any non-null value turns the behaviour on for the element, and null turns it off. The
        /// command itself is read again at tick time, so a command swapped during a hold is the one
        /// that runs.
        /// </summary>
        public static readonly DependencyProperty LongPressCommandProperty =
            DependencyProperty.RegisterAttached(
                "LongPressCommand",
                typeof(ICommand),
                typeof(ButtonLongPressBehavior),
                new PropertyMetadata(null, OnLongPressCommandChanged));

        /// <summary>
        /// The hold time is in milliseconds and defaults to 1000. It is read on each mouse-down, so
        /// a change takes effect from the next press.
        /// </summary>
        public static readonly DependencyProperty PressDurationProperty =
            DependencyProperty.RegisterAttached(
                "PressDuration",
                typeof(int),
                typeof(ButtonLongPressBehavior),
                new PropertyMetadata(1000)); 

        public static void SetLongPressCommand(UIElement element, ICommand value)
        {
            element.SetValue(LongPressCommandProperty, value);
        }
        public static ICommand GetLongPressCommand(UIElement element)
        {
            return (ICommand)element.GetValue(LongPressCommandProperty);
        }
        public static void SetPressDuration(UIElement element, int value)
        {
            element.SetValue(PressDurationProperty, value);
        }
        public static int GetPressDuration(UIElement element)
        {
            return (int)element.GetValue(PressDurationProperty);
        }

        private static void OnLongPressCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is UIElement element)
            {
                // Handlers are always removed first, so switching from one non-null command to
                // another leaves exactly one subscription per event, not two.
                element.PreviewMouseLeftButtonDown -= OnMouseDown;
                element.PreviewMouseLeftButtonUp -= OnMouseUp;
                element.LostMouseCapture -= OnLostCapture;

                if (e.NewValue != null)
                {
                    element.PreviewMouseLeftButtonDown += OnMouseDown;
                    element.PreviewMouseLeftButtonUp += OnMouseUp;
                    element.LostMouseCapture += OnLostCapture;
                }
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is UIElement element)
            {
                // The flag is cleared on every press, so a long press that fired earlier does not
                // mark a later short click as handled.
                SetIsLongPressTriggered(element, false);

                // With PressDuration 1500, releasing at 1200 ms stops this timer before it ticks,
                // so the command does not run. Holding past 1500 ms lets it tick.
                DispatcherTimer timer = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMilliseconds(GetPressDuration(element))
                };

                timer.Tick += (s, args) =>
                {
                    // Stopping inside the tick makes the timer fire once per press instead of
                    // repeating every interval.
                    timer.Stop();
                    SetIsLongPressTriggered(element, true);

                    ICommand command = GetLongPressCommand(element);
                    // The command is executed with a null parameter, and only when
                    // CanExecute(null) allows it.
                    if (command != null && command.CanExecute(null))
                    {
                        command.Execute(null);
                    }
                };

                SetTimer(element, timer);
                timer.Start();

                // Capturing the mouse keeps the release routed to this element even if the pointer
                // leaves it, so the timer is still stopped and capture released.
                element?.CaptureMouse();
            }
        }

        private static void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is UIElement element)
            {
                var timer = GetTimer(element);
                // Stopping before the interval elapses cancels the action; after it fired, the
                // release is marked handled so the normal click does not also run.
                timer?.Stop();
                if (GetIsLongPressTriggered(element))
                {
                    e.Handled = true;
                }

                element?.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// When something else takes the mouse capture mid-press, the timer is stopped, so the
        /// command does not fire for a press that no longer belongs to this element.
        /// </summary>
        private static void OnLostCapture(object sender, MouseEventArgs e)
        {
            if (sender is UIElement element)
            {
                var timer = GetTimer(element);
                timer?.Stop();
            }
        }

        /// <summary>
        /// Holds the timer of the element's current press, so mouse-up and lost-capture can stop
        /// it.
        /// </summary>
        private static readonly DependencyProperty TimerProperty =
            DependencyProperty.RegisterAttached(
                "Timer",
                typeof(DispatcherTimer),
                typeof(ButtonLongPressBehavior));

        /// <summary>
        /// Set true only by the timer tick. Mouse-up reads it to decide whether to swallow the
        /// release.
        /// </summary>
        private static readonly DependencyProperty IsLongPressTriggeredProperty =
            DependencyProperty.RegisterAttached(
                "IsLongPressTriggered",
                typeof(bool),
                typeof(ButtonLongPressBehavior));

        private static void SetTimer(UIElement element, DispatcherTimer value)
        {
            element.SetValue(TimerProperty, value);
        }

        private static DispatcherTimer GetTimer(UIElement element)
        {
            return (DispatcherTimer)element.GetValue(TimerProperty);
        }

        private static void SetIsLongPressTriggered(UIElement element, bool value)
        {
            element.SetValue(IsLongPressTriggeredProperty, value);
        }

        private static bool GetIsLongPressTriggered(UIElement element)
        {
            return (bool)element.GetValue(IsLongPressTriggeredProperty);
        }
    }
}
