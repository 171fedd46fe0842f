using Windows.UI.Core;

namespace Lumia.CameraApp.Common
{
    /// <summary>
    /// Implemented by pages that must react to application suspend and resume.
    /// </summary>
    public interface ICameraAppPage
    {
        void OnResuming();
        void OnSuspending();
    }
}
