using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Lumia.CreativeStudio.ViewModel
{
    /// <summary>
    /// Raises HoldRecognized after a press stays still for the timer interval, and HoldReleased
    /// when that held press ends. A press that moves or ends as a tap never counts as a hold.
    /// </summary>
    public class HoldRecognizer : IDisposable
    {
        private readonly DispatcherTimer _holdTimer;

        private UIElement _uiElement;
        private CancellationTokenSource _holdCts;

        public event EventHandler<HoldRecognizedEventArgs> HoldRecognized;
        public event EventHandler<HoldReleasedEventArgs> HoldReleased;

        /// <summary>
        /// Whether a hold was recognized and its finger is still down.
        /// </summary>
        public bool IsHoldRecognized
        {
            get { return _holdCts != null; }
        }

        public HoldRecognizer(UIElement uiElement)
        {
            _uiElement = uiElement;
            RegisterEvents();

            // 750 ms of unmoving contact before a hold is reported.
            _holdTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(750)
            };

            _holdTimer.Tick += OnHoldTimerTick;
        }

        public void Disable()
        {
            UnregisterEvents();
        }

        public void Enable()
        {
            RegisterEvents();
        }

        public void Dispose()
        {
            if (_uiElement != null)
            {
                UnregisterEvents();
                _uiElement = null;
            }
            _holdTimer.Stop();
            _holdTimer.Tick -= OnHoldTimerTick;
            // Clearing the source means a later ManipulationCompleted cannot raise HoldReleased.
            _holdCts = null;
        }

        void UiElementOnManipulationStarted(object sender, ManipulationStartedEventArgs manipulationStartedEventArgs)
        {
            _holdTimer.Start();
        }

        void UiElementOnManipulationDelta(object sender, ManipulationDeltaEventArgs manipulationDeltaEventArgs)
        {
            // Any movement cancels a pending hold, so a drag is never reported as a hold.
            StopHoldTimer();
        }

        void UiElementOnManipulationCompleted(object sender, ManipulationCompletedEventArgs manipulationCompletedEventArgs)
        {
            StopHoldTimer();

            // The source exists only after a tick, so HoldReleased is raised only for a press that
            // was recognized as a hold.
            if (_holdCts != null)
            {
                // Cancelling signals listeners holding the token from HoldRecognized that the hold
                // has ended.
                _holdCts.Cancel();
                _holdCts = null;

                if (HoldReleased != null)
                {
                    HoldReleased(this, new HoldReleasedEventArgs());
                }
            }
        }

        void UiElementOnTap(object sender, GestureEventArgs gestureEventArgs)
        {
            StopHoldTimer();
        }

        void OnHoldTimerTick(object sender, EventArgs e)
        {
            // Stopping first makes each press raise HoldRecognized at most once.
            StopHoldTimer();
            _holdCts = new CancellationTokenSource();

            if (HoldRecognized != null)
            {
                HoldRecognized(this, new HoldRecognizedEventArgs(_holdCts.Token));
            }
        }

        void StopHoldTimer()
        {
            if (_holdTimer.IsEnabled)
            {
                _holdTimer.Stop();
            }
        }

        void RegisterEvents()
        {
            // Enable after Enable adds duplicate handlers and callbacks fire twice, and one
            // Disable then leaves a set attached.
            _uiElement.ManipulationStarted += UiElementOnManipulationStarted;
            _uiElement.ManipulationDelta += UiElementOnManipulationDelta;
            _uiElement.ManipulationCompleted += UiElementOnManipulationCompleted;
            _uiElement.Tap += UiElementOnTap;
        }

        void UnregisterEvents()
        {
            _uiElement.ManipulationStarted -= UiElementOnManipulationStarted;
            _uiElement.ManipulationDelta -= UiElementOnManipulationDelta;
            _uiElement.ManipulationCompleted -= UiElementOnManipulationCompleted;
            _uiElement.Tap -= UiElementOnTap;            
        }
    }

    public class HoldRecognizedEventArgs : EventArgs
    {
        public CancellationToken CancellationToken { get; set; }

        public HoldRecognizedEventArgs(CancellationToken token)
        {
            CancellationToken = token;
        }
    }

    public class HoldReleasedEventArgs : EventArgs
    {

    }

}
