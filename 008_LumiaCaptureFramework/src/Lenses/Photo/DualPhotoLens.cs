using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Native.Imaging.Processor;
using Lumia.CaptureFramework.Tasks;
using Windows.Media.Capture;
using Windows.Media.Capture.Core;
using Windows.Media.Devices;
using Windows.Media.Devices.Core;
using Windows.Media.MediaProperties;
using Lumia.TracingLib;
using Lumia.TracingLib.Native;

namespace Lumia.CaptureFramework.Lenses.Photo
{
    public class DualPhotoLens : IDualPhotoLens
    {
        private const string MULTISHOT_XML_FILE = "{2d7e7fd6-2942-4d77-9842-389c3f62b14d}";

        /// <summary>
        /// Raised whenever Dual Photo capturing is about to start.
        /// </summary>
        public event EventHandler CaptureStarting;

        /// <summary>
        /// Raised when Dual Photo (Magic Lens) capturing is actually started.
        /// </summary>
        public event EventHandler CaptureStarted;

        /// <summary>
        /// Raised when Dual Photo (Magic Lens) capturing is stopped.
        /// </summary>
        public event EventHandler CaptureStopped;

        /// <summary>
        /// Raised whenever a frame capture done.
        /// </summary>
        public event EventHandler<Frame> FrameCaptured;

        /// <summary>
        /// Raised whenever a capture confirmation is done.
        /// </summary>
        public event EventHandler<Frame> ThumbnailCaptured;

        /// <summary>
        /// Raised whenever a lowres image is saved.
        /// </summary>
        public event EventHandler LowResImageSaved;

        /// <summary>
        /// Raised whenever the capturing mode is changed between Magic Lens and Smart Compose modes.
        /// </summary>
        public event EventHandler<string> MagicModeChanged;

        /// <summary>
        /// The ICamera associated with the photo sequence
        /// </summary>
        public ICamera Camera { get; set; }

        /// <summary>
        /// Gets or sets capture output resolution.
        /// </summary>
        public Resolution CaptureResolution { get; set; }

        /// <summary>
        /// Gets or sets value indicating if the thumbnail capture is enabled. Default is disabled.
        /// </summary>
        public bool ThumbnailCaptureEnabled { get; set; }

        /// <summary>
        /// Amount of screensize jpegs available in imageprocessor's buffer queue.
        /// </summary>
        public CaptureSlotStatus CaptureSlotStatus
        {
            get
            {
                // Zero for both values is returned when no processor is loaded or the query fails,
                // so callers cannot tell those cases from an empty queue.
                uint available = 0;
                uint max = 0;
                if (m_imageProcessor != null)
                {
                    try
                    {
                        m_imageProcessor.GetBufferStatus(out available, out max);
                    }
                    catch (Exception) {}
                }
                return new CaptureSlotStatus(available, max);
            }
        }

        public Windows.Foundation.Size LowResImageSize { get; set; }

        /// <summary>
        /// Camera roll path to save the image. E.g. "<userdefined>/AppData/Local/Microsoft/Windows/CameraCapture".
        /// If this is not given, the default Camera Roll directory is used ("<userdefined>/Pictures/Camera Roll").
        /// </summary>
        public String CameraRollPath { get; set; }

        /// <summary>
        /// Temporary file name (not full path). E.g. "temp_capture.jpg".
        /// </summary>
        public String TempImageFileName { get; set; }

        /// <summary>
        /// Lowres file name (not full path). E.g. "lowres.jpg".
        /// </summary>
        public String LowResImageFileName { get; set; }
        /// <summary>
        /// Highres file name (not full path). E.g. "fullres.jpg".
        /// </summary>
        public String HighResImageFileName { get; set; }

        /// <summary>
        /// Raw file name (not full path). E.g. "raw.dng".
        /// </summary>
        public String RawImageFileName { get; set; }

        /// <summary>
        /// RichCapture NAR file name (not the full path). "capture.nar"
        /// </summary>
        public String NarFileName { get; set; }

        /// <summary>
        /// Raised whenever number of buffers available changes.
        /// </summary>
        public event EventHandler CaptureSlotStatusChanged;

        /// <summary>
        /// Raised whenever retrieving number of buffers available fails.
        /// </summary>
        public event EventHandler CaptureSlotStatusError;

        public DualPhotoLens(ICamera camera)
        {
            Camera = camera;
            // The camera's native device must be a MediaCapture; any other type throws
            // InvalidCastException here.
            m_mediaCapture = (MediaCapture)Camera.NativeDevice;
        }

