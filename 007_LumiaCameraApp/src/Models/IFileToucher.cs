using System.Threading.Tasks;

namespace Lumia.CameraApp.Models
{
    public interface IFileToucher
    {
        /// <summary>
        /// Touches capture files so they are picked up by later scans.
        /// </summary>
        Task TouchAllPotentialLumiaCameraFilesAsync();
        Task<bool> TouchLumiaCameraFileAsync(string filePath);
    }
    
}
