/*
 * Drives floating text overlays by flipping integer toggle properties between 0 and 1 and raising
 * PropertyChanged, so a listener can start matching show and hide storyboards. Slider value
 * updates show a value text that a one-second timer hides once updates stop. Setting the slider
 * text quick-hides the tool name, and setting a tool name quick-hides the slider text. A non-empty
 * title hint is cleared by a 2.5-second timer. Both are DispatcherTimers, so their ticks run on
 * the dispatcher of the thread that created this object.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace Lumia.CreativeStudio.ViewModel
{
    public class FloatingTextViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The slider value setter restarts this timer on every update, so the value text stays up
        /// until one second passes without a new value.
        /// </summary>
        private readonly DispatcherTimer _sliderValueTimer = new DispatcherTimer();
        private readonly DispatcherTimer _titleHintTextTimer = new DispatcherTimer();

        public event PropertyChangedEventHandler PropertyChanged;

        public FloatingTextViewModel()
        {
            _sliderValueTimer.Interval = TimeSpan.FromSeconds(1);
            _sliderValueTimer.Tick += SliderValueTimerOnTick;

            _titleHintTextTimer.Interval = TimeSpan.FromSeconds(2.5);
            _titleHintTextTimer.Tick += TitleHintTextTimerOnTick;
        }

        /// <summary>
        /// When false, the SliderValueText setter ignores assignments: no value is stored and no
        /// toggle or timer changes.
        /// </summary>
        public bool ShowSliderValue { get; set; }

        #region Properties

        private string _sliderValueText;
        private string _titleHintText;

        private string _previousToolName;
        private string _selectedToolName;

        /// <summary>
        /// These toggles hold 0 or 1, and each write raises PropertyChanged even when the value is
        /// unchanged.
        /// </summary>
        private int _toggleShowHideSliderValueTextStoryboards;
        private int _toggleQuickHideSelectedToolNameStoryboard;
        private int _toggleQuickHideSliderValueTextStoryboard;

        public int ToggleShowHideSliderValueTextStoryboards
        {
            get
            {
                return _toggleShowHideSliderValueTextStoryboards;
            }
            set
            {
                _toggleShowHideSliderValueTextStoryboards = value;
                OnPropertyChanged();
            }
        }

        public int ToggleQuickHideSelectedToolNameStoryboard
        {
            get
            {
                return _toggleQuickHideSelectedToolNameStoryboard;
            }
            set
            {
                _toggleQuickHideSelectedToolNameStoryboard = value;
                OnPropertyChanged();
            }
        }

        public int ToggleQuickHideSliderValueTextStoryboard
        {
            get
            {
                return _toggleQuickHideSliderValueTextStoryboard;
            }
            set
            {
                _toggleQuickHideSliderValueTextStoryboard = value;
                OnPropertyChanged();
            }
        }

        public string SliderValueText
        {
            get
            {
                return _sliderValueText;
            }
            set
            {
                if (ShowSliderValue)
                {
                    if (ToggleQuickHideSelectedToolNameStoryboard == 0)
                    {
                        ToggleQuickHideSelectedToolNameStoryboard = 1;
                    }

                    _sliderValueText = value;
                    OnPropertyChanged();

                    // Stopping and then starting restarts the one-second countdown, so rapid
                    // slider updates keep the text visible.
                    if (_sliderValueTimer.IsEnabled)
                    {
                        _sliderValueTimer.Stop();
                    }

                    // Only the first update of a burst sets the show toggle to 1 and resets the
                    // slider quick-hide; later updates within the second only restart the timer.
                    if (ToggleShowHideSliderValueTextStoryboards == 0)
                    {
                        ToggleShowHideSliderValueTextStoryboards = 1;
                        ToggleQuickHideSliderValueTextStoryboard = 0;
                    }

                    _sliderValueTimer.Start();
                }
            }
        }

        public string TitleHintText
        {
            get
            {
                return _titleHintText;
            }
            set
            {
                _titleHintText = value;

                // Setting "" does not start the timer, so the tick's own clear does not re-arm it.
                // A null value differs from "" and does start it, but the tick then does nothing.
                if (_titleHintText != "")
                {
                    _titleHintTextTimer.Start();
                }

                OnPropertyChanged();
            }
        }

        public string SelectedToolName
        {
            get
            {
                return _selectedToolName;
            }
            set
            {
                if (ToggleQuickHideSliderValueTextStoryboard == 0)
                {
                    ToggleQuickHideSliderValueTextStoryboard = 1;
                }

                // Choosing the current or previous tool again clears the name. For example, A
                // shows A; A again gives empty while the previous name stays A, so a third A also
                // gives empty; B then shows B and becomes the previous name.
                if (_selectedToolName == value || _previousToolName == value)
                {
                    _selectedToolName = "";
                }
                else
                {
                    _selectedToolName = value;
                    _previousToolName = value;
                }

                // Reset on every set; the SliderValueText setter turns it back to 1 on the next
                // slider update.
                ToggleQuickHideSelectedToolNameStoryboard = 0;

                OnPropertyChanged();
            }
        }

        #endregion Properties

        public void ClearTitleHintText()
        {
            if (!string.IsNullOrEmpty(TitleHintText))
            {
                TitleHintText = "";
            }
        }

        public void ClearSeletedToolName()
        {
            if (!string.IsNullOrEmpty(SelectedToolName))
            {
                SelectedToolName = "";
            }
        }

        public void ResetAnimationTriggers()
        {
            // The clears run first because clearing the tool name sets the slider quick-hide
            // toggle to 1; the two assignments after them leave both quick-hide toggles at 0.
            ClearSeletedToolName();
            ClearTitleHintText();
            ToggleQuickHideSelectedToolNameStoryboard = 0;
            ToggleQuickHideSliderValueTextStoryboard = 0;
        }

        private void SliderValueTimerOnTick(object sender, EventArgs eventArgs)
        {
            // Stopped so the tick fires once per burst; the next slider update starts the timer
            // again.
            _sliderValueTimer.Stop();
            ToggleShowHideSliderValueTextStoryboards = 0;
        }

        private void TitleHintTextTimerOnTick(object sender, EventArgs eventArgs)
        {
            _titleHintTextTimer.Stop();

            // Skipped when the hint is already empty, which avoids a redundant change
            // notification.
            if (!string.IsNullOrEmpty(TitleHintText))
            {
                TitleHintText = "";
            }
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The handler is copied to a local, so a subscriber removed after the null check
            // cannot cause a null invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
