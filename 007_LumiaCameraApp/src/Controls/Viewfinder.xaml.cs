using Windows.ApplicationModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Automation.Peers;
using Windows.UI.Xaml.Controls;

namespace Lumia.CameraApp.Controls
{
    /// <summary>
    /// Viewfinder which includes a CaptureElement and a Canvas where the preview is added
    /// CaptureElement/Preview can be initialized anytime by using the Preview property
    /// </summary>
    public sealed partial class Viewfinder : UserControl
    {
        /// <summary>
        /// Stores the previewControl
        /// </summary>
        CaptureElement m_previewCtrl;

        /// <summary>
        /// Remembers the direction of the running slide so the Completed handler raises the
        /// matching event.
        /// </summary>
        bool m_isSlidingOut;

        /// <summary>
        /// Gets or sets the CaptureElement used for the preview
        /// </summary>
        public CaptureElement Preview
        {
            get
            {
                return m_previewCtrl;
            }
            set
            {
                // Setting the same control again is ignored so it is not removed and re-added;
                // setting null just empties the container.
                if (m_previewCtrl != value)
                {
                    // Clear previous preview control
                    ViewfinderContainer.Children.Clear();

                    // Store the new control instance
                    m_previewCtrl = value;

                    if (m_previewCtrl != null)
                    {
                        // Add the control to the container
                        ViewfinderContainer.Children.Add(m_previewCtrl);
                    }
                }
            }
        }

        public event System.EventHandler SlidedOut;

        public event System.EventHandler SlidedIn;

        public Viewfinder()
        {
            this.InitializeComponent();
        }

        public enum AnimationStyle
        {
            TopToBottom,
            BottomToTop,
        }

        public void BeginSlideOutAnimation(AnimationStyle animationStyle)
        {
            // Pausing the running slide first lets a new slide replace it mid-way; From is set
            // explicitly, so the new slide starts from its fixed start, not the current offset.
            SlideStoryboard.Pause();

            m_isSlidingOut = true;
            SlideAnimation.From = 0;

            if (animationStyle == AnimationStyle.TopToBottom)
            {
                // Slides down by a full view height so the viewfinder ends fully off screen below;
                // BottomToTop moves it off the top instead.
                SlideAnimation.To = Utils.Screen.ViewHeight;
            }
            else
            {
                SlideAnimation.To = -Utils.Screen.ViewHeight;
            }

            SlideStoryboard.Begin();
        }

        public void BeginSlideInAnimation(AnimationStyle animationStyle)
        {
            SlideStoryboard.Pause();

            SlideAnimation.To = 0;
            m_isSlidingOut = false;

            if (animationStyle == AnimationStyle.TopToBottom)
            {
                // Starts one view height off screen on the side it enters from and ends at 0, the
                // resting position.
                SlideAnimation.From = -Utils.Screen.ViewHeight;
            }
            else
            {
                SlideAnimation.From = Utils.Screen.ViewHeight;
            }

            SlideStoryboard.Begin();
        }

        public void ActivateTouch(bool state)
        {
            IsHitTestVisible = state;
        }

        private void SlideStoryboard_Completed(object sender, object e)
        {
            if (m_isSlidingOut)
            {
                if (SlidedOut != null)
                {
                    // Raised with null event args, so handlers must not rely on the args.
                    SlidedOut(this, null);
                }
            }
            else
            {
                if (SlidedIn != null)
                {
                    SlidedIn(this, null);
                }
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ViewfinderPeer(this);
        }

        private class ViewfinderPeer : FrameworkElementAutomationPeer
        {
            public ViewfinderPeer(Viewfinder control)
                : base(control)
            {
            }

            protected override string GetClassNameCore()
            {
                // Reports the runtime type name, "Viewfinder", as the automation class name, or
                // empty when no owner is set.
                return this.Owner == null ? 
                    string.Empty : 
                    this.Owner.GetType().Name;
            }
        }
    }
}
