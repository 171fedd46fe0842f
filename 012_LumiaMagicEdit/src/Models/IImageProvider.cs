using System.Collections.Generic;
using System.Threading.Tasks;
using MetaDataLibrary;

namespace Lumia.MagicEdit.Models
{
    /// <summary>
    /// The frames of the capture being edited, its blend settings and its regions of interest.
    /// </summary>
    public interface IImageProvider
    {
        string NarPath { get; }

        string JpegPath { get; }

        bool IsReframed { get; }

        MagicUseCase UseCase { get; }

        int Count { get; }

        /// <summary>
        /// Loads the frames and settings of the capture file, replacing the previous capture.
        /// </summary>
        void InitiateFromNar(string pathToNar);

        /// <summary>
        /// Reads the regions of interest from the capture's full-resolution JPEG, where there is one.
        /// </summary>
        Task ReadRoisAsync();

        byte[] GetImage(int index);

        ImageType GetImageType(int index);

        byte[] GetSettings();

        /// <summary>
        /// The current region of interest in 0..1 coordinates; the whole image when there is none.
        /// </summary>
        Windows.Foundation.Rect GetRoiRect();

        IEnumerable<PointOfInterest> GetRois();
    }
}
