using System.Linq;

namespace Lumia.CameraApp.Models
{
    public interface IScreenLock
    {
        /// <summary>
        /// True while the phone screen is locked.
        /// </summary>
        bool IsScreenLocked
        {
            get;
        }

        /// <summary>
        /// Prevent screen from locking.
        /// </summary>
        void PreventScreenBlackout();

        /// <summary>
        /// Allow screen to lock.
        /// </summary>
        void AllowScreenBlackout();
    }
}
