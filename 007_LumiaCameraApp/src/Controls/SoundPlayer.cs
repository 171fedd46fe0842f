using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lumia.CameraApp.Controls
{
    public sealed partial class SoundPlayer : UserControl
    {
        public event EventHandler SoundPlayCompleted;
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Set when Play is called before the clip has loaded; the state-change handler then plays
        /// it once the element reaches Paused and clears the flag.
        /// </summary>
        bool m_PlayRequested = false;

        /// <summary>
        /// Creates a new SoundPlanyer and sets the source from the given path
        /// </summary>
        /// <param name="path">File path and filename</param>
        public SoundPlayer(
            string path)
        {
            this.InitializeComponent();
            // Any failure to set the category, source or handler is swallowed, so a bad path
            // leaves a silent player rather than failing construction.
            try
            {
                this.Player.AudioCategory = AudioCategory.SoundEffects;
                this.Player.Source = new Uri("ms-appx:///" + path);
                this.Player.MediaEnded += new RoutedEventHandler(Player_MediaEnded);
            }
            catch
            { }
        }

        /// <summary>
        /// Sets the source of the sound
        /// </summary>
        /// <param name="path">File path and filename</param>
        public void SetSource(
            string path)
        {
            try
            {
                this.Player.Source = new Uri("ms-appx:///" + path);
            }
            catch
            { }
        }

        /// <summary>
        /// Plays the sound with mediaelement
        /// </summary>
        public void Play()
        {
            // Prevent playing if playing is disabled
            if (IsDisabled)
            {
                return;
            }

            // A second Play while the sound is already playing is ignored, not restarted.
            bool hasPlayerSource = Player.Source != null;
            bool isPlayerPlaying = hasPlayerSource && Player.CurrentState == MediaElementState.Playing;

            if (hasPlayerSource && !isPlayerPlaying)
            {
                try
                {
                    // With AutoPlay off, a loaded clip sits in Paused, so it can play at once; any
                    // other state means it is still opening and the request is deferred.
                    if (Player.CurrentState == MediaElementState.Paused)
                    {
                        Player.Play();
                    }
                    else
                    {
                        m_PlayRequested = true;
                    }
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Play sound when the element has loaded the media
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaElement_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            MediaElement mediaElement = sender as MediaElement;
            if (mediaElement != null)
            {
                // IsDisabled is checked again because it may have been set between the request and
                // the load finishing.
                if (m_PlayRequested && !IsDisabled && mediaElement.CurrentState == MediaElementState.Paused)
                {
                    mediaElement.Play();
                    m_PlayRequested = false;
                }
            }
        }

        /// <summary>
        /// On media failed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            // Mute the sound player
            Player.IsMuted = true;
        }

        private void Player_MediaEnded(
            object sender,
            RoutedEventArgs e)
        {
            if (SoundPlayCompleted != null)
            {
                SoundPlayCompleted(this, EventArgs.Empty);
            }
        }
    }
}
