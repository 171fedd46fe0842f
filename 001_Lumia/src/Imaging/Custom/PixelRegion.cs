using System;
using Windows.Foundation;

namespace Lumia.Imaging.Custom
{
    /// <summary> Allows accessing on a sub-area of an image as an editable pixel array. </summary>
    public class PixelRegion
    {
        private Rect m_bounds;

        internal PixelRegion(uint[] imagePixels)
        {
            ImagePixels = imagePixels;
            Pitch = 0;
            ImageSize = new Size();
            Bounds = new Rect();
        }

        internal PixelRegion(uint[] imagePixels, int pitch, Size imageSize, Rect bounds)
        {
            // Sizes are truncated to int first, so a width of 0.5 counts as zero and is rejected.
            if ((int)imageSize.Width <= 0 || (int)imageSize.Height <= 0)
            {
                throw new ArgumentOutOfRangeException("imageSize", "The image size must be positive and non-zero.");
            }

            if (pitch < (int)imageSize.Width)
            {
                throw new ArgumentOutOfRangeException("pitch", "The pitch must be equal to or greater than the image width.");
            }

            // Bounds Right and Bottom are exclusive edges; for a 100x50 image a rect at 90 wide 10
            // fits, but 90 wide 11 does not.
            if ((int)bounds.Left < 0 || (int)bounds.Right > (int)imageSize.Width || (int)bounds.Top < 0 || (int)bounds.Bottom > (int)imageSize.Height)
            {
                throw new ArgumentOutOfRangeException("bounds", "The bounds must fit inside the image area.");
            }

            ImagePixels = imagePixels;
            Pitch = pitch;
            ImageSize = imageSize;
            Bounds = bounds;

            // StartIndex is the array index of the region's top-left pixel; Left 3, Top 2 and
            // Pitch 100 give 203.
            StartIndex = (int)m_bounds.Left + (int)m_bounds.Top * Pitch;
        }
        
        public delegate void ProcessRowAction(int startIndex, int width, Point startPosition);

        public delegate void ProcessRowWithSourceAction(int sourceStartIndex, int targetStartIndex, int width, Point startPosition);
        
        public Rect Bounds 
        { 
            get 
            {
                return m_bounds;
            } 

            internal set 
            {
                m_bounds = value;
            } 
        }
        
        public uint[] ImagePixels { get; private set; }
        
        public Size ImageSize { get; internal set; }
        
        public int StartIndex { get; internal set; }
        
        public int Pitch { get; internal set; }

        /// <summary> Enumerates through the pixel region row by row. </summary>
        /// <param name="rowAction"> The row action to be invoked. </param>
        public void ForEachRow(ProcessRowAction rowAction)
        {
            var startPosition = new Point(m_bounds.X, m_bounds.Y);
            var startIndex = StartIndex;
            // Row actions receive an index into ImagePixels and must stay within width elements of
            // it.
            var width = (int)m_bounds.Width;

            // Process all rows...
            for (int rowIndex = (int)m_bounds.Top, limit = (int)m_bounds.Bottom; rowIndex < limit; rowIndex++)
            {
                rowAction(startIndex, width, startPosition);
                // Pitch is in pixels, not bytes, because ImagePixels is a uint array holding one
                // pixel per element.
                startIndex += Pitch;
                startPosition.Y++;
            }
        }

        /// <summary> Enumerates through the pixel region row by row. </summary>
        /// <param name="sourcePixelRegion"> The pixel region acting as a pixel source. </param>
        /// <param name="rowAction"> The row action to be invoked. </param>
        public void ForEachRow(PixelRegion sourcePixelRegion, ProcessRowWithSourceAction rowAction)
        {
            // The row count and width come from this region only; the source must have at least as
            // many rows, or its indexes pass its array end.
            var startPosition = new Point(m_bounds.X, m_bounds.Y);
            var sourceStartIndex = sourcePixelRegion.StartIndex;
            var targetStartIndex = StartIndex;
            var width = (int)m_bounds.Width;

            // Process all rows...
            for (int rowIndex = (int)m_bounds.Top, limit = (int)m_bounds.Bottom; rowIndex < limit; rowIndex++)
            {
                rowAction(sourceStartIndex, targetStartIndex, width, startPosition);
                // Each region advances by its own pitch, so source and target may have different
                // row strides.
                sourceStartIndex += sourcePixelRegion.Pitch;
                targetStartIndex += Pitch;
                startPosition.Y++;
            }
        }
    }
}
