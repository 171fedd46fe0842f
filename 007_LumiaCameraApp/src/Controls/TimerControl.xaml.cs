using Lumia.CameraApp.Utils;
using System;
using Windows.Devices.Sensors;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lumia.CameraApp.Controls
{
    public sealed partial class TimerControl : UserControl
    {
        /// <summary>
        /// Fixed width lets the panel keep its size when rotated; the negative portrait margins
        /// pull the 800-wide panel back over the control edges so the rotated text stays centred.
        /// </summary>
        private const double TEXT_FIELD_WIDTH = 800;
        private const double TEXT_FIELD_PORTRAIT_HEIGHT = 120;
        private const double TEXT_FIELD_PORTRAIT_MARGIN = -340;

        /// <summary>
        /// Tracks whether the hundredths are drawn; it can differ from DisplayHundreds while the
        /// fade-out animation runs.
        /// </summary>
        private bool m_hundredsShown;

        /// <summary>
        /// Flag to tell if the timer is running or not
        /// </summary>
        private bool m_isRunning;

        /// <summary>
        /// The time string for timer
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time",
            typeof(double),
            typeof(TimerControl),
            new PropertyMetadata(0.0, OnTimeChanged));

        public static readonly DependencyProperty DisplayHundredsProperty = DependencyProperty.Register(
            "DisplayHundreds",
            typeof(bool),
            typeof(TimerControl),
            new PropertyMetadata(false, OnDisplayHundredsChanged));

        public bool DisplayHundreds
        {
            get { return (bool)GetValue(DisplayHundredsProperty); }

            set { SetValue(DisplayHundredsProperty, value); }
        }

        private double Time
        {
            get { return (double)GetValue(TimeProperty); }

            set { SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the TimerControl class. Default constructor for timercontrol
        /// </summary>
        public TimerControl()
        {
            Visibility = Visibility.Collapsed;
            FontSize = 60;
            Foreground = new SolidColorBrush(Colors.White);

            m_hundredsShown = false;
            m_isRunning = false;

            this.InitializeComponent();
            RenderTime(Time);
        }

        public void Start()
        {
            if (!m_isRunning)
            {
                m_isRunning = true;

                // The hundredths animation only runs from zero: it animates Time from 0 to 1 over
                // one second, then fades the hundredths out, so only the first second shows them
                // ticking.
                if (Math.Abs(Time) < 0.01 && DisplayHundreds)
                {
                    m_hundredsShown = true;
                    HundredsAnimation.Begin();
                }
            }
        }

        public void Reset()
        {
            if (m_isRunning)
            {
                Stop();
                // Restarting through Stop and Start clears the running flag so Start will run the
                // zero-time animation again.
                Time = 0;
                Start();
            }
            else
            {
                Time = 0;
                if (DisplayHundreds)
                {
                    m_hundredsShown = true;
                    // Resetting the brush undoes an earlier fade-out so the hundredths are visible
                    // at zero.
                    HundredsBrush.Opacity = 1.0;
                }

                RenderTime(Time);
            }
        }

        public void Stop()
        {
            m_isRunning = false;
            HundredsAnimation.Pause();
        }

        public void Show()
        {
            Opacity = 0;
            Visibility = Visibility.Visible;
            FadeIn.Begin();
        }

        public void Hide()
        {
            Opacity = 1;
            FadeOut.Begin();
        }

        public void SetTime(TimeSpan span)
        {
            double time = span.TotalSeconds;

            // While the first-second animation drives Time, external values up to its To value (1
            // second) are dropped so they do not fight the animation; later values take over.
            if (m_isRunning && DisplayHundreds && !(time > TimeAnimation.To))
            {
                return;
            }

            Time = time;
        }

        public void SetOrientation(SimpleOrientation orientation)
        {
            if (Utils.OrientationUtils.IsPortrait(orientation))
            {
                TimerStackPanel.HorizontalAlignment = HorizontalAlignment.Right;
                TimerStackPanel.VerticalAlignment = VerticalAlignment.Center;
                TimerStackPanel.Width = TEXT_FIELD_WIDTH;
                TimerStackPanel.Margin = new Thickness(TEXT_FIELD_PORTRAIT_MARGIN, 0, TEXT_FIELD_PORTRAIT_MARGIN, 0);
            }
            else
            {
                TimerStackPanel.HorizontalAlignment = HorizontalAlignment.Center;
                TimerStackPanel.VerticalAlignment = VerticalAlignment.Bottom;
                TimerStackPanel.Width = TEXT_FIELD_WIDTH;
                TimerStackPanel.Margin = new Thickness(0, 0, 0, 0);
            }

            TimerRotateTransform.Angle = Utils.OrientationUtils.GetAngleFromOrientation(orientation);
        }

        private void RenderTime(double timeInSeconds)
        {
            // Truncates toward zero; e.g. 3725.4 s gives 1 hour, 2 minutes, 5 seconds, shown as
            // 01:02:05 with no hundredths.
            int intTime = (int)timeInSeconds;
            int seconds = intTime % 60;
            int minutes = (intTime / 60) % 60;
            int hours = intTime / (60 * 60);

            if (hours > 0)
            {
                TimeString.Text = string.Format("{0:D2}:{1:D2}:{2:D2}", hours, minutes, seconds);
                DotSep.Text = "";
                Hundreds.Text = "";
            }
            else
            {
                TimeString.Text = string.Format("{0:D2}:{1:D2}", minutes, seconds);
                if (m_hundredsShown)
                {
                    // Fraction of the current second in hundredths; e.g. 0.57 s gives 57 - 0 = 57.
                    // Floating point can make this one lower than expected.
                    int hundreds = (int)(timeInSeconds * 100) - (100 * intTime);

                    DotSep.Text = ".";
                    Hundreds.Text = hundreds.ToString("D2");
                }
                else
                {
                    DotSep.Text = "";
                    Hundreds.Text = "";
                }
            }
        }

        private static void OnTimeChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            TimerControl timer = sender as TimerControl;
            if (timer != null)
            {
                timer.RenderTime((double)args.NewValue);
            }
        }

        private static void OnDisplayHundredsChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            TimerControl timer = sender as TimerControl;
            if (timer != null)
            {
                bool display = (bool)args.NewValue;
                // Only acts on a real change of display state, so an unchanged value does not
                // re-render.
                if (display != timer.m_hundredsShown)
                {
                    // HACK: for some odd reason hiding and showing the hundreds doesn't work without this.
                    timer.m_hundredsShown = display;
                    timer.HundredsBrush.Opacity = 1;

                    timer.RenderTime(timer.Time);
                }
            }
        }

        private void HideHundreds_Completed(object sender, object e)
        {
            // Runs when the hundredths have faded out, so later renders drop the separator and
            // digits.
            m_hundredsShown = false;
        }

        private void FadeOut_Completed(object sender, object e)
        {
            Visibility = Visibility.Collapsed;
        }
    }
}
