/*
 * Draws a spinner of nine dots and turns it while the control is visible. On load, the dots are
 * placed around a circle. A render-priority timer adds 36 degrees to the spinner rotation every 75
 * ms, so one full turn takes ten ticks, or 750 ms. The visibility change starts and stops the
 * timer, and unloading stops it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalnoVel.UIControls
{
    /// <summary>
    /// Interaction logic for CircleProgressBar.xaml
    /// </summary>
    public partial class CircleProgressBar : UserControl
    {
        private readonly DispatcherTimer _animationTimer;

        public CircleProgressBar()
        {
            InitializeComponent();

            _animationTimer = new DispatcherTimer(DispatcherPriority.Render, Dispatcher);
            // 75 ms per tick; with the 36-degree step in HandleAnimationTick, one turn lasts 750
            // ms.
            _animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 75);
        }

        private void Start()
        {
            // The tick handler is attached on each Start and detached on each Stop, so the two
            // must alternate to keep a single handler.
            _animationTimer.Tick += HandleAnimationTick;
            _animationTimer.Start();
        }

        private void Stop()
        {
            _animationTimer.Stop();
            _animationTimer.Tick -= HandleAnimationTick;
        }

        private void HandleAnimationTick(object sender, EventArgs e)
        {
            // The modulo keeps the angle in 0 to 324: after 324 comes 360 % 360 = 0.
            SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
        }

        /// <summary>
        /// Places dot k at angle π + kπ/5 on a circle of radius 50 around (50, 50). C0 gets Left 50
        /// and Top 0 (top centre), C1 about (20.6, 9.5), and C5 gets (50, 100) at the bottom. The
        /// tenth slot, near (79.4, 9.5), is left empty and forms the gap of the spinner.
        /// </summary>
        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            C0.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 0 * Math.PI / 5) * 50.0);
            C0.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 0 * Math.PI / 5) * 50.0);

            C1.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 1 * Math.PI / 5) * 50.0);
            C1.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 1 * Math.PI / 5) * 50.0);

            C2.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 2 * Math.PI / 5) * 50.0);
            C2.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 2 * Math.PI / 5) * 50.0);

            C3.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 3 * Math.PI / 5) * 50.0);
            C3.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 3 * Math.PI / 5) * 50.0);

            C4.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 4 * Math.PI / 5) * 50.0);
            C4.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 4 * Math.PI / 5) * 50.0);

            C5.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 5 * Math.PI / 5) * 50.0);
            C5.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 5 * Math.PI / 5) * 50.0);

            C6.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 6 * Math.PI / 5) * 50.0);
            C6.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 6 * Math.PI / 5) * 50.0);

            C7.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 7 * Math.PI / 5) * 50.0);
            C7.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 7 * Math.PI / 5) * 50.0);

            C8.SetValue(Canvas.LeftProperty, 50.0 + Math.Sin(Math.PI + 8 * Math.PI / 5) * 50.0);
            C8.SetValue(Canvas.TopProperty, 50.0 + Math.Cos(Math.PI + 8 * Math.PI / 5) * 50.0);
        }

        private void HandleUnloaded(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new visibility as a bool, so the timer runs only while the
            // control can be seen.
            var visible = (bool)e.NewValue;

            if (visible)
                Start();
            else
                Stop();
        }
    }
}
