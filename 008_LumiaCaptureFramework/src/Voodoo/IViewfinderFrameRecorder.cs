using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;

namespace Lumia.CaptureFramework.Voodoo
{
    /// <summary>
    /// Interface for capturing and storing viewfinder video stream.
    /// Getting all viewfinder frames available while recording.
    /// Raw video can be stored to IFileStorage, saving them as MP4 format with given thumbnail, preview image and rotation angle.
    /// </summary>
    public interface IViewfinderFrameRecorder
    {
        /// <summary>
        /// Gets value indicating if recorder has been opened.
        /// </summary>
        bool IsOpen { get; }

        /// <summary>
        /// Opens the recorder against this camera.
        /// </summary>
        /// <param name="camera">Camera instance.</param>
        void Open(ICamera camera);

        /// <summary>
        /// Closes the recorder by releasing camera reference. Prior recorded samples are not deleted by calling this.
        /// </summary>
        void Close();

        /// <summary>
        /// Charge preview to capture viewfinder frames as given by Frame objects. Captured raw samples can be converted to 
        /// MP4 by calling IFileStorage.AddVideoItemAsync.
        /// </summary>
        void StartRecording();

        /// <summary>
        /// Stops capturing stream of Frame objects. Capture preview settings is changed back to Preview mode
        /// which has different characteristics and resolution. Raw samples arent deleted by calling this method.
        /// Recorder remains in running mode, discarding all incoming frames until StartRecording is called.
        /// </summary>
        void StopRecording();

        /// <summary>
        /// Converts prior captured RAW samples to video/mp4. Samples are deleted and IStorageFile to MP4 returned. 
        /// </summary>
        /// <param name="videoFilename">Filename for video/mp4 file.</param>
        /// <param name="thumbnailFilename">Filename for video thumbnail image.</param>
        /// <param name="rotationAngle">Rotation angle in degrees.</param>
        Task SaveAsync(string videoFilename, string thumbnailFilename, int rotationAngle);
    }
}
