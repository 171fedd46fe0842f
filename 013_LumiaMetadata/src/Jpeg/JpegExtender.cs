using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Lumia.Metadata.Jpeg
{
    /// <summary>
    /// Adds custom APP1 markers, found again by their header, to JPEG data.
    /// </summary>
    public static class JpegExtender
    {
        private const int MAX_MARKER_LENGTH = 0xFFFF;

        /// <summary>
        /// Returns the JPEG with data in APP1 markers whose data starts with header, placed after
        /// the SOI and the leading APPn segments. Data longer than one marker holds is split over
        /// several markers with the same header, in order.
        /// </summary>
        public static byte[] AddCustomMarker(string header, byte[] data, byte[] jpeg)
        {
            var helper = new JpegHelper();
            int index = Marker.MARKER_LENGTH;
            foreach (var marker in helper.GetMarkersFromJpegData(jpeg).Skip(1))
            {
                if (marker.Type < JpegHelper.APP0 || marker.Type > JpegHelper.APP15)
                {
                    break;
                }
                index = marker.End;
            }

            int chunkLength = MAX_MARKER_LENGTH - 2 - Encoding.ASCII.GetByteCount(header);
            using (var output = new MemoryStream())
            {
                output.Write(jpeg, 0, index);
                int offset = 0;
                do
                {
                    var chunk = data.Skip(offset).Take(Math.Min(chunkLength, data.Length - offset)).ToArray();
                    var marker = helper.FormMarker(header, JpegHelper.APP1, chunk);
                    output.Write(marker, 0, marker.Length);
                    offset += chunk.Length;
                }
                while (offset < data.Length);
                output.Write(jpeg, index, jpeg.Length - index);
                return output.ToArray();
            }
        }
    }
}
