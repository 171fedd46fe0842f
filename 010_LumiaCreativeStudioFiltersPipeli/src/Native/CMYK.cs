namespace Lumia.CreativeStudio.ImagingSDK.Extensions.Native
{
    /// <summary>
    /// How much a selective colour change adds to or takes from each ink, in percent (-100 to 100).
    /// </summary>
    public struct CMYK
    {
        public double Cyan { get; set; }

        public double Yellow { get; set; }

        /// <summary>
        /// Black.
        /// </summary>
        public double Key { get; set; }
    }
}
