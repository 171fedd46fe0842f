using System;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// A lens for capturing photos.
    /// </summary>
    public abstract class PhotoLens : Lens, IPhotoLens
    {
        /// <summary>
        /// An event triggered when a new frame has been captured.
        /// </summary>
        public event EventHandler<Frame> FrameCaptured;

        /// <summary>
        /// Unlike the base class events, FrameCaptured is raised synchronously on the calling
        /// thread.
        /// </summary>
        protected void TriggerFrameCapturedEvent(Frame frame)
        {
            var ev = FrameCaptured;

            if (ev != null)
            {
                ev(this, frame);
            }
        }

    }
}
