// Stand-in for the edit-detection library: marks a JPEG with what was done to it and reads the mark.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Lumia.JpegEditDetectionLibrary
{
    /// <summary>
    /// What was done to a picture before it was saved; the value is written into the mark.
    /// </summary>
    public enum ActionCodes
    {
        None,
        Original,
        Reframed,
        Edited
    }

    /// <summary>
    /// The mark is an APP11 segment holding the action code and a hash of the scan data (from the
    /// SOS to the end); a hash that no longer matches means the pixels were changed after marking.
    /// </summary>
    public static class JpegEditDetection
    {
        public enum EditDetectionResult
        {
            Failed,
            OriginalUnedited,
            ReFrame,
            Edited
        }

        private const byte APP0 = 0xE0;
        private const byte APP15 = 0xEF;
        private const byte MARK_MARKER = 0xEB;
        private const int HASH_LENGTH = 8;
        private static readonly byte[] MarkHeader = Encoding.ASCII.GetBytes("EditMark\0");

        /// <summary>
        /// Returns the JPEG with a mark for code after its leading APPn segments, replacing any
        /// earlier mark. Data that is no JPEG throws ArgumentException.
        /// </summary>
        public static byte[] AddEditDetectionCode(byte[] jpeg, ActionCodes code)
        {
            int scan;
            var segments = ReadSegments(jpeg, out scan);
            if (segments == null)
            {
                throw new ArgumentException("No JPEG data.", "jpeg");
            }

            var mark = new List<byte> { 0xFF, MARK_MARKER, 0, (byte)(2 + MarkHeader.Length + 1 + HASH_LENGTH) };
            mark.AddRange(MarkHeader);
            mark.Add((byte)code);
            mark.AddRange(Hash(jpeg, scan));

            var output = new List<byte>(jpeg.Length + mark.Count) { jpeg[0], jpeg[1] };
            bool marked = false;
            foreach (var segment in segments.Where(s => !IsMark(jpeg, s)))
            {
                if (!marked && (jpeg[segment.Item1 + 1] < APP0 || jpeg[segment.Item1 + 1] > APP15))
                {
                    output.AddRange(mark);
                    marked = true;
                }
                output.AddRange(jpeg.Skip(segment.Item1).Take(segment.Item2));
            }
            if (!marked)
            {
                output.AddRange(mark);
            }
            output.AddRange(jpeg.Skip(scan));
            return output.ToArray();
        }

        /// <summary>
        /// Reads the stream to its end. Failed when it is no JPEG or has no mark.
        /// </summary>
        public static EditDetectionResult Detect(Stream stream)
        {
            byte[] jpeg;
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                jpeg = buffer.ToArray();
            }

            int scan;
            var segments = ReadSegments(jpeg, out scan);
            var mark = segments == null ? null : segments.FirstOrDefault(s => IsMark(jpeg, s));
            if (mark == null)
            {
                return EditDetectionResult.Failed;
            }
            int codeIndex = mark.Item1 + 4 + MarkHeader.Length;
            if (!jpeg.Skip(codeIndex + 1).Take(HASH_LENGTH).SequenceEqual(Hash(jpeg, scan)))
            {
                return EditDetectionResult.Edited;
            }
            switch ((ActionCodes)jpeg[codeIndex])
            {
                case ActionCodes.Original:
                    return EditDetectionResult.OriginalUnedited;
                case ActionCodes.Reframed:
                    return EditDetectionResult.ReFrame;
                default:
                    return EditDetectionResult.Edited;
            }
        }

        /// <summary>
        /// The (start, length) of each segment between the SOI and the SOS (or EOI), whose index is
        /// returned in scan; null when the data is no JPEG or a segment runs past the end.
        /// </summary>
        private static List<Tuple<int, int>> ReadSegments(byte[] jpeg, out int scan)
        {
            scan = 0;
            if (jpeg.Length < 2 || jpeg[0] != 0xFF || jpeg[1] != 0xD8)
            {
                return null;
            }
            var segments = new List<Tuple<int, int>>();
            int index = 2;
            while (index + 3 < jpeg.Length && jpeg[index] == 0xFF && jpeg[index + 1] != 0xDA && jpeg[index + 1] != 0xD9)
            {
                int length = 2 + (jpeg[index + 2] << 8 | jpeg[index + 3]);
                if (index + length > jpeg.Length)
                {
                    return null;
                }
                segments.Add(Tuple.Create(index, length));
                index += length;
            }
            scan = index;
            return segments;
        }

        private static bool IsMark(byte[] jpeg, Tuple<int, int> segment)
        {
            return jpeg[segment.Item1 + 1] == MARK_MARKER && segment.Item2 == 4 + MarkHeader.Length + 1 + HASH_LENGTH &&
                   jpeg.Skip(segment.Item1 + 4).Take(MarkHeader.Length).SequenceEqual(MarkHeader);
        }

        private static byte[] Hash(byte[] jpeg, int scan)
        {
            return SHA256.HashData(jpeg.AsSpan(scan)).Take(HASH_LENGTH).ToArray();
        }
    }
}
