namespace Lumia.Metadata
{
    /// <summary>
    /// Crop region stored with the image; X and Y with Width, Height and Angle describe the region,
    /// and Title is optional.
    /// </summary>
    public class StoredROI
    {
        public string Title { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public float Angle { get; set; }

        public StoredROI(double width, double height, double x, double y, float angle, string title = null)
        {
            this.Width = width;
            this.Height = height;
            this.X = x;
            this.Y = y;
            this.Angle = angle;
            this.Title = title;
        }
    }
}
