// Stand-in for the metadata library: keeps a JPEG's edit fields and points of interest in its XMP packet and builds its EXIF block (camera model, size, orientation, date, GPS).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Lumia.Metadata;
using Windows.Devices.Geolocation;
using Windows.Storage.FileProperties;

namespace MetaDataLibrary
{
    /// <summary>
    /// A JPEG split into its metadata segments (EXIF), the edit fields and points of interest of its
    /// XMP packet, and the image's own segments (every other segment, the scan data and what follows it).
    /// An EXIF block built with CreateBasicExif, SetGPSLocation or SetExifDateTimeTag is stored in place
    /// of the EXIF segments.
    /// </summary>
    public class MetaDataLib
    {
        private const byte MARKER_START = 0xFF;
        private const byte SOI = 0xD8;
        private const byte APP1 = 0xE1;
        private const string XMP_PACKET_BEGIN = "<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>";
        private const string XMP_PACKET_END = "<?xpacket end=\"w\"?>";
        private static readonly byte[] XmpHeader = Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");
        private static readonly XNamespace X = "adobe:ns:meta/";
        private static readonly XNamespace Rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        private static readonly XNamespace Edit = "urn:photo-editor:edit-settings:1.0";
        private static readonly XNamespace Imaging = "urn:camera:imaging-properties:1.0";
        private const string POINTS_OF_INTEREST = "PointsOfInterest";

        private List<byte[]> m_metadataSegments = new List<byte[]>();
        private List<byte[]> m_imageSegments = new List<byte[]>();
        private Dictionary<string, string> m_fields = new Dictionary<string, string>();
        private Dictionary<string, string> m_imagingProperties = new Dictionary<string, string>();
        private Dictionary<string, StoredROI> m_regions = new Dictionary<string, StoredROI>();
        private ExifBlock m_exif;

        public StoredROI CurrentROI { get { return GetRegion("CurrentROI"); } }
        public StoredROI OriginalROI { get { return GetRegion("OriginalROI"); } }
        public StoredROI HighressFileROI { get { return GetRegion("HighressFileROI"); } }
        /// <summary>The regions of interest, an empty list when the loaded JPEG has none.</summary>
        public List<PointOfInterest> PoiList { get; set; } = new List<PointOfInterest>();
        public string Version { get { return GetField("Version"); } }
        public string Effect { get { return GetField("Effect"); } }
        public string AutoFix { get { return GetField("AutoFix"); } }
        public string Filters { get { return GetField("Filters"); } }
        public string Blur { get { return GetField("Blur"); } }
        public string DepthOfField { get { return GetField("DepthOfField"); } }
        public string ColorPop { get { return GetField("ColorPop"); } }
        public string RedEyes { get { return GetField("RedEyes"); } }

        public void AddCurrentROI(StoredROI roi) { m_regions["CurrentROI"] = roi; }
        public void AddOriginalROI(StoredROI roi) { m_regions["OriginalROI"] = roi; }
        public void UpdateHighressFileROI(StoredROI roi) { m_regions["HighressFileROI"] = roi; }
        public void AddVersion(string value) { m_fields["Version"] = value; }
        public void AddEffect(string value) { m_fields["Effect"] = value; }
        public void AddAutoFix(string value) { m_fields["AutoFix"] = value; }
        public void AddFilters(string value) { m_fields["Filters"] = value; }
        public void AddBlur(string value) { m_fields["Blur"] = value; }
        public void AddDepthOfField(string value) { m_fields["DepthOfField"] = value; }
        public void AddColorPop(string value) { m_fields["ColorPop"] = value; }
        public void AddRedEyes(string value) { m_fields["RedEyes"] = value; }

