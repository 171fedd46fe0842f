namespace Lumia.CaptureFramework.Lenses
{
    using Lumia.CaptureFramework.Cameras;
    using Lumia.CaptureFramework.Lenses.Photo;
    using Lumia.CaptureFramework.Lenses.Video;

    /// <summary>
    /// Lens factory that can provide all different lenses to CaptureFramework.
    /// </summary>
    public class LensFactory : ILensFactory
    {
        /// <summary>
        /// Creates a implementation of a <see cref="IPhotoLens"/> that interface provides lens instance
        /// that is optimized for best quality.
        /// </summary>
        /// <param name="camera"><see cref="ICamera"/> object that defines camera instance that will be used
        /// with new photo lens.</param>
        /// <returns>Implementation of the <see cref="IPhotoLens"/> that can capture high quality images.</returns>
        public IPhotoLens CreateQualityPhotoLens(ICamera camera)
        {
            return new QualityPhotoLens(camera);
        }

        /// <summary>
        /// Creates a implementation of a <see cref="IPhotoLens"/> that interface provides lens instance
        /// that is optimized for speed.
        /// </summary>
        /// <param name="camera"><see cref="ICamera"/> object that defines camera instance that will be used
        /// with new photo lens.</param>
        /// <returns>Implementation of the <see cref="IPhotoLens"/> that can capture images quickly.</returns>
        public IPhotoLens CreateQuickPhotoLens(ICamera camera)
        {
            return new QuickPhotoLens(camera);
        }

        /// <summary>
        /// Creates a implementation of a <see cref="IPhotoLens"/> that interface provides lens instance
        /// that captures bursts of images.
        /// </summary>
        /// <param name="camera"><see cref="ICamera"/> object that defines camera instance that will be used
        /// with new photo lens.</param>
        /// <returns>Implementation of the <see cref="IPhotoLens"/> that can capture bursts of images.</returns>
        public IPhotoLens CreateBurstLens(ICamera camera)
        {
            return new BurstLens(camera);
        }

        /// <summary>
        /// Creates a implementation of a <see cref="IVideoLens"/> that interface provides lens instance
        /// that is optimized for best quality.
        /// </summary>
        /// <param name="camera"><see cref="ICamera"/> object that defines camera instance that will be used
        /// with new video lens.</param>
        /// <returns>Implementation of the <see cref="IVideoLens"/> that can capture mono videos.</returns>
        public IVideoLens CreateMonoVideoLens(ICamera camera)
        {
            // Mono video uses the same VideoLens class that records to a file with rotation
            // metadata.
            return new VideoLens(camera);
        }

        /// <summary>
        /// Creates a implementation of a <see cref="IDualPhotoLens"/> that interface provides lens instance
        /// that uses both front and back cameras to capture the photos.
        /// </summary>
        /// <param name="camera"><see cref="ICamera"/> object that defines camera instance that will be used
        /// with new dual photo lens.</param>
        /// <returns>Implementation of the <see cref="IDualPhotoLens"/> that can capture high quality images 
        /// from both front and back cameras.</returns>
        public IDualPhotoLens CreateDualPhotoLens(ICamera camera)
        {
            // One camera is passed in, but according to its summary the returned lens captures
            // from both the front and back cameras.
            return new DualPhotoLens(camera);
        }

        /// <summary>
        /// Creates a implementation of a <see cref="IVideoLens"/> that interface provides lens instance
        /// that is optimized for best quality.
        /// </summary>
        /// <param name="camera"><see cref="ICamera"/> object that defines camera instance that will be used
        /// with new video lens.</param>
        /// <returns>Implementation of the <see cref="IVideoLens"/> that can capture stereo videos.</returns>
        public IVideoLens CreateStereoVideoLens(ICamera camera)
        {
            // Built just like the mono lens; only the class that is constructed differs.
            return new StereoVideoLens(camera);
        }
    }
}
