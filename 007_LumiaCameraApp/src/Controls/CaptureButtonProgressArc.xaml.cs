using Lumia.CameraApp.Utils;
using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Animation;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// User control presenting a progress arc, or a countdown animation if shutter delay is active
    /// </summary>
    public sealed partial class CaptureButtonProgressArc : UserControl
    {
        /// <summary>
        /// This matches the To value of the XAML storyboards, so the code and the animations end at
        /// the same angle.
        /// </summary>
        private const double MAX_DEGREE_VALUE = 359.99;
        private int? shutterDelayTime = null;
        private bool isShutterDelayActive;

        #region Constructor

        public CaptureButtonProgressArc()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties

        public bool IsShutterDelayActive
        {
            get
            {
                // Reports active only when a delay time is also set, even if the flag is true.
                return isShutterDelayActive && shutterDelayTime.HasValue;
            }
            set
            {
                if (isShutterDelayActive != value)
                {
                    // The flag drives visibility: active shows the control, inactive collapses it.
                    this.Visibility = (value ? Visibility.Visible : Visibility.Collapsed);
                    isShutterDelayActive = value;
                    ProgressStoryboard.Stop();
                    FastProgressStoryboard.Stop();
                    ShutterDelayStoryboard.Stop();
                    if (isShutterDelayActive)
                    {
                        Arc.StartAngle = 0;
                        Arc.EndAngle = MAX_DEGREE_VALUE;
                    }
                    else
                    {
                        // Turning the delay off also drops the delay time, so IsShutterDelayActive
                        // stays false until a new time is set.
                        shutterDelayTime = null;
                    }
                }
            }
        }

        public int? ShutterDelayTime
        {
            get { return shutterDelayTime; }
            set { shutterDelayTime = value; }
        }

        public Duration ProgressDuration
        {
            get { return FastProgressAnimation.Duration; }
            set { FastProgressAnimation.Duration = value; }
        }

        #endregion Properties

        #region methods

        public void SetOrientation(PageOrientation orientation)
        {
            switch (orientation)
            {
                case PageOrientation.LandscapeLeft:
                    break;
                case PageOrientation.LandscapeRight:
                    break;
                default:
                    break;
            }
        }

        public void StartProgressArc(bool automaticProgressAnimating)
        {
            ProgressStoryboard.Stop();
            ShutterDelayStoryboard.Stop();
            FastProgressStoryboard.Stop();
            Arc.StartAngle = 0;
            Arc.EndAngle = 0;
            this.Visibility = Windows.UI.Xaml.Visibility.Visible;
            // In manual mode the arc stays empty until SetProgress is called.
            if (automaticProgressAnimating)
            {
                // Runs for ProgressDuration, ignoring any SetProgress values.
                FastProgressStoryboard.Begin();
            }
        }

        public void SetProgress(int progress)
        {
            // At 100 or more, the arc jumps to full with no animation, and the value is never
            // scaled past MAX_DEGREE_VALUE.
            if (progress >= 100)
            {
                ProgressStoryboard.Stop();
                Arc.EndAngle = MAX_DEGREE_VALUE;
            }
            else
            {
                // Maps percent to degrees: 50 gives 179.995. It animates from the current
                // EndAngle, so steps join smoothly.
                ProgressAnimation.To = progress * MAX_DEGREE_VALUE / 100.0;
                ProgressStoryboard.Begin();
            }
        }

        public void StartShutterDelayAnimation()
        {
            ProgressStoryboard.Stop();
            FastProgressStoryboard.Stop();
            ShutterDelayStoryboard.Stop();

            this.IsShutterDelayActive = true;
            // ShutterDelayTime must be set before this call, or Value throws
            // InvalidOperationException. For example, 3000 gives a three-second sweep of
            // StartAngle from 0 to MAX_DEGREE_VALUE.
            this.ShutterDelayAnimation.Duration = new Duration(TimeSpan.FromMilliseconds((double)this.shutterDelayTime.Value));

            ShutterDelayStoryboard.Begin();
        }

        public void StopShutterDelayAnimation()
        {
            ShutterDelayStoryboard.Stop();
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
            isShutterDelayActive = false;
            ShutterDelayStoryboard.Stop();
            FastProgressStoryboard.Stop();
            ProgressStoryboard.Stop();
        }
        #endregion methods

        #region event handlers

        private void OnShutterDelayStoryboardCompleted(object sender, object e)
        {
            // This collapses the control and clears ShutterDelayTime, so the caller must set the
            // delay again before the next countdown.
            this.IsShutterDelayActive = false;
            Arc.StartAngle = 0;
            Arc.EndAngle = MAX_DEGREE_VALUE;
        }

        #endregion event handlers

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CaptureButtonProgressArcPeer(this);
        }

        private class CaptureButtonProgressArcPeer : FrameworkElementAutomationPeer
        {
            public CaptureButtonProgressArcPeer(CaptureButtonProgressArc control)
                : base(control)
            {
            }

            protected override string GetClassNameCore()
            {
                if (Owner != null)
                {
                    // Reports the runtime type name to UI automation.
                    return Owner.GetType().Name;
                }

                return string.Empty;
            }
        }

    }
}
