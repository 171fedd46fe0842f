// Stand-in for a file's content properties (Windows.Storage.FileProperties: image date, GPS and video location) and the StorageFile members that reach them, read from and written to the JPEG's EXIF.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage.FileProperties;

namespace Windows.Storage
{
    public sealed partial class StorageFile
    {
        /// <summary>
        /// The MIME type by the file's extension: image/jpeg, image/png, image/gif, video/mp4, and
        /// application/octet-stream for any other.
        /// </summary>
        public string ContentType
        {
            get
            {
                switch (FileType.ToLowerInvariant())
                {
                    case ".jpg":
                    case ".jpeg":
                        return "image/jpeg";
                    case ".png":
                        return "image/png";
                    case ".gif":
                        return "image/gif";
                    case ".mp4":
                        return "video/mp4";
                    default:
                        return "application/octet-stream";
                }
            }
        }

        public StorageItemContentProperties Properties
        {
            get { return new StorageItemContentProperties(this); }
        }
    }
}

namespace Windows.Storage.FileProperties
{
    /// <summary>
    /// The properties kept in the EXIF block of a JPEG file, or of the first frame of a motion-JPEG
    /// video: the date taken and the GPS position.
    /// </summary>
    public sealed class StorageItemContentProperties
    {
        private const string GPS_PREFIX = "System.GPS.";
        private static readonly Dictionary<string, ushort> GpsTags = new Dictionary<string, ushort>
        {
            { "Latitude", ExifBlock.GpsLatitudeTag },
            { "Longitude", ExifBlock.GpsLongitudeTag },
            { "Altitude", ExifBlock.GpsAltitudeTag },
        };
        private static readonly string[] GpsParts = { "Numerator", "Denominator", "Ref" };

        private readonly StorageFile m_file;

        internal StorageItemContentProperties(StorageFile file)
        {
            m_file = file;
        }

        /// <summary>
        /// The GPS position of the video's first frame; both null when the file is no motion-JPEG
        /// stream or its first frame has none.
        /// </summary>
        public IAsyncOperation<VideoProperties> GetVideoPropertiesAsync()
        {
            return Task.Run(() =>
            {
                var exif = ExifBlock.ReadFile(m_file.Path);
                return exif == null
                    ? new VideoProperties(null, null)
                    : new VideoProperties(exif.GetCoordinate(ExifBlock.GpsLatitudeTag), exif.GetCoordinate(ExifBlock.GpsLongitudeTag));
            }).AsAsyncOperation();
        }

        /// <summary>
        /// The picture's date taken: its EXIF DateTimeOriginal as local time, default when it has none.
        /// </summary>
        public IAsyncOperation<ImageProperties> GetImagePropertiesAsync()
        {
            return Task.Run(() =>
            {
                var taken = ExifBlock.ReadFile(m_file.Path)?.GetDate(ExifBlock.ExifIfd, ExifBlock.DateTimeOriginalTag);
                return new ImageProperties(m_file, taken.HasValue ? new DateTimeOffset(DateTime.SpecifyKind(taken.Value, DateTimeKind.Local)) : default(DateTimeOffset));
            }).AsAsyncOperation();
        }

        /// <summary>
        /// The GPS properties System.GPS.Latitude…, Longitude… and Altitude… with Numerator and
        /// Denominator (uint[] of the degree, minute and second rationals; one value for altitude) and
        /// Ref ("N"/"S", "E"/"W"; "0" above and "1" below sea level). Every key asked for is in the
        /// result, null when the file has no such value; a key of any other property throws.
        /// </summary>
        public IAsyncOperation<IDictionary<string, object>> RetrievePropertiesAsync(IEnumerable<string> propertiesToRetrieve)
        {
            var keys = propertiesToRetrieve.ToList();
            return Task.Run(() =>
            {
                var exif = ExifBlock.ReadFile(m_file.Path) ?? new ExifBlock();
                var result = new Dictionary<string, object>();
                foreach (var key in keys)
                {
                    string part;
                    ushort tag = GpsTag(key, out part);
                    uint[] numerators, denominators;
                    exif.GetRationals(ExifBlock.GpsIfd, tag, out numerators, out denominators);
                    var reference = (ushort)(tag - 1);
                    result[key] = part == "Numerator" ? numerators
                        : part == "Denominator" ? denominators
                        : tag == ExifBlock.GpsAltitudeTag ? exif.GetNumber(ExifBlock.GpsIfd, reference)?.ToString()
                        : (object)exif.GetText(ExifBlock.GpsIfd, reference);
                }
                return (IDictionary<string, object>)result;
            }).AsAsyncOperation();
        }