        /// <summary>
        /// Initializes photo sequence capturing
        /// </summary>
        /// <returns></returns>
        public async Task InitializeAsync()
        {
            TimestampCollector.Add("DualPhotoLens.InitializeAsync +");
            // Photo primary use is set before the confirmation setup, resolution and sequence
            // preparation that follow.
            m_mediaCapture.VideoDeviceController.PrimaryUse = CaptureUse.Photo;

            // Early version of libmediacapture can cause crash if photo confirmation is enabled
            // here since source stream may not be initialized yet at this point.
            // In later versions of libmediacapture code there is proper wait for source stream before
            // the photo confirmation is enabled, so OK to try to enable photo confirmation here
            if (m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Supported)
            {
                if (ThumbnailCaptureEnabled)
                {
                    // The handler is attached only when confirmation is supported and thumbnails
                    // are enabled before initialization; changing ThumbnailCaptureEnabled later
                    // has no effect.
                    m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Enabled = true;
                    m_mediaCapture.PhotoConfirmationCaptured += MediaCapture_PhotoConfirmationCaptured;
                }
                else
                {
                    m_mediaCapture.VideoDeviceController.PhotoConfirmationControl.Enabled = false;
                }
            }

            // Width and height are cast to uint and reused for both the photo resolution and the
            // sequence encoding, so both always match.
            uint resolutionWidth = (uint)CaptureResolution.Width;
            uint resolutionHeight = (uint)CaptureResolution.Height;
            await Camera.SetPhotoCaptureResolutionAsync(resolutionWidth, resolutionHeight);

            // Setup Barc
            LoadBarc(m_mediaCapture);
            // LoadBarc never throws; it leaves m_imageProcessor null on any failure, so this check
            // is the only signal that loading failed.
            if (m_imageProcessor == null)
            {
                throw new Exception("BARC failed to load");
            }

            // Setup VPS
            await PrepareVpsAsync(m_mediaCapture, resolutionWidth, resolutionHeight);

            TimestampCollector.Add("DualPhotoLens.InitializeAsync -");
        }

        /// <summary>
        /// Starts the capture sequence prepared with the configuration provided
        /// </summary>
        /// <returns></returns>
        public async Task StartCapturingAsync()
        {
            TimestampCollector.Add("DualPhotoLens.StartCapturingAsync +");
            Tracer.Enter("DualPhotoLens.StartCapturingAsync");
            m_ignoreCaptureConfirmations = false;

            // Attach imageprocessor
            CameraOrientation orientation = Camera.Orientation;
            CameraSensorLocation sensorLocation = Camera.Location;
            if (m_imageProcessor != null)
            {
                // File names and paths are read from the properties at every start, so they can be
                // changed between captures.
                m_imageProcConfig.CameraRollPath = CameraRollPath;
                m_imageProcConfig.ZoomInFactor = Camera.Zoom;
                m_imageProcConfig.Orientation = orientation;
                m_imageProcConfig.ScreenSizeJpegTempFileName = TempImageFileName;
                m_imageProcConfig.FileNameLowResJpg = LowResImageFileName;
                m_imageProcConfig.FileNameFullResJpg = HighResImageFileName;
                m_imageProcConfig.FileNameFullResDng = RawImageFileName;
                // The NAR file name is only passed while rich capture is on; turning it off does
                // not clear a name set earlier on the same configuration.
                if (m_isRichCaptureEnabled)
                {
                    m_imageProcConfig.FileNameNar = NarFileName;
                }
                m_imageProcessor.SetImageGenerationOptions(m_imageProcConfig);
            }

            // Subscribers receive DualPhotoLensCaptureStartedEventArgs, carrying the orientation
            // and sensor location read before the sequence starts.
            CaptureStarting?.Invoke(this, new DualPhotoLensCaptureStartedEventArgs { CameraSensorLocation = sensorLocation, Orientation = orientation });

            // Take the multishot
            Tracer.Enter("VariablePhotoSequenceCapture.StartAsync");
            await m_vps.StartAsync();
            Tracer.Exit("VariablePhotoSequenceCapture.StartAsync");
            CaptureStarted?.Invoke(this, null);

            Tracer.Exit("DualPhotoLens.StartCapturingAsync");
            TimestampCollector.Add("DualPhotoLens.StartCapturingAsync -");
        }

        private void VPS_Stopped(VariablePhotoSequenceCapture sender, object args)
        {
            Tracer.Print("VariablePhotoSequenceCapture.Stopped");
            CaptureStopped?.Invoke(this, null);
        }

