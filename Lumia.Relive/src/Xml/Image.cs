namespace Lumia.Relive.Xml
{
    /// <summary>
    /// An image shown in a scene: one of the frames stored next to the relive XML in the same
    /// archive.
    /// </summary>
    public class Image
    {
        /// <summary>The name of the image's file in the archive.</summary>
        public string m_id;

        /// <summary>
        /// The image's fade over the background during the scene; null when the XML gives none.
        /// Only a scene's image has one, never its background image.
        /// </summary>
        public Transition m_transition;
    }
}
