/*
 * Tracks a busy state built from two independent reasons and exposes which indicator should show:
 * a top indicator or a full-screen overlay. The until-stopped modes end through StopIsBusy or
 * CancelIsBusy. The until-processed modes subscribe once to the image uploader's ready event and
 * end when it fires; their handler runs the stop through the dispatcher passed to SetDispatcher.
 * Starting a full-screen mode raises OnButtonStateChanged with false, and ending a wait raises it
 * with true, so listeners can disable and re-enable buttons. A one-shot IsBusyReadyCallback runs
 * when processing is ready.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Model;
using System;

namespace Lumia.CreativeStudio.ViewModel
{
    public class IsBusyViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<ButtonEventArgs> OnButtonStateChanged;

        private bool _isBusy;
        private bool _isDefaultModeBusy;
        private bool _isUntilProsessingReadyModeBusy;
        private string _inProgressText;

        private Dispatcher _dispatcher;

        private bool _fullScreenOverlayIsVisible;
        private bool _topScreenIndicatorIsVisible;

        /// <summary>
        /// True while ImageUploadIsReadyCallback is subscribed, so repeated until-processed starts
        /// never add the handler twice.
        /// </summary>
        private bool _isProsessingReadyRegistered;

        /// <summary>
        /// Read from FiltersPipelineFactory.Current on each access; it is used only as a null check
        /// before unsubscribing.
        /// </summary>
        private FiltersPipelineController FiltersPipelineController
        {
            get
            {
                return FiltersPipelineFactory.Current;
            }
        }

        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }
            private set
            {
                // Returns early when unchanged, so PropertyChanged and the text reset happen only
                // on a real transition.
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;

                // Leaving the busy state clears the progress text, which raises its own change
                // before IsBusy's.
                if (!IsBusy)
                {
                    InProgressText = string.Empty;
                }

                OnPropertyChanged();
            }
        }

        private bool IsDefaultModeBusy
        {
            get
            {
                return _isDefaultModeBusy;
            }
            set
            {
                if (_isDefaultModeBusy == value)
                {
                    return;
                }

                _isDefaultModeBusy = value;
                // IsBusy is the OR of both reasons, so ending one while the other is active keeps
                // it true. For example, StopIsBusy during a processing wait leaves IsBusy true.
                IsBusy = _isDefaultModeBusy || _isUntilProsessingReadyModeBusy;
            }
        }

        private bool IsUntilProsessingReadyModeBusy
        {
            get
            {
                return _isUntilProsessingReadyModeBusy;
            }
            set
            {
                if (_isUntilProsessingReadyModeBusy == value)
                {
                    return;
                }

                _isUntilProsessingReadyModeBusy = value;
                IsBusy = _isDefaultModeBusy || _isUntilProsessingReadyModeBusy;
            }
        }

        public bool FullScreenOverlayIsVisible
        {
            get
            {
                return _fullScreenOverlayIsVisible;
            }
            private set
            {
                if (_fullScreenOverlayIsVisible != value)
                {
                    _fullScreenOverlayIsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool TopScreenIndicatorIsVisible
        {
            get
            {
                return _topScreenIndicatorIsVisible;
            }
            private set
            {
                if (_topScreenIndicatorIsVisible != value)
                {
                    _topScreenIndicatorIsVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        public string InProgressText
        {
            get
            {
                return _inProgressText;
            }
            set
            {
                if (value != _inProgressText)
                {
                    _inProgressText = value;
                    OnPropertyChanged();
                }
            }
        }

        public Action IsBusyReadyCallback { get; set; }

        public void StartIsBusy(IsBusyMode mode)
        {
            // Top modes show only the indicator and leave the buttons as they are; full-screen
            // modes show only the overlay and announce disabled buttons.
            switch (mode)
            {
                case IsBusyMode.TopUntilStopped:
                    IsDefaultModeBusy = true;
                    TopScreenIndicatorIsVisible = true;
                    FullScreenOverlayIsVisible = false;
                    break;
                case IsBusyMode.FullScreenUntilStopped:
                    IsDefaultModeBusy = true;
                    TopScreenIndicatorIsVisible = false;
                    FullScreenOverlayIsVisible = true;
                    FireButtonStateChangedEvent(false);
                    break;
                case IsBusyMode.TopUntilProcessed:
                    IsUntilProsessingReadyModeBusy = true;
                    TopScreenIndicatorIsVisible = true;
                    FullScreenOverlayIsVisible = false;

                    if (!_isProsessingReadyRegistered)
                    {
                        FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback +=
                            ImageUploadIsReadyCallback;
                        _isProsessingReadyRegistered = true;
                    }

                    break;
                case IsBusyMode.FullScreenUntilProcessed:
                    IsUntilProsessingReadyModeBusy = true;
                    TopScreenIndicatorIsVisible = false;
                    FullScreenOverlayIsVisible = true;

                    if (!_isProsessingReadyRegistered)
                    {
                        FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback +=
                            ImageUploadIsReadyCallback;
                        _isProsessingReadyRegistered = true;
                    }

                    FireButtonStateChangedEvent(false);
                    break;
                default:
                    // Reached by any enum value outside the four handled modes.
                    throw new InvalidOperationException("Invalid mode");
            }
        }

        private void ImageUploadIsReadyCallback(object sender, ImageUploadEventArgs imageUploadEventArgs)
        {
            // BeginInvoke queues the stop onto the dispatcher thread, so the state changes and
            // notifications happen there rather than on the thread raising the event.
            // SetDispatcher must have been called first.
            _dispatcher.BeginInvoke(StopIsBusyOnProcessingReady);
        }

        /// <summary>
        /// Ends only the Default-mode reason. Buttons are re-enabled, and the full-screen overlay
        /// hidden, only when no processing-ready wait is active.
        /// </summary>
        public void StopIsBusy()
        {
            IsDefaultModeBusy = false;

            if (!IsUntilProsessingReadyModeBusy)
            {
                FullScreenOverlayIsVisible = false;
                FireButtonStateChangedEvent(true);
            }
        }

        public void CancelIsBusy()
        {
            // Clears both reasons without running IsBusyReadyCallback, so any assigned callback
            // stays set for a later processing-ready event.
            IsDefaultModeBusy = false;
            IsUntilProsessingReadyModeBusy = false;

            UnregisterEvents();
            FireButtonStateChangedEvent(true);
        }

        private void StopIsBusyOnProcessingReady()
        {
            // The reason is cleared and the handler removed before the callback runs, so inside
            // the callback IsBusy reflects only the default reason.
            IsUntilProsessingReadyModeBusy = false;
            UnregisterEvents();
            FireCallBack();
            FireButtonStateChangedEvent(true);
        }

        private void FireButtonStateChangedEvent(bool buttonEnabled)
        {
            var handler = OnButtonStateChanged;
            if (handler != null)
            {
                handler(this, new ButtonEventArgs(buttonEnabled));
            }
        }


        /// <summary>
        /// Must be called before any until-processed wait can finish, because
        /// ImageUploadIsReadyCallback invokes through this dispatcher.
        /// </summary>
        public void SetDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        private void FireCallBack()
        {
            if (IsBusyReadyCallback != null)
            {
                IsBusyReadyCallback();
                // Cleared after the callback returns, so each assignment runs at most once.
                IsBusyReadyCallback = null;
            }
        }

        private void UnregisterEvents()
        {
            if (_isProsessingReadyRegistered && FiltersPipelineController != null)
            {
                FiltersPipelineFactory.ImageUploader.ImageUploadIsReadyCallback -=
                    ImageUploadIsReadyCallback;
            }

            // The flag is reset even when no removal happened because the controller was null, so
            // a later until-processed start subscribes again.
            _isProsessingReadyRegistered = false;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