        /// <summary>
        /// Stops the current capture sequence
        /// </summary>
        public async Task StopCapturingAsync()
        {
            await m_vps.StopAsync();
        }

        // Called whenever number of buffers available changes.
        private void ImageProcessor_NumberOfBuffersChangedEvent(uint available, uint max)
        {
            CaptureSlotStatusChanged?.Invoke(this, null);
        }

        // Called when getting amount of buffers available failed.
        private void ImageProcessor_NumberOfBufferFailedEvent()
        {
            // The flag is checked before each step because Dispose can run on another thread while
            // the buffer-failure callback is in progress; once disposing, no processor is torn
            // down or reloaded.
            if (!m_isDisposing)
            {
                UnloadBarc();
            }

            if (!m_isDisposing)
            {
                // Reloading replaces m_imageProcessor with a new instance and rebuilds
                // m_imageProcConfig with empty file names, so options set in StartCapturingAsync
                // are not carried over until the next start.
                LoadBarc(m_mediaCapture);
            }
        }

        // Called whenever low res jpeg is saved.
        private void ImageProcessor_ScreenSizeImageGeneratedEvent(string path)
        {
            LowResImageSaved?.Invoke(this, null);
        }

        private void MediaCapture_PhotoConfirmationCaptured(MediaCapture sender, PhotoConfirmationCapturedEventArgs e)
        {
            // Ignore events received after all frames have been captured because it is possible
            // that photo confirmation finishes after the whole pipeline is finished. Event can be
            // OK but creates a sample image only after about 2 minutes, so app PM asked to ignore in this case
            if (m_ignoreCaptureConfirmations)
                return;

            // Only the first confirmation after each StartCapturingAsync produces a thumbnail; the
            // flag is reset only when capturing starts again.
            m_ignoreCaptureConfirmations = true;

            if (ThumbnailCaptured != null)
            {
                Frame thumbnail = new Frame();
                thumbnail.Stream = e.Frame;
                // A null frame is still reported, with Stream null and Width and Height left at
                // their defaults.
                if (e.Frame != null)
                {
                    thumbnail.Width = (uint)e.Frame.Width;
                    thumbnail.Height = (uint)e.Frame.Height;
                }
                ThumbnailCaptured(this, thumbnail);
            }
        }

        /// <summary>
        /// Finishes image generation early before the camera is closed
        /// </summary>
        /// <returns></returns>
        public async Task UnloadAsync()
        {
            // Waits for the sequence to finish image generation so the processor is not cut off
            // when the camera closes.
            await m_vps.FinishAsync();
        }

        public void Dispose()
        {
            // Set first so that a buffer-failure callback racing with disposal does not reload the
            // processor.
            m_isDisposing = true;

            // Detaching handlers before dropping references keeps late events from reaching a
            // disposed lens.
            if (m_mediaCapture != null)
            {
                m_mediaCapture.PhotoConfirmationCaptured -= MediaCapture_PhotoConfirmationCaptured;
                m_mediaCapture = null;
            }

            if (m_vps != null)
            {
                m_vps.Stopped -= VPS_Stopped;
                m_vps = null;
            }

            if (m_imageProcessor != null)
            {
                UnloadBarc();
            }

            Camera = null;
        }

        /// <summary>
        /// Set BARC to Rich Capture mode or normal Rewind Mode.
        /// </summary>
        /// <param name="useRichCapture">true if rich capture to be used</param>
        public void SetRichCaptureMode(bool useRichCapture)
        {
            m_isRichCaptureEnabled = useRichCapture;
            // Requires m_mediaCapture, so this must not be called after Dispose.
            if (m_isRichCaptureEnabled)
            {
                // Magic lens force auto = AUTO, so enable rich capture auto
                ImageProcessorUtil.SetRichCaptureMode(m_mediaCapture.VideoDeviceController, RichModePropertyTask.MagicForceModeToDriverValue(MagicLensForceMode.MagicLens_RichModeAuto));
            }
            else
            {
                ImageProcessorUtil.SetRichCaptureMode(m_mediaCapture.VideoDeviceController, RichModePropertyTask.MagicForceModeToDriverValue(MagicLensForceMode.MagicLens_RichModeOff));
            }
        }

