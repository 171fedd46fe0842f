using System.Threading.Tasks;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Page navigation.
    /// </summary>
    public interface IPageNavigator
    {
        /// <summary>
        /// Navigates to a camera page.
        /// </summary>
        /// <returns>Awaitable navigation task.</returns>
        Task NavigateToCameraPageAsync();
    }
}
