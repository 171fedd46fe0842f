// Stand-in for the Windows Runtime media player (Windows.UI.Xaml.Controls.MediaElement): nothing is
// heard; a source opens at once and a played clip ends at once.
#pragma warning disable CS0067 // The host raises these events by reflection.
using System;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml
{
    public delegate void ExceptionRoutedEventHandler(object sender, ExceptionRoutedEventArgs e);

    public sealed class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public string ErrorMessage { get; internal set; }
    }
}

namespace Windows.UI.Xaml.Media
{
    public enum AudioCategory
    {
        Other,
        SoundEffects,
    }

    public enum MediaElementState
    {
        Closed,
        Opening,
        Buffering,
        Playing,
        Paused,
        Stopped,
    }
}

namespace Windows.UI.Xaml.Controls
{
    public sealed class MediaElement : FrameworkElement
    {
        private Uri m_source;

        public event RoutedEventHandler CurrentStateChanged;

        public event RoutedEventHandler MediaEnded;

        public event ExceptionRoutedEventHandler MediaFailed;

        public bool AutoPlay { get; set; } = true;

        public AudioCategory AudioCategory { get; set; }

        public bool IsMuted { get; set; }

        public MediaElementState CurrentState { get; private set; }

        public Uri Source
        {
            get { return m_source; }
            set
            {
                m_source = value;
                SetState(MediaElementState.Opening);
                Host.UiLoop.Current.Post(() =>
                {
                    if (AutoPlay)
                    {
                        Play();
                    }
                    else
                    {
                        SetState(MediaElementState.Paused);
                    }
                });
            }
        }

        public void Play()
        {
            SetState(MediaElementState.Playing);
            // The clip ends on the next loop turn whatever its length, unlike the Windows Runtime,
            // which plays it through.
            Host.UiLoop.Current.Post(() =>
            {
                MediaEnded?.Invoke(this, new RoutedEventArgs(this));
                SetState(MediaElementState.Paused);
            });
        }

        private void SetState(MediaElementState state)
        {
            CurrentState = state;
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs(this));
        }
    }
}
