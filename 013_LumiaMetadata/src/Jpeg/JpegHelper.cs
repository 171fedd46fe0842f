using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Lumia.Metadata.Interface;

namespace Lumia.Metadata.Jpeg
{
    /// <summary>
    /// Finds and builds the markers of JPEG data held in memory; headers and names are ASCII.
    /// </summary>
    public class JpegHelper : IJpegHelper
    {
        private const byte MARKER_START = 0xFF;
        private const byte TEM = 0x01;
        private const byte RST0 = 0xD0;
        private const byte RST7 = 0xD7;
        private const byte SOI = 0xD8;
        private const byte EOI = 0xD9;
        private const byte SOS = 0xDA;
        internal const byte APP0 = 0xE0;
        internal const byte APP1 = 0xE1;
        internal const byte APP15 = 0xEF;

        /// <summary>
        /// Whether the stream starts with a JPEG SOI; reads from position 0 and puts the position
        /// back.
        /// </summary>
        public static bool IsValidJpegStream(Stream stream)
        {
            long position = stream.Position;
            stream.Position = 0;
            bool valid = stream.ReadByte() == MARKER_START && stream.ReadByte() == SOI;
            stream.Position = position;
            return valid;
        }

        /// <summary>
        /// The first APP1 marker of the list whose data starts with header, or null.
        /// </summary>
        public Marker FindMatchingApp1Marker(string header, List<Marker> markerList, byte[] data)
        {
            return markerList.FirstOrDefault(marker => IsApp1WithHeader(marker, header, data));
        }

        internal static bool IsApp1WithHeader(Marker marker, string header, byte[] data)
        {
            var bytes = Encoding.ASCII.GetBytes(header);
            return marker.Type == APP1 && marker.DataLength >= bytes.Length &&
                   data.Skip(marker.DataIndex).Take(bytes.Length).SequenceEqual(bytes);
        }

        /// <summary>
        /// The marker starting at or after index, or null when there is none or its length field is
        /// cut off.
        /// </summary>
        public Marker ParseNextMarker(byte[] data, int index)
        {
            int start = GetStartOfMarkerIndex(data, index);
            if (start < 0)
            {
                return null;
            }

            byte type = data[start + 1];
            int length = 0;
            if (type != SOI && type != EOI && type != TEM && (type < RST0 || type > RST7))
            {
                if (start + 3 >= data.Length)
                {
                    return null;
                }
                length = data[start + 2] << 8 | data[start + 3];
            }
            return new Marker(type, start, length);
        }

        /// <summary>
        /// The markers from the SOI up to and including the SOS (the scan data after it is not
        /// parsed) or the EOI.
        /// </summary>
        public List<Marker> GetMarkersFromJpegData(byte[] data)
        {
            var markers = new List<Marker>();
            var marker = ParseNextMarker(data, 0);
            while (marker != null)
            {
                markers.Add(marker);
                if (marker.Type == SOS || marker.Type == EOI)
                {
                    break;
                }
                marker = ParseNextMarker(data, marker.End);
            }
            return markers;
        }

        /// <summary>
        /// A marker with code value whose data is the name's bytes followed by data.
        /// </summary>
        public byte[] FormMarker(string name, byte value, byte[] data)
        {
            var nameBytes = Encoding.ASCII.GetBytes(name);
            int length = 2 + nameBytes.Length + data.Length;
            var marker = new byte[Marker.MARKER_LENGTH + length];
            marker[0] = MARKER_START;
            marker[1] = value;
            marker[2] = (byte)(length >> 8);
            marker[3] = (byte)length;
            nameBytes.CopyTo(marker, 4);
            data.CopyTo(marker, 4 + nameBytes.Length);
            return marker;
        }

        /// <summary>
        /// The index of the first 0xFF at or after index that starts a marker (one not followed by
        /// a stuffed zero or another 0xFF), or -1.
        /// </summary>
        public int GetStartOfMarkerIndex(byte[] data, int index)
        {
            for (int i = index; i + 1 < data.Length; i++)
            {
                if (data[i] == MARKER_START && data[i + 1] != 0 && data[i + 1] != MARKER_START)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