        /// <summary>
        /// Writes the GPS properties (keys and values as RetrievePropertiesAsync gives them) into the
        /// JPEG's EXIF; a null value removes that value. A numerator given without its denominator
        /// pairs with the file's one. A key of any other property, rationals of unequal length or a
        /// reference other than those above throw, and the file is left unchanged.
        /// </summary>
        public IAsyncAction SavePropertiesAsync(IEnumerable<KeyValuePair<string, object>> propertiesToSave)
        {
            var properties = propertiesToSave.ToList();
            return Task.Run(() => ExifBlock.RewriteFile(m_file.Path, exif =>
            {
                var rationals = new Dictionary<ushort, uint[][]>();
                foreach (var property in properties)
                {
                    string part;
                    ushort tag = GpsTag(property.Key, out part);
                    if (part == "Ref")
                    {
                        SetReference(exif, tag, (string)property.Value);
                        continue;
                    }
                    uint[][] rational;
                    if (!rationals.TryGetValue(tag, out rational))
                    {
                        rational = new uint[2][];
                        exif.GetRationals(ExifBlock.GpsIfd, tag, out rational[0], out rational[1]);
                        rationals[tag] = rational;
                    }
                    rational[part == "Numerator" ? 0 : 1] = (uint[])property.Value;
                }
                foreach (var rational in rationals)
                {
                    if (rational.Value[0] == null || rational.Value[1] == null)
                    {
                        exif.Remove(ExifBlock.GpsIfd, rational.Key);
                    }
                    else
                    {
                        exif.SetRationals(ExifBlock.GpsIfd, rational.Key, rational.Value[0], rational.Value[1]);
                    }
                }
            })).AsAsyncAction();
        }

        /// <summary>
        /// The GPS value tag and the part ("Numerator", "Denominator", "Ref") a property key names.
        /// </summary>
        private static ushort GpsTag(string key, out string part)
        {
            ushort tag;
            part = GpsParts.FirstOrDefault(suffix => key.EndsWith(suffix, StringComparison.Ordinal));
            if (part == null || !key.StartsWith(GPS_PREFIX, StringComparison.Ordinal) ||
                !GpsTags.TryGetValue(key.Substring(GPS_PREFIX.Length, key.Length - GPS_PREFIX.Length - part.Length), out tag))
            {
                throw new ArgumentException("The property " + key + " is not kept in this stand-in.", nameof(key));
            }
            return tag;
        }

        private static void SetReference(ExifBlock exif, ushort tag, string value)
        {
            var reference = (ushort)(tag - 1);
            if (value == null)
            {
                exif.Remove(ExifBlock.GpsIfd, reference);
            }
            else if (tag == ExifBlock.GpsAltitudeTag && (value == "0" || value == "1"))
            {
                exif.SetNumber(ExifBlock.GpsIfd, reference, ExifBlock.TypeByte, (uint)(value[0] - '0'));
            }
            else if ((tag == ExifBlock.GpsLatitudeTag && (value == "N" || value == "S")) ||
                     (tag == ExifBlock.GpsLongitudeTag && (value == "E" || value == "W")))
            {
                exif.SetText(ExifBlock.GpsIfd, reference, value);
            }
            else
            {
                throw new ArgumentException("No GPS reference: " + value, nameof(value));
            }
        }
    }

    /// <summary>
    /// A video's location, in degrees (south and west negative).
    /// </summary>
    public sealed class VideoProperties
    {
        internal VideoProperties(double? latitude, double? longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double? Latitude { get; }

        public double? Longitude { get; }
    }

    /// <summary>
    /// A picture's date taken, saved back into its EXIF DateTimeOriginal.
    /// </summary>
    public sealed class ImageProperties
    {
        private readonly StorageFile m_file;

        internal ImageProperties(StorageFile file, DateTimeOffset dateTaken)
        {
            m_file = file;
            DateTaken = dateTaken;
        }

        public DateTimeOffset DateTaken { get; set; }

        /// <summary>
        /// Writes DateTaken, as local time, into the JPEG's EXIF DateTimeOriginal; the default value
        /// removes it.
        /// </summary>
        public IAsyncAction SavePropertiesAsync()
        {
            var taken = DateTaken;
            return Task.Run(() => ExifBlock.RewriteFile(m_file.Path, exif =>
            {
                if (taken == default(DateTimeOffset))
                {
                    exif.Remove(ExifBlock.ExifIfd, ExifBlock.DateTimeOriginalTag);
                }
                else
                {
                    exif.SetDate(ExifBlock.ExifIfd, ExifBlock.DateTimeOriginalTag, taken.LocalDateTime);
                }
            })).AsAsyncAction();
        }
    }
}
