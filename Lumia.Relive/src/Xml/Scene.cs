namespace Lumia.Relive.Xml
{
    /// <summary>
    /// One step of a relive: an image shown over a background image for a while, possibly fading.
    /// </summary>
    public class Scene
    {
        /// <summary>How long the scene lasts, in the timeline's units; never zero.</summary>
        public uint m_duration;

        /// <summary>The image behind the scene's image.</summary>
        public Image m_backgroundImage;

        /// <summary>The scene's image, drawn over the background with its transition.</summary>
        public Image m_image;
    }
}
