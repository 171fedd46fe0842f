namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Handles camera sessions.
    /// </summary>
    public interface ISessionTracker
    {
        /// <summary>
        /// Upper limit of camera sessions that may be held at once.
        /// </summary>
        int MaxSessionsCount
        {
            get;
            set;
        }

        /// <summary>
        /// Acquires a new camera session.
        /// </summary>
        void AcquireSession();

        /// <summary>
        /// Releases a camera session.
        /// </summary>
        void ReleaseSession();

        /// <summary>
        /// Waits until no camera sessions are left.
        /// </summary>
        void WaitSessions(int timeout = 7000);
    }
}
