using System;
using System.Threading.Tasks;
using Lumia.CaptureFramework.Cameras;
using Windows.Foundation;

namespace Lumia.CaptureFramework.Lenses
{
    /// <summary>
    /// Every member here is empty. The constructor ignores its camera argument, so Camera stays
    /// unset. The lifecycle methods complete at once without doing anything, and none of the
    /// declared events is ever raised.
    /// </summary>
    public class BarcPhotoLens : PhotoLens, IBarcPhotoLens
    {
        /// <summary>
        /// An event triggered when the capture state has been updated.
        /// </summary>
        public event EventHandler CaptureSlotStatusChanged;

        /// <summary>
        /// An event triggered when an image has been stored as a temporary file.
        /// </summary>
        public event EventHandler<string> TempImageSaved;

        public Size LowResImageSize { get; set; }

        public string CameraRollPath { get; set; }

        public string TempImageFileName { get; set; }

        public string LowResImageFileName { get; set; }

        public string HighResImageFileName { get; set; }

        public string RawImageFileName { get; set; }

        public string NarFileName { get; set; }

        public CaptureSlotStatus CaptureSlotStatus { get; set; }

        public BarcPhotoLens(ICamera camera)
        {
        }

        public async override Task InitializeAsync()
        {
        }

        public async override Task StartCapturingAsync()
        {
        }

        public async override Task StopCapturingAsync()
        {
        }

        public async override Task UnloadAsync()
        {
        }

        public override void Dispose()
        {
        }

        /// <summary>
        /// The flag passed in is neither stored nor used anywhere.
        /// </summary>
        public void SetRichCaptureMode(bool useRichCapture)
        {
            
        }

    }
}
