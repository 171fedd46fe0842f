namespace Lumia.CameraApp.LensViewModels
{
    /// <summary>
    /// Lens type.
    /// </summary>
    public enum LensType
    {
        /// <summary>
        /// Photo and Video lenses.
        /// </summary>
        Photo,
        Video
    }
}
