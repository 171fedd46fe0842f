/*
 * Holds one shared, in-memory set of captured frames loaded from a NAR container. Along with the
 * frames it keeps the container's use case, optional rich-settings XML bytes, and the regions of
 * interest read from a companion high-resolution JPEG. InitiateFromNar clears the previous state
 * and then fills the frame list, use case and settings. ReadRoisAsync must run after it, because
 * it finds the high-resolution file through the JpegPath that InitiateFromNar sets. GetRoiRect
 * then turns the selected region into a clamped rectangle, and Release empties everything except
 * UseCase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Lumia.Imaging;
using Lumia.MagicEdit.Utils;
using Lumia.NAR;
using Windows.Storage;
using MetaDataLibrary;
using Lumia.TracingLib;

namespace Lumia.MagicEdit.Models
{
    public class ImageProvider : IImageProvider
    {
        /// <summary>
        /// Created on first access to Instance and shared from then on; Release clears its contents
        /// but keeps the object.
        /// </summary>
        private static ImageProvider instance;

        /// <summary>
        /// Each frame's bytes paired with its type, kept in the order they were added; indexes used
        /// by GetImage and GetImageType refer to this order.
        /// </summary>
        private List<Tuple<byte[], ImageType>> images = new List<Tuple<byte[], ImageType>>();

        /// <summary>
        /// The region chosen by GetCurrentRoi out of rois, or null when none was read; GetRoiRect
        /// falls back to the full frame when it is null.
        /// </summary>
        private PointOfInterest roi;

        List<PointOfInterest> rois = new List<PointOfInterest>();

        private byte[] settingsData;

        /// <summary>
        /// Use-case names as stored in the NAR container, matched exactly before the general enum
        /// parse in NarUseCaseToMagicUseCase.
        /// </summary>
        private const string UseCaseLowLight = "MultiFrame_LowLight";
        private const string UseCaseGoodLight = "MultiFrame_GoodLight";
        private const string UseCaseHdr = "MultiFrame_HDR";
        private const string UseCaseFnF = "MultiFrame_FnF";

        private const string RichSettingsFileName = "richsettings.xml";
        /// <summary>
        /// Region titles that decide which region is current: a reframed one wins over the original
        /// one.
        /// </summary>
        private const string ReframedROITitle = "LumiaReframedROI";
        private const string OriginalROITitle = "LumiaOriginalROI";

        public static ImageProvider Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ImageProvider();
                }

                return instance;
            }
        }

        public string NarPath { get; private set; }

        public string JpegPath { get; private set; }

        public bool IsReframed { get; private set; }

        public MagicUseCase UseCase { get; set; }

        public int Count
        {
            get { return images.Count; }
        }

        public void InitiateFromNar(string pathToNar)
        {
            // Clears frames, regions and settings from any earlier capture, so a container without
            // a settings file leaves GetSettings returning null instead of old data.
            Release();

            NarPath = pathToNar;
            // Sibling JPEG with the same base name, for example "x/shot.nar" becomes "x/shot.jpg";
            // ReadRoisAsync builds on this path.
            JpegPath = Path.ChangeExtension(pathToNar, "jpg");

            NarReader reader = new NarReader();

            try
            {
                reader.Open(NarPath);

                UseCase = NarUseCaseToMagicUseCase(reader.UseCase);

                foreach (NarReader.Image narImage in reader.LoadImagesEx())
                {
                    AddImage(narImage.Data, PropertiesToImageType(narImage.Properties));
                }

                if (reader.ContainsDataFile(RichSettingsFileName))
                {
                    // Pairs file names with file contents by position, so it relies on both lists
                    // coming back in the same order; the name match ignores case.
                    settingsData = reader.DataFileFilenames.Zip(reader.LoadDataFiles(), (name, data) => new Tuple<string, byte[]>(name, data)).First(t => t.Item1.Equals(RichSettingsFileName, StringComparison.OrdinalIgnoreCase)).Item2;
                }
            }
            finally
            {
                // Runs even when opening or loading throws; the exception still reaches the
                // caller, and any frames added before it stay in the list.
                reader.Close();
            }
        }

        public void AddImage(byte[] data, ImageType type = ImageType.Unknown)
        {
            images.Add(new Tuple<byte[], ImageType>(data, type));
        }

        public void AddImages(IEnumerable<byte[]> data)
        {
            foreach (byte[] d in data)
            {
                AddImage(d);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
        /// </summary>
        public byte[] GetImage(int index)
        {
            return images[index].Item1;
        }

        public ImageType GetImageType(int index)
        {
            return images[index].Item2;
        }

        public IEnumerable<byte[]> GetImages()
        {
            // Lazy projection over the live list: enumerating it sees frames added later, and
            // adding a frame during enumeration makes the enumeration throw.
            return images.Select(t => t.Item1);
        }


        public IEnumerable<Tuple<byte[], ImageType>> GetImagesAndTypes()
        {
            // Returns the internal list itself rather than a snapshot.
            return images;
        }

        public byte[] GetSettings()
        {
            return settingsData;
        }

        public async Task ReadRoisAsync()
        {
            string highresPath = FileUtils.HighResPath(JpegPath);
            // Resetting first means that a missing high-resolution file, or one without regions,
            // leaves no region from an earlier read.
            roi = null;
            rois.Clear();
            IsReframed = false;
            if (await FileUtils.FileExists(highresPath))
            {
                StorageFile highresFile = await StorageFile.GetFileFromPathAsync(highresPath);
                var el = new MetaDataLib();
                using (Stream stream = await highresFile.OpenStreamForReadAsync())
                {
                    el.LoadImageAndMetaData(stream);
                    if (el.PoiList != null && el.PoiList.Count > 0)
                    {
                        foreach (PointOfInterest rio in el.PoiList)
                        {
                            // Stores copies so the list does not depend on the metadata object
                            // that goes out of scope here.
                            rois.Add(CopyRoi(rio));
                        }

                        roi = GetCurrentRoi(rois);
                        // True for any chosen title other than the original one, including a
                        // fallback to the first region with some other title.
                        IsReframed = roi.Title != OriginalROITitle;
                    }
                }
            }
        }

        public Windows.Foundation.Rect GetRoiRect()
        {
            if (roi == null)
            {
                return new Windows.Foundation.Rect(0, 0, 1, 1);
            }

            // Treats X as a centre and clamps the left edge into 0..1-W; for example X=0.9, W=0.4
            // gives 0.7, which is clamped to 0.6 so the box ends at 1.
            double x = Math.Min(Math.Max(roi.X - (0.5 * roi.W), 0), 1 - roi.W);
            double y = Math.Min(Math.Max(roi.Y - (0.5 * roi.H), 0), 1 - roi.H);

            return new Windows.Foundation.Rect(x, y, roi.W, roi.H);
        }

        public IEnumerable<PointOfInterest> GetRois()
        {
            return rois;
        }

        public void Release()
        {
            images.Clear();
            roi = null;
            rois.Clear();
            IsReframed = false;
            JpegPath = null;
            NarPath = null;
            settingsData = null;
        }

        private static MagicUseCase NarUseCaseToMagicUseCase(string useCase)
        {
            MagicUseCase magicType;
            switch (useCase)
            {
                case UseCaseLowLight: return MagicUseCase.LowLight;
                case UseCaseGoodLight: return MagicUseCase.GoodLight;
                case UseCaseHdr: return MagicUseCase.Hdr;
                case UseCaseFnF: return MagicUseCase.FlashNoFlash;
            }

            try
            {
                // Name match is case-sensitive; a null string raises ArgumentNullException, which
                // derives from ArgumentException and so also yields Unknown.
                magicType = (MagicUseCase)Enum.Parse(typeof(MagicUseCase), useCase);
            }
            catch (ArgumentException)
            {
                magicType = MagicUseCase.Unknown;
            }

            return magicType;
        }

        private static ImageType PropertiesToImageType(string property)
        {
            try
            {
                // Falls back to Unknown for a null or unrecognised property string in the same
                // way.
                return (ImageType)Enum.Parse(typeof(ImageType), property);
            }
            catch (ArgumentException)
            {
                return ImageType.Unknown;
            }
        }

        private static PointOfInterest CopyRoi(PointOfInterest roi)
        {
            // Copies the title, position, size and every detail key into a new object.
            PointOfInterest copy = new PointOfInterest(roi.Title, roi.X, roi.Y, roi.W, roi.H);
            foreach (var detail in roi.Details)
            {
                copy.SetDetail(detail.Key, detail.Value);
            }

            return copy;
        }

        private static PointOfInterest GetCurrentRoi(List<PointOfInterest> rois)
        {
            // Prefers the reframed region, then the original one, then whichever region comes
            // first; returns null for a null or empty list.
            if (rois != null && rois.Count > 0)
            {
                PointOfInterest poi = rois.FirstOrDefault(item => item.Title == ReframedROITitle);
                if (poi == null)
                {
                    poi = rois.FirstOrDefault(item => item.Title == OriginalROITitle);
                    if (poi == null)
                    {
                        poi = rois[0];
                    }
                }

                return poi;
            }

            return null;
        }
    }
}
