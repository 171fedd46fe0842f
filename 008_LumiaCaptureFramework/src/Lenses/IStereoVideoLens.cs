namespace Lumia.CaptureFramework.Lenses
{
    using System;

    /// <summary>
    /// A video lens that adds surround capture and frame drop reporting.
    /// </summary>
    public interface IStereoVideoLens: IVideoLens
    {
        bool SurroundCapture { get; set; }

        event EventHandler FrameDropOccurredEvent;
    }
}
