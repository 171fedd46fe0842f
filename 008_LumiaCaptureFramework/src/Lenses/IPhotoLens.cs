namespace Lumia.CaptureFramework.Lenses
{
    using System;

    public interface IPhotoLens : ILens
    {
        /// <summary>
        /// Raised with each captured frame.
        /// </summary>
        event EventHandler<Frame> FrameCaptured;
    }
}