        private void LoadBarc(MediaCapture mediaCapture)
        {
            TimestampCollector.Add("DualPhotoLens.LoadBarc +");

            try
            {
                m_imageProcessor = new ImageProcessor();
                m_imageProcessor.NumberOfBuffersChangedEvent += ImageProcessor_NumberOfBuffersChangedEvent;
                m_imageProcessor.NumberOfBufferFailedEvent += ImageProcessor_NumberOfBufferFailedEvent;
                m_imageProcessor.ScreenSizeImageGeneratedEvent += ImageProcessor_ScreenSizeImageGeneratedEvent;
                m_imageProcessor.Load(mediaCapture.VideoDeviceController, MULTISHOT_XML_FILE);
                // The configuration captures orientation, zoom and preview resolution at load
                // time; orientation and zoom are refreshed again at each start.
                m_imageProcConfig = new ImageGenerationConfiguration(
                    LowResImageSize,
                    Camera.Orientation,
                    (double)Camera.Zoom,
                    Camera.PreviewResolution,
                    "",
                    "");
            }
            catch (Exception) // failure throws an internal exception that can't be caught instead of returning meaningful HRESULT
            {
                // UnloadBarc swallows its own errors and always nulls the field, so a partly
                // constructed processor is never left in place.
                UnloadBarc();
            }

            TimestampCollector.Add("DualPhotoLens.LoadBarc -");
        }

        private void UnloadBarc()
        {
            try
            {
                m_imageProcessor.NumberOfBuffersChangedEvent -= ImageProcessor_NumberOfBuffersChangedEvent;
                m_imageProcessor.NumberOfBufferFailedEvent -= ImageProcessor_NumberOfBufferFailedEvent;
                m_imageProcessor.ScreenSizeImageGeneratedEvent -= ImageProcessor_ScreenSizeImageGeneratedEvent;
                m_imageProcessor.Unload();
                m_imageProcessor.Dispose();
            }
            catch (Exception)
            {
            }

            // Runs even when unsubscribing or unloading throws, so callers can rely on a null
            // field after any unload.
            m_imageProcessor = null;
        }

        private async Task PrepareVpsAsync(MediaCapture mediaCapture, uint width, uint height)
        {
            Tracer.Enter("VariablePhotoSequenceCapture.PrepareVpsAsync");
            TimestampCollector.Add("DualPhotoLens.PrepareVpsAsync +");
            // Need to define frame controller for as many frames as the camera API can return for one photo sequence.
            // With Lumia 520, 521, 620, 625, 720, 920 and 925 images this is 3 i.e. high-res normal, high-res long, low-res short (RGB)
            // With Lumia 1020, 1520 images this is 5 i.e. high-res normal, high-res long, low-res short (RGB), low-res long and low-res normal
            mediaCapture.VideoDeviceController.VariablePhotoSequenceController.DesiredFrameControllers.Clear();
            // Three frame controllers, each with photo confirmation enabled, are requested for
            // every sequence.
            for (int i = 0; i < 3; i++)
            {
                FrameController fc = new FrameController();
                fc.PhotoConfirmationEnabled = true;
                mediaCapture.VideoDeviceController.VariablePhotoSequenceController.DesiredFrameControllers.Add(fc);
            }

            try
            {
                // The sequence is prepared for uncompressed NV12 frames at the capture resolution;
                // the lens does not encode JPEGs itself.
                ImageEncodingProperties prop = ImageEncodingProperties.CreateUncompressed(MediaPixelFormat.Nv12);
                prop.Width = width;
                prop.Height = height;

                m_vps = await mediaCapture.PrepareVariablePhotoSequenceCaptureAsync(prop);
            }
            catch (Exception)
            {
                m_vps = null;
                UnloadBarc();
                throw;
            }

            if (m_vps != null)
            {
                m_vps.Stopped += VPS_Stopped;
            }
            TimestampCollector.Add("DualPhotoLens.PrepareVpsAsync -");
            Tracer.Exit("VariablePhotoSequenceCapture.PrepareVpsAsync");
        }

        private MediaCapture m_mediaCapture;
        private VariablePhotoSequenceCapture m_vps;

        // Image processor used to process multishot images
        private ImageProcessor m_imageProcessor;

        // Image Processor Config
        private ImageGenerationConfiguration m_imageProcConfig;

        /// <summary>
        /// Ignore photo confirmation events after all image frames have been captured, because
        /// it causes a crash
        /// </summary>
        private bool m_ignoreCaptureConfirmations;

        /// <summary>
        /// Flag for indicating we want to use RichCapture
        /// </summary>
        private bool m_isRichCaptureEnabled;

        /// <summary>
        /// Flag whether the object is disposed, no more events should fire after true
        /// </summary>
        private volatile bool m_isDisposing;
    }
}
