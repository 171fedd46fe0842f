using System.Collections.Generic;
using MetaDataLibrary;

namespace Lumia.MagicEdit.Models
{
    public interface IFileSaver
    {
        /// <summary>
        /// Writes the JPEG over the file, with the regions of interest in its metadata when given.
        /// </summary>
        void SaveImageToPath(byte[] jpegData, string filepath, IEnumerable<PointOfInterest> rois = null, bool addEditDetectionCode = true);

        /// <summary>
        /// Replaces the blend settings stored in the capture file.
        /// </summary>
        void UpdateSettingsInNar(string narFilePath, byte[] settingsXml);
    }
}
