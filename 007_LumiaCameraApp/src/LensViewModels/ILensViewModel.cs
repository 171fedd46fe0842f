using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Tasks;
using System;

namespace Lumia.CameraApp.LensViewModels
{
    /// <summary>
    /// A lens's model; Start and Stop calls run asynchronously and report completion through the
    /// events below.
    /// </summary>
    public interface ILensViewModel
    {
        event EventHandler Loaded;
        event EventHandler Unloaded;
        /// <summary>
        /// CaptureStartFailed is raised instead of CaptureStarted when capture cannot begin.
        /// </summary>
        event EventHandler CaptureStarted;
        event EventHandler CaptureStopped;
        event EventHandler CaptureStartFailed;
        event EventHandler StallingStarted;
        event EventHandler StallingStopped;

        LensType Type
        {
            get;
        }
        
        double CaptureRatio
        {
            get;
        }
        
        /// <summary>
        /// Screen resolution used when choosing capture and preview sizes.
        /// </summary>
        long PhysicalScreenResolution
        {
            get;
            set;
        }

        bool MomentCaptureEnabled
        {
            get;
            set;
        }

        void StartLoading();

        void StartUnloading();

        void StartCapturing();

        void StopCapturing();
    }
}
