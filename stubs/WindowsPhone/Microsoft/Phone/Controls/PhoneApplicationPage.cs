// Stand-in for the phone's pages and frame (Microsoft.Phone.Controls): a phone held upright, turned to landscape only when a page supports nothing else.
#pragma warning disable CS0067 // The phone's chrome never covers the frame here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum PageOrientation
    {
        None,
        Portrait,
        Landscape,
        PortraitUp,
        PortraitDown,
        LandscapeLeft,
        LandscapeRight,
    }

    public enum SupportedPageOrientation
    {
        Portrait,
        Landscape,
        PortraitOrLandscape,
    }

    public sealed class OrientationChangedEventArgs : EventArgs
    {
        internal OrientationChangedEventArgs(PageOrientation orientation)
        {
            Orientation = orientation;
        }

        public PageOrientation Orientation { get; }
    }

    /// <summary>
    /// A page with the phone's application bar and orientation. The phone is held upright: the page
    /// is PortraitUp unless it supports landscape only, then LandscapeLeft.
    /// </summary>
    public class PhoneApplicationPage : Page
    {
        private IApplicationBar m_applicationBar;
        private SupportedPageOrientation m_supportedOrientations;

        public event EventHandler<OrientationChangedEventArgs> OrientationChanged;

        public PageOrientation Orientation { get; private set; } = PageOrientation.PortraitUp;

        public IApplicationBar ApplicationBar
        {
            get { return m_applicationBar; }
            set
            {
                m_applicationBar = value;
                System.Windows.Host.Layout.Invalidate();
            }
        }

        /// <summary>
        /// The height of the screen's strip that the page's bar takes: 72, or 30 when minimized.
        /// </summary>
        internal double ApplicationBarHeight
        {
            get { return m_applicationBar == null || !m_applicationBar.IsVisible ? 0 : m_applicationBar.Mode == ApplicationBarMode.Minimized ? 30 : 72; }
        }

        public SupportedPageOrientation SupportedOrientations
        {
            get { return m_supportedOrientations; }
            set
            {
                m_supportedOrientations = value;
                var orientation = value == SupportedPageOrientation.Landscape ? PageOrientation.LandscapeLeft : PageOrientation.PortraitUp;
                if (orientation != Orientation)
                {
                    Orientation = orientation;
                    OnOrientationChanged(new OrientationChangedEventArgs(orientation));
                }
            }
        }

        protected virtual void OnOrientationChanged(OrientationChangedEventArgs e)
        {
            OrientationChanged?.Invoke(this, e);
        }

        /// <summary>
        /// The back key; cancelling keeps the page, else the frame goes back or the app ends.
        /// </summary>
        protected virtual void OnBackKeyPress(CancelEventArgs e)
        {
        }

        internal void BackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : Frame
    {
        public event EventHandler Unobscured;
    }
}
