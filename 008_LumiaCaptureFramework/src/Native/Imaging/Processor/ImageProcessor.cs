using System;
using System.Collections.Generic;
using System.IO;
using Lumia.CaptureFramework.Cameras;
using Lumia.CaptureFramework.Native.Helpers;
using Lumia.NAR;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.Capture.Core;
using Windows.Media.Devices;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Lumia.CaptureFramework.Native.Imaging.Processor
{
    /// <summary>
    /// Makes the files of a rich capture from the NV12 frames of the camera's variable photo
    /// sequence. Loaded with a camera controller, it takes the frames of each sequence (it sets itself
    /// as the controller's frame consumer under the multishot id) and, once the last one is in, writes
    /// in the configuration's folder:
    /// - the screen-size JPEG, then raises ScreenSizeImageGeneratedEvent: while the rest is made it is
    ///   the temporary file (ScreenSizeJpegTempFileName, when given), reported as being processed, and
    ///   at the end it becomes the cover (FileNameLowResJpg);
    /// - the full-resolution JPEG of the first frame (FileNameFullResJpg);
    /// - the archive of all frames as JPEGs (FileNameNar), unless the driver's rich capture mode is off;
    ///   its use case is the mode's, and for auto, low light when the first frame is dark.
    /// The images are cropped to the zoom and turned by the orientation. No raw (DNG) file is written.
    /// It has one buffer: one capture is processed at a time.
    /// </summary>
    public sealed class ImageProcessor : IImageProcessor, IDisposable
    {
        private const uint BUFFER_COUNT = 1;
        private const int LOW_LIGHT_LUMA = 64;

        private static readonly List<ImageProcessor> s_loaded = new List<ImageProcessor>();
        private static readonly List<string> s_processing = new List<string>();

        private readonly List<CapturedFrame> m_frames = new List<CapturedFrame>();
        private readonly TypedEventHandler<VariablePhotoSequenceCapture, VariablePhotoCapturedEventArgs> m_frameConsumer;
        private VideoDeviceController m_controller;
        private string m_frameConsumerId;
        private ImageGenerationConfiguration m_configuration;
        private uint m_available = BUFFER_COUNT;

        public event NumberOfBuffersChangedHandler NumberOfBuffersChangedEvent;

#pragma warning disable CS0067
        public event NumberOfBufferFailedHandler NumberOfBufferFailedEvent;
#pragma warning restore CS0067

        public event ScreenSizeImageGeneratedHandler ScreenSizeImageGeneratedEvent;

        public event ProcessingImagesListChangedHandler ProcessingImagesListChangedEvent;

        public ImageProcessor()
        {
            m_frameConsumer = OnFrameCaptured;
        }

        /// <summary>
        /// Starts reporting the captures being processed, first those being processed now.
        /// </summary>
        public void Load()
        {
            string list;
            lock (s_loaded)
            {
                if (!s_loaded.Contains(this))
                {
                    s_loaded.Add(this);
                }
                list = string.Join(";", s_processing);
            }
            ProcessingImagesListChangedEvent?.Invoke(list);
        }

        /// <summary>
        /// Also takes the frames of the variable photo sequences of the controller's camera.
        /// </summary>
        public void Load(VideoDeviceController controller, string multishotXmlId)
        {
            Load();
            m_controller = controller;
            m_frameConsumerId = multishotXmlId;
            controller.SetDeviceProperty(multishotXmlId, m_frameConsumer);
        }

        public void Unload()
        {
            lock (s_loaded)
            {
                s_loaded.Remove(this);
            }
            if (m_controller != null)
            {
                m_controller.SetDeviceProperty(m_frameConsumerId, null);
                m_controller = null;
            }
        }

        public void Dispose()
        {
            Unload();
        }

        public void GetBufferStatus(out uint available, out uint max)
        {
            available = m_available;
            max = BUFFER_COUNT;
        }

        /// <summary>
        /// Used for the captures that start from now on.
        /// </summary>
        public void SetImageGenerationOptions(ImageGenerationConfiguration configuration)
        {
            m_configuration = configuration;
        }

        private void OnFrameCaptured(VariablePhotoSequenceCapture sender, VariablePhotoCapturedEventArgs args)
        {
            VideoDeviceController controller = m_controller;
            List<CapturedFrame> frames;
            lock (m_frames)
            {
                m_frames.Add(args.Frame);
                if (controller == null || m_frames.Count < Math.Max(1, controller.VariablePhotoSequenceController.DesiredFrameControllers.Count))
                {
                    return;
                }
                frames = new List<CapturedFrame>(m_frames);
                m_frames.Clear();
            }

            Generate(frames, m_configuration, ImageProcessorUtil.GetRichCaptureMode(controller));
        }

        private void Generate(List<CapturedFrame> frames, ImageGenerationConfiguration configuration, uint richCaptureMode)
        {
            string folder = string.IsNullOrEmpty(configuration.CameraRollPath) ? KnownFolders.CameraRoll.Path : configuration.CameraRollPath;
            Directory.CreateDirectory(folder);
            SetAvailable(0);

            var images = new List<Image>();
            foreach (CapturedFrame frame in frames)
            {
                images.Add(Image.FromNv12(ReadAll(frame), frame.Width, frame.Height).Zoom(configuration.ZoomInFactor).Turn(configuration.Orientation));
            }

            string cover = FilePath(folder, configuration.FileNameLowResJpg);
            string screenSize = FilePath(folder, configuration.ScreenSizeJpegTempFileName) ?? cover;
            if (cover != null)
            {
                File.WriteAllBytes(screenSize, images[0].FitInto(configuration.LowResImageSize).ToJpeg());
                SetProcessing(screenSize, true);
                ScreenSizeImageGeneratedEvent?.Invoke(screenSize);
            }

            string highRes = FilePath(folder, configuration.FileNameFullResJpg);
            if (highRes != null)
            {
                File.WriteAllBytes(highRes, images[0].ToJpeg());
            }

            string nar = FilePath(folder, configuration.FileNameNar);
            if (nar != null && richCaptureMode != CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeOff)
            {
                var writer = new NarWriter { UseCase = UseCase(richCaptureMode, images[0]) };
                writer.Open(nar);
                for (int i = 0; i < images.Count; i++)
                {
                    writer.AddImage(images[i].ToJpeg(), i);
                }
                writer.Close();
            }

            if (cover != null)
            {
                if (screenSize != cover)
                {
                    File.Move(screenSize, cover, true);
                }
                SetProcessing(screenSize, false);
            }
            SetAvailable(BUFFER_COUNT);
        }

        private static string FilePath(string folder, string name)
        {
            return string.IsNullOrEmpty(name) ? null : Path.Combine(folder, name);
        }

        private static string UseCase(uint richCaptureMode, Image first)
        {
            switch (richCaptureMode)
            {
                case CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeHDR:
                    return "MultiFrame_HDR";
                case CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeFnF:
                    return "MultiFrame_FnF";
                case CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeLowLight:
                    return "MultiFrame_LowLight";
                case CustomPropertyHelper.Nokia3ABracketing_EMultiframeModeGoodLight:
                    return "MultiFrame_GoodLight";
                default:
                    return first.MeanLuma() < LOW_LIGHT_LUMA ? "MultiFrame_LowLight" : "MultiFrame_GoodLight";
            }
        }

        private void SetAvailable(uint available)
        {
            m_available = available;
            NumberOfBuffersChangedEvent?.Invoke(available, BUFFER_COUNT);
        }

        /// <summary>
        /// Tells every loaded processor the list of covers being made.
        /// </summary>
        private static void SetProcessing(string cover, bool processing)
        {
            string list;
            List<ImageProcessor> loaded;
            lock (s_loaded)
            {
                if (processing)
                {
                    s_processing.Add(cover);
                }
                else
                {
                    s_processing.Remove(cover);
                }
                list = string.Join(";", s_processing);
                loaded = new List<ImageProcessor>(s_loaded);
            }

            foreach (ImageProcessor processor in loaded)
            {
                processor.ProcessingImagesListChangedEvent?.Invoke(list);
            }
        }

        private static byte[] ReadAll(IRandomAccessStream stream)
        {
            var data = new byte[stream.Size];
            using (var reader = new DataReader(stream.GetInputStreamAt(0)))
            {
                reader.LoadAsync((uint)stream.Size).AsTask().GetAwaiter().GetResult();
                reader.ReadBytes(data);
            }
            return data;
        }

        /// <summary>
        /// BGRA pixels, row by row.
        /// </summary>
        private sealed class Image
        {
            private readonly byte[] m_pixels;
            private readonly int m_width;
            private readonly int m_height;

            private Image(byte[] pixels, int width, int height)
            {
                m_pixels = pixels;
                m_width = width;
                m_height = height;
            }

            /// <summary>
            /// NV12 (a luma plane, then U and V interleaved at half resolution) to BGRA, BT.601.
            /// </summary>
            public static Image FromNv12(byte[] nv12, uint width, uint height)
            {
                int w = (int)width, h = (int)height, chromaStride = (w + 1) / 2 * 2;
                var pixels = new byte[w * h * 4];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int uv = w * h + y / 2 * chromaStride + x / 2 * 2;
                        int c = 298 * (nv12[y * w + x] - 16), d = nv12[uv] - 128, e = nv12[uv + 1] - 128;
                        int i = (y * w + x) * 4;
                        pixels[i] = Clip((c + 516 * d + 128) >> 8);
                        pixels[i + 1] = Clip((c - 100 * d - 208 * e + 128) >> 8);
                        pixels[i + 2] = Clip((c + 409 * e + 128) >> 8);
                        pixels[i + 3] = 255;
                    }
                }
                return new Image(pixels, w, h);
            }

            /// <summary>
            /// Keeps the middle 1/zoom of each side; a zoom of 1 or less keeps all.
            /// </summary>
            public Image Zoom(double zoom)
            {
                if (zoom <= 1)
                {
                    return this;
                }
                int width = Math.Max(1, (int)(m_width / zoom)), height = Math.Max(1, (int)(m_height / zoom));
                return Sample(width, height, (x, y) => ((m_height - height) / 2 + y) * m_width + (m_width - width) / 2 + x);
            }

            public Image Turn(CameraOrientation orientation)
            {
                switch (orientation)
                {
                    case CameraOrientation.Clockwise90:
                        return Sample(m_height, m_width, (x, y) => (m_height - 1 - x) * m_width + y);
                    case CameraOrientation.Clockwise180:
                        return Sample(m_width, m_height, (x, y) => (m_height - 1 - y) * m_width + m_width - 1 - x);
                    case CameraOrientation.Clockwise270:
                        return Sample(m_height, m_width, (x, y) => x * m_width + m_width - 1 - y);
                    default:
                        return this;
                }
            }

            /// <summary>
            /// Scaled down, keeping its shape, to fit the box; an empty or zero box, or a box it
            /// already fits, keeps it as it is.
            /// </summary>
            public Image FitInto(Size box)
            {
                if (box.IsEmpty || box.Width < 1 || box.Height < 1 || (m_width <= box.Width && m_height <= box.Height))
                {
                    return this;
                }
                double scale = Math.Min(box.Width / m_width, box.Height / m_height);
                int width = Math.Max(1, (int)(m_width * scale)), height = Math.Max(1, (int)(m_height * scale));
                return Sample(width, height, (x, y) => (int)((long)y * m_height / height) * m_width + (int)((long)x * m_width / width));
            }

            public double MeanLuma()
            {
                long sum = 0;
                for (int i = 0; i < m_pixels.Length; i += 4)
                {
                    sum += (29 * m_pixels[i] + 150 * m_pixels[i + 1] + 77 * m_pixels[i + 2]) >> 8;
                }
                return (double)sum / (m_width * m_height);
            }

            public byte[] ToJpeg()
            {
                using (var stream = new InMemoryRandomAccessStream())
                {
                    BitmapEncoder encoder = BitmapEncoder.CreateAsync(BitmapEncoder.JpegEncoderId, stream).AsTask().GetAwaiter().GetResult();
                    encoder.SetPixelData(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Ignore, (uint)m_width, (uint)m_height, 96, 96, m_pixels);
                    encoder.FlushAsync().AsTask().GetAwaiter().GetResult();
                    return ReadAll(stream);
                }
            }

            /// <summary>
            /// A new image whose pixel (x, y) is the pixel of this one at the index source gives.
            /// </summary>
            private Image Sample(int width, int height, Func<int, int, int> source)
            {
                var pixels = new byte[width * height * 4];
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Array.Copy(m_pixels, source(x, y) * 4, pixels, (y * width + x) * 4, 4);
                    }
                }
                return new Image(pixels, width, height);
            }

            private static byte Clip(int value)
            {
                return (byte)Math.Max(0, Math.Min(255, value));
            }
        }
    }
}
