using System;
using Windows.Media.MediaProperties;

namespace Lumia.CaptureFramework.Cameras
{
    /// <summary>
    /// Wraps one native video encoding profile and orders profiles by height, then width, then
    /// rounded FPS.
    /// </summary>
    public class VideoSettings : IVideoSettings, IComparable
    {
        /// <summary>
        /// Kept so the exact native profile can be handed back through NativeProperties when a
        /// setting is chosen.
        /// </summary>
        private readonly VideoEncodingProperties m_nativeProps;

        /// <summary>
        /// The resolution of the video.
        /// </summary>
        public Resolution Resolution { get; private set; }

        /// <summary>
        /// The framerate of the video.
        /// </summary>
        public FrameRate FrameRate { get; private set; }

        /// <summary>
        /// Gets an object that holds instance of native encoding properties object
        /// <see cref="Windows.Media.MediaProperties.VideoEncodingProperties" />
        /// </summary>
        public object NativeProperties {
            get { return m_nativeProps; }
        }

        /// <summary>
        /// Gets a hash code for the profile.
        /// </summary>
        /// <returns>An integer representing the hash code for the profile.</returns>
        public override int GetHashCode() {
            // XOR of the two packed hashes; two settings that CompareTo calls equal may still hash
            // differently, because CompareTo uses rounded FPS while the hash uses the full
            // fraction.
            return Resolution.GetHashCode() ^ FrameRate.GetHashCode() ;
        }

        /// <summary>
        /// prop must not be null; its width, height and frame rate fraction are copied here and not
        /// read again.
        /// </summary>
        public VideoSettings(VideoEncodingProperties prop) {
            m_nativeProps = prop;
            Resolution = new Resolution(prop.Width, prop.Height);
            FrameRate = new FrameRate(prop.FrameRate.Numerator, prop.FrameRate.Denominator);
        }

        /// <summary>
        /// Compares the current object with another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns>
        /// A 32-bit signed integer that indicates the relative order of the objects being compared. The return value has the following meanings: Less than zero
        /// This object is less than the <paramref name="obj"/> parameter.Zero
        /// This object is equal to <paramref name="obj"/>. Greater than zero
        /// This object is greater than <paramref name="obj"/>.
        /// </returns>
        public int CompareTo(object obj) {
            // A null argument sorts before every setting, as IComparable expects.
            if (obj == null) {
                return 1;
            }
 
            VideoSettings videoSetting = obj as VideoSettings;
            if (videoSetting != null) {
                // Height is compared first, so 1920x1080 ranks above 3840x720 despite being
                // narrower.
                if (Resolution.Height.Equals(videoSetting.Resolution.Height)) {
                    if (Resolution.Width.Equals(videoSetting.Resolution.Width)) {
                        // Equal-size settings are ranked by rounded FPS, so 30000/1001 and 30/1
                        // compare as equal.
                        return FrameRate.FPS.CompareTo(videoSetting.FrameRate.FPS);
                    }
                    return Resolution.Width.CompareTo(videoSetting.Resolution.Width);
                }
                return Resolution.Height.CompareTo(videoSetting.Resolution.Height); 
            }
            // Comparing against any other type throws rather than picking an order.
            throw new ArgumentException("Object is not a VideoSetting");
        }
    }
}
