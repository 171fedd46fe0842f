namespace Lumia.Relive.Xml
{
    /// <summary>
    /// How a relive's timeline plays: once, or rotating back to its first scene after the last.
    /// In the XML it is written by name.
    /// </summary>
    public enum TimelineType
    {
        /// <summary>The scenes play once and playback stops after the last.</summary>
        Once,

        /// <summary>The scenes play in a loop: after the last comes the first again.</summary>
        Rotate
    }
}