        /// <summary>
        /// Starts a new EXIF block in place of the loaded one: the camera's model (IFD0 Model), the
        /// picture's width and height (Exif PixelXDimension and PixelYDimension) and its EXIF
        /// orientation (1 to 8, IFD0 Orientation); an empty text or 0 leaves that tag out.
        /// </summary>
        public void CreateBasicExif(string cameraModel, int width, int height, int orientation)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentOutOfRangeException(width < 0 ? nameof(width) : nameof(height), "A size is not negative.");
            }
            if (orientation < 0 || orientation > 8)
            {
                throw new ArgumentOutOfRangeException(nameof(orientation), orientation, "An EXIF orientation is 1 to 8.");
            }
            m_exif = new ExifBlock();
            if (!string.IsNullOrEmpty(cameraModel))
            {
                m_exif.SetText(ExifBlock.ImageIfd, ExifBlock.ModelTag, cameraModel);
            }
            if (orientation > 0)
            {
                m_exif.SetNumber(ExifBlock.ImageIfd, ExifBlock.OrientationTag, ExifBlock.TypeShort, (uint)orientation);
            }
            if (width > 0)
            {
                m_exif.SetNumber(ExifBlock.ExifIfd, ExifBlock.PixelXDimensionTag, ExifBlock.TypeLong, (uint)width);
            }
            if (height > 0)
            {
                m_exif.SetNumber(ExifBlock.ExifIfd, ExifBlock.PixelYDimensionTag, ExifBlock.TypeLong, (uint)height);
            }
        }

        /// <summary>
        /// Sets the EXIF GPS latitude and longitude (degree, minute and second rationals with their
        /// N/S and E/W references). A latitude past 90 degrees or a longitude past 180 throws.
        /// </summary>
        public void SetGPSLocation(BasicGeoposition position)
        {
            Exif.SetCoordinate(ExifBlock.GpsLatitudeTag, position.Latitude);
            Exif.SetCoordinate(ExifBlock.GpsLongitudeTag, position.Longitude);
        }

        /// <summary>
        /// Sets the EXIF DateTimeOriginal and DateTime to the time's clock fields ("yyyy:MM:dd HH:mm:ss").
        /// </summary>
        public void SetExifDateTimeTag(DateTime dateTime)
        {
            Exif.SetDate(ExifBlock.ExifIfd, ExifBlock.DateTimeOriginalTag, dateTime);
            Exif.SetDate(ExifBlock.ImageIfd, ExifBlock.DateTimeTag, dateTime);
        }

        /// <summary>
        /// The EXIF block being built: the one CreateBasicExif started, else the loaded JPEG's EXIF
        /// (an empty block when it has none).
        /// </summary>
        private ExifBlock Exif
        {
            get
            {
                if (m_exif == null)
                {
                    m_exif = m_metadataSegments.Count > 0 ? ExifBlock.FromSegment(m_metadataSegments[0]) : new ExifBlock();
                }
                return m_exif;
            }
        }

        /// <summary>
        /// Loads a JPEG with its metadata. Data that is no JPEG, a segment running past the end or
        /// an XMP packet that is no XML throws, and leaves what was loaded before unchanged.
        /// </summary>
        public void LoadImageAndMetaData(byte[] jpeg)
        {
            var metadata = new List<byte[]>();
            var image = new List<byte[]>();
            var fields = new Dictionary<string, string>();
            var imagingProperties = new Dictionary<string, string>();
            var regions = new Dictionary<string, StoredROI>();
            var pois = new List<PointOfInterest>();
            foreach (var segment in ExifBlock.SplitJpeg(jpeg))
            {
                if (HasHeader(segment, XmpHeader))
                {
                    ReadXmp(segment, fields, regions, pois, imagingProperties);
                }
                else if (ExifBlock.IsExifSegment(segment))
                {
                    metadata.Add(segment);
                }
                else
                {
                    image.Add(segment);
                }
            }
            m_metadataSegments = metadata;
            m_exif = null;
            m_imageSegments = image;
            m_fields = fields;
            m_imagingProperties = imagingProperties;
            m_regions = regions;
            PoiList = pois;
        }

        /// <summary>
        /// Loads the JPEG read from the stream's position to its end, as the byte array overload does.
        /// </summary>
        public void LoadImageAndMetaData(Stream jpeg)
        {
            using (var data = new MemoryStream())
            {
                jpeg.CopyTo(data);
                LoadImageAndMetaData(data.ToArray());
            }
        }

        /// <summary>
        /// Takes the pixels of another JPEG (its segments other than EXIF and XMP, and its scan
        /// data); the loaded fields, points of interest, metadata segments and EXIF block are kept.
        /// </summary>
        public void LoadNewImageData(byte[] jpeg)
        {
            m_imageSegments = ExifBlock.SplitJpeg(jpeg).Where(segment => !HasHeader(segment, XmpHeader) && !ExifBlock.IsExifSegment(segment)).ToList();
        }

        /// <summary>
        /// Writes the JPEG: SOI, the EXIF block being built (or else the kept metadata segments), the
        /// XMP packet with the fields, then the image's own segments. With storeEditSettings false the edit fields (regions, points of
        /// interest, version and setting strings) are left out and only the other metadata is kept,
        /// so a copy whose edits are burnt into its pixels does not carry them again: a reframed
        /// region of interest would frame the reframed pixels a second time. Returns true once written.
        /// </summary>
        public bool StoreImageAndMetaData(Stream target, bool storeEditSettings)
        {
            target.WriteByte(MARKER_START);
            target.WriteByte(SOI);
            foreach (var segment in m_exif != null ? new List<byte[]> { m_exif.ToSegment() } : m_metadataSegments)
            {
                target.Write(segment, 0, segment.Length);
            }
            if (storeEditSettings && (m_fields.Count > 0 || m_regions.Count > 0 || (PoiList != null && PoiList.Count > 0)))
            {
                var xmp = WriteXmp();
                target.Write(xmp, 0, xmp.Length);
            }
            foreach (var segment in m_imageSegments)
            {
                target.Write(segment, 0, segment.Length);
            }
            return true;
        }

        /// <summary>
        /// A property that the camera's imaging wrote into the XMP packet of the loaded JPEG, in its
        /// own namespace; the type's default when the JPEG has none.
        /// </summary>
        public T GetCustomPropertyInNokiaImagingNameSpace<T>(string name)
        {
            string value;
            if (!m_imagingProperties.TryGetValue(name, out value))
            {
                return default(T);
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private string GetField(string name)
        {
            string value;
            return m_fields.TryGetValue(name, out value) ? value : null;
        }

        private StoredROI GetRegion(string name)
        {
            StoredROI value;
            return m_regions.TryGetValue(name, out value) ? value : null;
        }

        private static bool HasHeader(byte[] segment, byte[] header)
        {
            return segment[1] == APP1 && segment.Length >= 4 + header.Length &&
                   segment.Skip(4).Take(header.Length).SequenceEqual(header);
        }

        private static void ReadXmp(byte[] segment, Dictionary<string, string> fields, Dictionary<string, StoredROI> regions,
                                    List<PointOfInterest> pois, Dictionary<string, string> imagingProperties)
        {
            int start = 4 + XmpHeader.Length;
            var packet = XDocument.Parse(Encoding.UTF8.GetString(segment, start, segment.Length - start));
            foreach (var element in packet.Descendants(Rdf + "Description").Elements().Where(e => e.Name.Namespace == Imaging))
            {
                imagingProperties[element.Name.LocalName] = element.Value;
            }
            foreach (var element in packet.Descendants(Rdf + "Description").Elements().Where(e => e.Name.Namespace == Edit))
            {
                if (element.Name.LocalName == POINTS_OF_INTEREST)
                {
                    pois.AddRange(Items(element).Select(ReadPointOfInterest));
                }
                else if (element.HasElements)
                {
                    regions[element.Name.LocalName] = new StoredROI(
                        ReadNumber(element, "Width"), ReadNumber(element, "Height"),
                        ReadNumber(element, "X"), ReadNumber(element, "Y"),
                        (float)ReadNumber(element, "Angle"), (string)element.Element(Edit + "Title"));
                }
                else
                {
                    fields[element.Name.LocalName] = element.Value;
                }
            }
        }

        /// <summary>The rdf:li items of a list element's rdf:Seq.</summary>
        private static IEnumerable<XElement> Items(XElement list)
        {
            return list.Elements(Rdf + "Seq").Elements(Rdf + "li");
        }

        private static PointOfInterest ReadPointOfInterest(XElement item)
        {
            var poi = new PointOfInterest((string)item.Element(Edit + "Title"),
                ReadNumber(item, "X"), ReadNumber(item, "Y"), ReadNumber(item, "W"), ReadNumber(item, "H"));
            foreach (var detail in item.Elements(Edit + "Details").SelectMany(Items))
            {
                poi.SetDetail((string)detail.Element(Edit + "Key"), (string)detail.Element(Edit + "Value"));
            }
            return poi;
        }

        private static double ReadNumber(XElement region, string name)
        {
            return double.Parse((string)region.Element(Edit + name), CultureInfo.InvariantCulture);
        }

        /// <summary>An rdf:Seq holding each item's elements in an rdf:li of its own.</summary>
        private static XElement Seq(IEnumerable<object[]> items)
        {
            return new XElement(Rdf + "Seq", items.Select(item =>
                new XElement(Rdf + "li", new XAttribute(Rdf + "parseType", "Resource"), item)));
        }

        private static object[] WritePointOfInterest(PointOfInterest poi)
        {
            var details = poi.Details.Select(detail => new object[]
            {
                new XElement(Edit + "Key", detail.Key),
                detail.Value == null ? null : new XElement(Edit + "Value", detail.Value)
            }).ToList();
            return new object[]
            {
                poi.Title == null ? null : new XElement(Edit + "Title", poi.Title),
                new XElement(Edit + "X", poi.X.ToString("R", CultureInfo.InvariantCulture)),
                new XElement(Edit + "Y", poi.Y.ToString("R", CultureInfo.InvariantCulture)),
                new XElement(Edit + "W", poi.W.ToString("R", CultureInfo.InvariantCulture)),
                new XElement(Edit + "H", poi.H.ToString("R", CultureInfo.InvariantCulture)),
                details.Count == 0 ? null : new XElement(Edit + "Details", Seq(details))
            };
        }

        private byte[] WriteXmp()
        {
            var description = new XElement(Rdf + "Description",
                new XAttribute(Rdf + "about", ""),
                new XAttribute(XNamespace.Xmlns + "edit", Edit));
            foreach (var region in m_regions.Where(r => r.Value != null))
            {
                var roi = region.Value;
                description.Add(new XElement(Edit + region.Key,
                    new XAttribute(Rdf + "parseType", "Resource"),
                    new XElement(Edit + "Width", roi.Width.ToString("R", CultureInfo.InvariantCulture)),
                    new XElement(Edit + "Height", roi.Height.ToString("R", CultureInfo.InvariantCulture)),
                    new XElement(Edit + "X", roi.X.ToString("R", CultureInfo.InvariantCulture)),
                    new XElement(Edit + "Y", roi.Y.ToString("R", CultureInfo.InvariantCulture)),
                    new XElement(Edit + "Angle", roi.Angle.ToString("R", CultureInfo.InvariantCulture)),
                    roi.Title == null ? null : new XElement(Edit + "Title", roi.Title)));
            }
            if (PoiList != null && PoiList.Count > 0)
            {
                description.Add(new XElement(Edit + POINTS_OF_INTEREST, Seq(PoiList.Select(WritePointOfInterest))));
            }
            foreach (var field in m_fields)
            {
                description.Add(new XElement(Edit + field.Key, field.Value));
            }
            var xmpmeta = new XElement(X + "xmpmeta",
                new XAttribute(XNamespace.Xmlns + "x", X),
                new XElement(Rdf + "RDF", new XAttribute(XNamespace.Xmlns + "rdf", Rdf), description));
            var packet = Encoding.UTF8.GetBytes(XMP_PACKET_BEGIN + xmpmeta.ToString(SaveOptions.DisableFormatting) + XMP_PACKET_END);

            int length = 2 + XmpHeader.Length + packet.Length;
            var segment = new byte[2 + length];
            segment[0] = MARKER_START;
            segment[1] = APP1;
            segment[2] = (byte)(length >> 8);
            segment[3] = (byte)length;
            XmpHeader.CopyTo(segment, 4);
            packet.CopyTo(segment, 4 + XmpHeader.Length);
            return segment;
        }
    }
}
