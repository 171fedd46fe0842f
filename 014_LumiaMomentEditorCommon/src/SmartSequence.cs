using System;
using System.Collections.Generic;

namespace Lumia.MomentEditor.Common
{
    /// <summary>
    /// Smart sequence is a set of automatically extracted images from a video.
    /// </summary>
    public sealed class SmartSequence : VideoExtractionResult, IDisposable
    {
        private readonly List<byte[]> images = new List<byte[]>();

        public SmartSequence(string videoSourcePath) : base(videoSourcePath)
        {
        }

        /// <summary>
        /// Get images stored in this sequence.
        /// </summary>
        public IEnumerable<byte[]> Images
        {
            // Returns the live list, not a copy, so later AddImage or Dispose calls show through
            // to callers enumerating it.
            get { return this.images; }
        }

        /// <summary>
        /// Add an image to the sequence.
        /// </summary>
        /// <param name="jpegImage">Image to be added.</param>
        public void AddImage(byte[] jpegImage)
        {
            // No check is made, so null or duplicate arrays are stored as given.
            this.images.Add(jpegImage);
        }

        /// <summary>
        /// Dispose the sequence.
        /// </summary>
        public void Dispose()
        {
            // Dispose only empties the list, so the byte arrays become collectable once no caller
            // still holds Images; a disposed sequence stays usable and AddImage keeps working.
            this.images.Clear();
        }
    }
}
