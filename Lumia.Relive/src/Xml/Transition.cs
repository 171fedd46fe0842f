namespace Lumia.Relive.Xml
{
    /// <summary>
    /// The fade of a scene's image over its background: the image's opacity goes evenly from
    /// <see cref="m_opacityFrom"/> at the start of the scene to <see cref="m_opacityTo"/> at its end.
    /// </summary>
    public class Transition
    {
        /// <summary>The image's opacity when the scene starts, from 0 (hidden) to 1 (opaque).</summary>
        public float m_opacityFrom;

        /// <summary>The image's opacity when the scene ends, from 0 (hidden) to 1 (opaque).</summary>
        public float m_opacityTo;
    }
}
