// Part of the Windows Runtime stand-in: a JPEG's EXIF block (APP1 "Exif"), read and written by the file properties and by the metadata library stand-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Windows.Storage.FileProperties
{
    /// <summary>
    /// The entries of a JPEG's EXIF block: the image IFD (IFD0), the Exif IFD and the GPS IFD. Each
    /// entry keeps its type, count and value bytes, little-endian. It is read in either byte order
    /// and written little-endian; the thumbnail IFD (IFD1) and the interoperability IFD are not kept.
    /// </summary>
    internal sealed class ExifBlock
    {
        public const int ImageIfd = 0;
        public const int ExifIfd = 1;
        public const int GpsIfd = 2;
        public const ushort ModelTag = 0x0110;
        public const ushort OrientationTag = 0x0112;
        public const ushort DateTimeTag = 0x0132;
        public const ushort DateTimeOriginalTag = 0x9003;
        public const ushort PixelXDimensionTag = 0xA002;
        public const ushort PixelYDimensionTag = 0xA003;
        /// <summary>GPS tags; each reference tag is the one before its value's tag.</summary>
        public const ushort GpsLatitudeTag = 2;
        public const ushort GpsLongitudeTag = 4;
        public const ushort GpsAltitudeTag = 6;
        public const byte TypeByte = 1;
        public const byte TypeAscii = 2;
        public const byte TypeShort = 3;
        public const byte TypeLong = 4;
        public const byte TypeRational = 5;
        private const byte TypeUndefined = 7;
        private const ushort ExifPointerTag = 0x8769;
        private const ushort GpsPointerTag = 0x8825;
        private const ushort InteropPointerTag = 0xA005;
        private const ushort ExifVersionTag = 0x9000;
        private const ushort GpsVersionTag = 0;
        private const string DATE_FORMAT = "yyyy:MM:dd HH:mm:ss";
        private static readonly byte[] ExifHeader = Encoding.ASCII.GetBytes("Exif\0\0");
        /// <summary>Bytes of one value of each TIFF type (1 to 12), and the width of the numbers in it.</summary>
        private static readonly int[] TypeSizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };
        private static readonly int[] NumberSizes = { 0, 1, 1, 2, 4, 4, 1, 1, 2, 4, 4, 4, 8 };

        private readonly SortedDictionary<ushort, Entry>[] m_ifds =
            { new SortedDictionary<ushort, Entry>(), new SortedDictionary<ushort, Entry>(), new SortedDictionary<ushort, Entry>() };

        private sealed class Entry
        {
            public ushort Type;
            public uint Count;
            public byte[] Value;
        }

        /// <summary>
        /// The segments of a JPEG after its SOI, each with its marker; the last one runs from the SOS
        /// (or EOI) to the end of the data. Data that is no JPEG or a segment running past the end throws.
        /// </summary>
        public static List<byte[]> SplitJpeg(byte[] jpeg)
        {
            if (jpeg.Length < 2 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
            {
                throw new InvalidDataException("No JPEG data.");
            }
            var segments = new List<byte[]>();
            int index = 2;
            while (index < jpeg.Length)
            {
                if (index + 3 >= jpeg.Length || jpeg[index] != 0xFF)
                {
                    throw new InvalidDataException("No JPEG marker at " + index + ".");
                }
                int length = jpeg[index + 1] == 0xDA || jpeg[index + 1] == 0xD9
                    ? jpeg.Length - index
                    : 2 + (jpeg[index + 2] << 8 | jpeg[index + 3]);
                if (index + length > jpeg.Length)
                {
                    throw new InvalidDataException("The JPEG segment at " + index + " runs past the end.");
                }
                segments.Add(jpeg.AsSpan(index, length).ToArray());
                index += length;
            }
            return segments;
        }

        /// <summary>
        /// Whether the segment (with its marker) is an APP1 segment holding EXIF.
        /// </summary>
        public static bool IsExifSegment(byte[] segment)
        {
            return segment.Length >= 4 + ExifHeader.Length && segment[1] == 0xE1 &&
                   segment.AsSpan(4, ExifHeader.Length).SequenceEqual(ExifHeader);
        }

        /// <summary>
        /// The EXIF block of the JPEG at the start of the file (a motion-JPEG stream's first frame):
        /// its first EXIF segment before the scan, an empty block when it has none, and null when the
        /// file is no JPEG. Only the segments before the scan are read.
        /// </summary>
        public static ExifBlock ReadFile(string path)
        {
            using (var file = File.OpenRead(path))
            {
                var header = new byte[4];
                if (file.ReadAtLeast(header.AsSpan(0, 2), 2, false) < 2 || header[0] != 0xFF || header[1] != 0xD8)
                {
                    return null;
                }
                while (file.ReadAtLeast(header, 4, false) == 4 && header[0] == 0xFF && header[1] != 0xDA && header[1] != 0xD9)
                {
                    var segment = new byte[2 + Math.Max(2, header[2] << 8 | header[3])];
                    header.CopyTo(segment, 0);
                    if (file.ReadAtLeast(segment.AsSpan(4), segment.Length - 4, false) < segment.Length - 4)
                    {
                        break;
                    }
                    if (IsExifSegment(segment))
                    {
                        return FromSegment(segment);
                    }
                }
                return new ExifBlock();
            }
        }

        /// <summary>
        /// Reads the JPEG file, lets the action change its EXIF block (an empty one when it has none)
        /// and writes the file again with the block first after the SOI, in place of its EXIF segments.
        /// </summary>
        public static void RewriteFile(string path, Action<ExifBlock> change)
        {
            var segments = SplitJpeg(File.ReadAllBytes(path));
            var exif = segments.Where(IsExifSegment).Select(FromSegment).FirstOrDefault() ?? new ExifBlock();
            change(exif);
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                file.WriteByte(0xFF);
                file.WriteByte(0xD8);
                file.Write(exif.ToSegment());
                foreach (var segment in segments.Where(segment => !IsExifSegment(segment)))
                {
                    file.Write(segment);
                }
            }
        }

        /// <summary>
        /// The block of an EXIF segment (with its marker). A TIFF structure that is broken throws.
        /// </summary>
        public static ExifBlock FromSegment(byte[] segment)
        {
            var exif = new ExifBlock();
            int tiff = 4 + ExifHeader.Length;
            bool little;
            if (segment.Length >= tiff + 8 && segment[tiff] == 'I' && segment[tiff + 1] == 'I')
            {
                little = true;
            }
            else if (segment.Length >= tiff + 8 && segment[tiff] == 'M' && segment[tiff + 1] == 'M')
            {
                little = false;
            }
            else
            {
                throw new InvalidDataException("The EXIF segment has no TIFF header.");
            }
            Func<long, int, uint> read = (offset, size) =>
            {
                if (offset < 0 || tiff + offset + size > segment.Length)
                {
                    throw new InvalidDataException("The EXIF data at " + offset + " runs past the segment.");
                }
                uint value = 0;
                for (int i = 0; i < size; i++)
                {
                    value |= (uint)segment[tiff + offset + (little ? i : size - 1 - i)] << (8 * i);
                }
                return value;
            };
            if (read(2, 2) != 42)
            {
                throw new InvalidDataException("The EXIF segment's TIFF header is wrong.");
            }
            exif.ReadIfd(ImageIfd, read(4, 4), read, little, segment, tiff);
            return exif;
        }

        private void ReadIfd(int ifd, uint offset, Func<long, int, uint> read, bool little, byte[] segment, int tiff)
        {
            uint count = read(offset, 2);
            for (uint i = 0; i < count; i++)
            {
                long entry = offset + 2 + 12 * i;
                var tag = (ushort)read(entry, 2);
                var type = (ushort)read(entry + 2, 2);
                uint number = read(entry + 4, 4);
                if (ifd == ImageIfd && (tag == ExifPointerTag || tag == GpsPointerTag))
                {
                    ReadIfd(tag == ExifPointerTag ? ExifIfd : GpsIfd, read(entry + 8, 4), read, little, segment, tiff);
                    continue;
                }
                if (type == 0 || type >= TypeSizes.Length || tag == ExifPointerTag || tag == GpsPointerTag || tag == InteropPointerTag)
                {
                    continue;
                }
                long length = (long)TypeSizes[type] * number;
                long at = length <= 4 ? entry + 8 : read(entry + 8, 4);
                if (tiff + at + length > segment.Length)
                {
                    throw new InvalidDataException("The EXIF entry " + tag + " runs past the segment.");
                }
                var value = segment.AsSpan(tiff + (int)at, (int)length).ToArray();
                for (int n = 0; !little && n < value.Length; n += NumberSizes[type])
                {
                    Array.Reverse(value, n, NumberSizes[type]);
                }
                m_ifds[ifd][tag] = new Entry { Type = type, Count = number, Value = value };
            }
        }

        /// <summary>
        /// The APP1 segment (with its marker): "Exif\0\0", a little-endian TIFF header, IFD0 with the
        /// pointers to the Exif and GPS IFDs that have entries, then those IFDs. The Exif IFD gets
        /// version 0230 and the GPS IFD version 2.3.0.0 when they have none.
        /// </summary>
        public byte[] ToSegment()
        {
            var ifds = m_ifds.Select(ifd => new SortedDictionary<ushort, Entry>(ifd)).ToArray();
            if (ifds[ExifIfd].Count > 0 && !ifds[ExifIfd].ContainsKey(ExifVersionTag))
            {
                ifds[ExifIfd][ExifVersionTag] = new Entry { Type = TypeUndefined, Count = 4, Value = Encoding.ASCII.GetBytes("0230") };
            }
            if (ifds[GpsIfd].Count > 0 && !ifds[GpsIfd].ContainsKey(GpsVersionTag))
            {
                ifds[GpsIfd][GpsVersionTag] = new Entry { Type = TypeByte, Count = 4, Value = new byte[] { 2, 3, 0, 0 } };
            }
            ushort[] pointers = { 0, ExifPointerTag, GpsPointerTag };
            for (int ifd = ExifIfd; ifd <= GpsIfd; ifd++)
            {
                if (ifds[ifd].Count > 0)
                {
                    ifds[ImageIfd][pointers[ifd]] = Long(0);
                }
            }
            uint offset = 8;
            var offsets = new uint[ifds.Length];
            for (int ifd = 0; ifd < ifds.Length; ifd++)
            {
                offsets[ifd] = offset;
                offset += ifd == ImageIfd || ifds[ifd].Count > 0 ? IfdSize(ifds[ifd]) : 0;
            }
            for (int ifd = ExifIfd; ifd <= GpsIfd; ifd++)
            {
                if (ifds[ifd].Count > 0)
                {
                    ifds[ImageIfd][pointers[ifd]] = Long(offsets[ifd]);
                }
            }
            int length = 2 + ExifHeader.Length + (int)offset;
            if (length > 0xFFFF)
            {
                throw new InvalidDataException("The EXIF block does not fit in one segment.");
            }
            using (var data = new MemoryStream())
            using (var writer = new BinaryWriter(data))
            {
                writer.Write(new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length });
                writer.Write(ExifHeader);
                writer.Write(Encoding.ASCII.GetBytes("II"));
                writer.Write((ushort)42);
                writer.Write(8u);
                for (int ifd = 0; ifd < ifds.Length; ifd++)
                {
                    if (ifd == ImageIfd || ifds[ifd].Count > 0)
                    {
                        WriteIfd(writer, ifds[ifd], offsets[ifd]);
                    }
                }
                return data.ToArray();
            }
        }

        private static uint IfdSize(SortedDictionary<ushort, Entry> ifd)
        {
            return (uint)(6 + 12 * ifd.Count + ifd.Values.Where(entry => entry.Value.Length > 4).Sum(entry => entry.Value.Length + entry.Value.Length % 2));
        }

        /// <summary>
        /// Writes the IFD at its offset: its entries, no next IFD, then the values longer than four
        /// bytes, each at an even offset.
        /// </summary>
        private static void WriteIfd(BinaryWriter writer, SortedDictionary<ushort, Entry> ifd, uint offset)
        {
            writer.Write((ushort)ifd.Count);
            uint data = offset + 6 + 12 * (uint)ifd.Count;
            foreach (var entry in ifd)
            {
                writer.Write(entry.Key);
                writer.Write(entry.Value.Type);
                writer.Write(entry.Value.Count);
                if (entry.Value.Value.Length <= 4)
                {
                    writer.Write(entry.Value.Value);
                    writer.Write(new byte[4 - entry.Value.Value.Length]);
                }
                else
                {
                    writer.Write(data);
                    data += (uint)(entry.Value.Value.Length + entry.Value.Value.Length % 2);
                }
            }
            writer.Write(0u);
            foreach (var entry in ifd.Values.Where(entry => entry.Value.Length > 4))
            {
                writer.Write(entry.Value);
                writer.Write(new byte[entry.Value.Length % 2]);
            }
        }

        private static Entry Long(uint value)
        {
            return new Entry { Type = TypeLong, Count = 1, Value = BitConverter.GetBytes(value) };
        }

        public void Remove(int ifd, ushort tag)
        {
            m_ifds[ifd].Remove(tag);
        }

        /// <summary>
        /// An ASCII entry's text up to its first NUL; null when the entry is absent or no text.
        /// </summary>
        public string GetText(int ifd, ushort tag)
        {
            Entry entry;
            if (!m_ifds[ifd].TryGetValue(tag, out entry) || entry.Type != TypeAscii)
            {
                return null;
            }
            return Encoding.ASCII.GetString(entry.Value).Split('\0')[0];
        }

        /// <summary>
        /// Writes the text as an ASCII entry ending in NUL; null removes the entry.
        /// </summary>
        public void SetText(int ifd, ushort tag, string value)
        {
            if (value == null)
            {
                Remove(ifd, tag);
                return;
            }
            var text = Encoding.ASCII.GetBytes(value + "\0");
            m_ifds[ifd][tag] = new Entry { Type = TypeAscii, Count = (uint)text.Length, Value = text };
        }

        /// <summary>
        /// The first value of a BYTE, SHORT or LONG entry; null when the entry is absent or of
        /// another type.
        /// </summary>
        public uint? GetNumber(int ifd, ushort tag)
        {
            Entry entry;
            if (!m_ifds[ifd].TryGetValue(tag, out entry) || entry.Count == 0 ||
                (entry.Type != TypeByte && entry.Type != TypeShort && entry.Type != TypeLong))
            {
                return null;
            }
            return entry.Type == TypeByte ? entry.Value[0] : entry.Type == TypeShort ? BitConverter.ToUInt16(entry.Value, 0) : BitConverter.ToUInt32(entry.Value, 0);
        }

        /// <summary>
        /// Writes one value as a BYTE, SHORT or LONG entry.
        /// </summary>
        public void SetNumber(int ifd, ushort tag, byte type, uint value)
        {
            var bytes = BitConverter.GetBytes(value).Take(TypeSizes[type]).ToArray();
            m_ifds[ifd][tag] = new Entry { Type = type, Count = 1, Value = bytes };
        }

        /// <summary>
        /// A RATIONAL entry's numerators and denominators; false when it is absent or of another type.
        /// </summary>
        public bool GetRationals(int ifd, ushort tag, out uint[] numerators, out uint[] denominators)
        {
            Entry entry;
            numerators = null;
            denominators = null;
            if (!m_ifds[ifd].TryGetValue(tag, out entry) || entry.Type != TypeRational)
            {
                return false;
            }
            numerators = new uint[entry.Count];
            denominators = new uint[entry.Count];
            for (int i = 0; i < entry.Count; i++)
            {
                numerators[i] = BitConverter.ToUInt32(entry.Value, 8 * i);
                denominators[i] = BitConverter.ToUInt32(entry.Value, 8 * i + 4);
            }
            return true;
        }

        /// <summary>
        /// Writes a RATIONAL entry; both arrays must have the same, non-zero length.
        /// </summary>
        public void SetRationals(int ifd, ushort tag, uint[] numerators, uint[] denominators)
        {
            if (numerators.Length == 0 || numerators.Length != denominators.Length)
            {
                throw new ArgumentException("A rational needs as many denominators as numerators, at least one.");
            }
            var value = new byte[8 * numerators.Length];
            for (int i = 0; i < numerators.Length; i++)
            {
                BitConverter.GetBytes(numerators[i]).CopyTo(value, 8 * i);
                BitConverter.GetBytes(denominators[i]).CopyTo(value, 8 * i + 4);
            }
            m_ifds[ifd][tag] = new Entry { Type = TypeRational, Count = (uint)numerators.Length, Value = value };
        }

        /// <summary>
        /// A date entry ("yyyy:MM:dd HH:mm:ss") as an unspecified-kind clock time; null when absent
        /// or unreadable.
        /// </summary>
        public DateTime? GetDate(int ifd, ushort tag)
        {
            DateTime value;
            return DateTime.TryParseExact(GetText(ifd, tag), DATE_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out value)
                ? value : (DateTime?)null;
        }

        /// <summary>
        /// Writes the clock fields of the time as a date entry ("yyyy:MM:dd HH:mm:ss").
        /// </summary>
        public void SetDate(int ifd, ushort tag, DateTime value)
        {
            SetText(ifd, tag, value.ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// GPS latitude or longitude in degrees (south and west negative) from its degree, minute and
        /// second rationals and its reference; null when either is absent or unreadable.
        /// </summary>
        public double? GetCoordinate(ushort tag)
        {
            uint[] numerators, denominators;
            string reference = GetText(GpsIfd, (ushort)(tag - 1));
            string negative = tag == GpsLatitudeTag ? "S" : "W";
            if (!GetRationals(GpsIfd, tag, out numerators, out denominators) || numerators.Length > 3 ||
                denominators.Contains(0u) || (reference != negative && reference != (tag == GpsLatitudeTag ? "N" : "E")))
            {
                return null;
            }
            double degrees = 0;
            for (int i = 0; i < numerators.Length; i++)
            {
                degrees += (double)numerators[i] / denominators[i] / Math.Pow(60, i);
            }
            return reference == negative ? -degrees : degrees;
        }

        /// <summary>
        /// Writes GPS latitude or longitude in degrees (south and west negative) as its reference and
        /// whole degrees, whole minutes and seconds in thousandths.
        /// </summary>
        public void SetCoordinate(ushort tag, double degrees)
        {
            double limit = tag == GpsLatitudeTag ? 90 : 180;
            if (!(Math.Abs(degrees) <= limit))
            {
                throw new ArgumentOutOfRangeException(nameof(degrees), degrees, "Not a " + (tag == GpsLatitudeTag ? "latitude" : "longitude") + ".");
            }
            var milliseconds = (long)Math.Round(Math.Abs(degrees) * 3600000);
            SetRationals(GpsIfd, tag,
                new[] { (uint)(milliseconds / 3600000), (uint)(milliseconds / 60000 % 60), (uint)(milliseconds % 60000) },
                new uint[] { 1, 1, 1000 });
            SetText(GpsIfd, (ushort)(tag - 1), tag == GpsLatitudeTag ? (degrees < 0 ? "S" : "N") : (degrees < 0 ? "W" : "E"));
        }
    }
}
