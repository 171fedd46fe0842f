using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using AlbumUserControlInterface;
using MetaDataLibrary;

namespace Lumia.CameraApp.Models
{
    /// <summary>
    /// Serves one camera roll photo to the gallery: its bytes or stream, plus sharpening strength
    /// and framed area read once from image metadata and then cached.
    /// </summary>
    public class CameraRollContentSource : IMediaContentSource
    {
        /// <summary>
        /// Files at or above this size are not loaded into memory; GetDataAsync returns null for
        /// them and callers must use the stream instead.
        /// </summary>
        private const ulong MAX_JPEG_DATA_IN_MEMORY = 10 * 1000 * 1000; // (decimal) MB

        private string m_filePath;
        private string m_mimeType;
        private int m_originalWidth;
        private int m_originalHeight;
        private int m_originalOrientation;

        /// <summary>
        /// Starts signalled so data reads run until BlockDataAccess resets it.
        /// </summary>
        private readonly ManualResetEvent m_waitHandle = new ManualResetEvent(true);
        /// <summary>
        /// When true, GetDataAsync always returns null regardless of file size.
        /// </summary>
        private bool m_isLowMem;

        private bool m_hasReadROIAndSharpening;
        private IRegionOfInterest m_roi;
        private int m_sharpening;

        public string MimeType
        {
            get
            {
                return m_mimeType;
            }
        }
        public int OriginalHeight
        {
            get
            {
                return m_originalHeight;
            }
        }
        public int OriginalWidth
        {
            get
            {
                return m_originalWidth;
            }
        }
        public int OriginalOrientation
        {
            get
            {
                return m_originalOrientation;
            }
        }
        public string Uri
        {
            get
            {
                return m_filePath;
            }
        }

        /// <summary>
        /// isLowMem set here is the only way to force stream access for every file.
        /// </summary>
        public CameraRollContentSource(string path, string mimeType, int originalWidth, int originalHeight, int originalOrientation, bool isLowMem = false)
        {
            m_filePath = path;
            m_mimeType = mimeType;
            m_originalWidth = originalWidth;
            m_originalHeight = originalHeight;
            m_originalOrientation = originalOrientation;
            m_isLowMem = isLowMem;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "openResultAsync has to be disposed by the calling party")]
        public IAsyncOperation<IBuffer> GetDataAsync()
        {
            return Task.Run(async () =>
            {
                // Waits without timeout while access is blocked, holding a thread pool thread
                // until UnblockDataAccess is called.
                m_waitHandle.WaitOne();
                var storageFile = await StorageFile.GetFileFromPathAsync(m_filePath);
                var src = await storageFile.GetBasicPropertiesAsync();

                // Null tells the caller to fall back to GetRandomAccessStreamAsync; the size cast
                // below is safe because such files are under 10,000,000 bytes.
                if (!m_isLowMem && src.Size < MAX_JPEG_DATA_IN_MEMORY)
                {
                    using (var openResultAsync = await storageFile.OpenReadAsync())
                    {
                        var data = new Windows.Storage.Streams.Buffer((uint)openResultAsync.Size);
                        var result = await openResultAsync.ReadAsync(data, (uint)openResultAsync.Size, InputStreamOptions.None);
                        return result;
                    }
                }
                else
                {
                    return null;
                }
            }).AsAsyncOperation<IBuffer>();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "openResultAsync has to be disposed by the calling party")]
        public IAsyncOperation<IRandomAccessStream> GetRandomAccessStreamAsync()
        {
            return Task.Run(async () =>
            {
                // Unlike GetDataAsync, this path does not wait on the block handle.
                var storageFile = await StorageFile.GetFileFromPathAsync(m_filePath);
                // openResultAsync has to be disposed in the calling party.
                var openResultAsync = await storageFile.OpenAsync(FileAccessMode.Read);
                return openResultAsync;
            }).AsAsyncOperation<IRandomAccessStream>();
        }

        public IAsyncOperation<int> GetSharpeningStrengthAsync()
        {
            return Task.Run(async () =>
            {
                // Both getters share one metadata read; whichever runs first fills m_sharpening
                // and m_roi for the other.
                await GetROIAndSharpening(m_filePath);
                return m_sharpening;
            }).AsAsyncOperation<int>();
        }

        public IAsyncOperation<IRegionOfInterest> GetFramedAreaAsync()
        {
            return Task.Run(async () =>
            {
                await GetROIAndSharpening(m_filePath);
                return m_roi;
            }).AsAsyncOperation<IRegionOfInterest>();
        }

        /// <summary>
        /// Reset makes later GetDataAsync calls wait; reads already past the wait continue.
        /// </summary>
        public void BlockDataAccess()
        {
            m_waitHandle.Reset();
        }
        public void UnblockDataAccess()
        {
            m_waitHandle.Set();
        }

        private async Task GetROIAndSharpening(string fileName)
        {
            // Only files whose path contains "__highres" carry the metadata; for others the flag
            // stays false, sharpening stays 0 and the region stays null.
            if (!m_hasReadROIAndSharpening && fileName.Contains("__highres"))
            {
                var storageFile = await StorageFile.GetFileFromPathAsync(fileName);
                using (var stream = await storageFile.OpenReadAsync())
                {
                    GetROIAndSharpening(stream.AsStreamForRead());
                }
            }
        }

        private void GetROIAndSharpening(Stream stream)
        {
            // The check-then-set flag is not locked, so concurrent first calls may both parse the
            // file and write the same results.
            if (!m_hasReadROIAndSharpening)
            {
                var metaDataLib = new MetaDataLib();
                metaDataLib.LoadImageAndMetaData(stream);
                int? sharpeningStrength;
                PointOfInterest poi = GetROISharpeningStrength(metaDataLib, out sharpeningStrength);
                // A file without the SharpeningStrength property gets this fixed default instead
                // of 0.
                if (!sharpeningStrength.HasValue)
                {
                    m_sharpening = 50334228;
                }
                else
                {
                    m_sharpening = sharpeningStrength.Value;
                }

                // Without a point of interest the region stays null.
                if (poi != null)
                {
                    var roi = new RegionOfInterest();
                    roi.Angle = (float)GetAngle(poi);
                    roi.Centre = new Point(poi.X, poi.Y);
                    roi.Size = new Size(poi.W, poi.H);
                    m_roi = roi;
                }
                m_hasReadROIAndSharpening = true;
            }
        }

        private PointOfInterest GetROISharpeningStrength(MetaDataLib metaDataLib, out int? sharpeningStrength)
        {
            sharpeningStrength = metaDataLib.GetCustomPropertyInNokiaImagingNameSpace<int?>("SharpeningStrength");
            if (metaDataLib.PoiList.Count == 0)
            {
                return null;
            }
            // Only the first point of interest is used when several exist.
            return metaDataLib.PoiList.ElementAt(0);
        }

        private double GetAngle(PointOfInterest poi)
        {
            string rotation = poi.GetDetail("RotationRad");
            if (!string.IsNullOrEmpty(rotation))
            {
                // Invariant culture keeps a "." decimal separator parsing the same on every phone
                // locale; a malformed value throws.
                return Convert.ToDouble(rotation, CultureInfo.InvariantCulture);
            }
            return 0d;
        }

        private class RegionOfInterest : IRegionOfInterest
        {
            public Point Centre { get; set; }
            public Size Size { get; set; }
            public float Angle { get; set; }
        }
    }
}
