using System.Threading.Tasks;

using Lumia.CreativeStudio.FiltersPipeline;
using Lumia.CreativeStudio.Utils;

namespace Lumia.CreativeStudio.Model.Contracts
{
    /// <summary>
    /// The interface for a service that serializes and saves the image data to the media library
    /// </summary>
    public interface ISavingService
    {
        /// <summary>
        /// Saves the edited image data as a new entry in the media library. 
        /// </summary>
        /// <param name="context">Editing context holding the image and its adjustments</param>
        /// <returns>Task for the delegate</returns> 
        Task SaveImageAsync(IEditingContext context);

        /// <summary>
        /// Saves the edited image data as to the Images folder of local folder. 
        /// Overwrites the existing image content.
        /// </summary>
        /// <param name="context">Editing context holding the image and its adjustments</param>
        /// <returns>Task for the delegate</returns>
        Task ReplaceImageAsync(IEditingContext context);
    }
}
