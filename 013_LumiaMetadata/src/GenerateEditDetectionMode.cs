namespace Lumia.Metadata
{
    /// <summary>
    /// Chooses which action code, if any, is embedded before the metadata is written.
    /// </summary>
    public enum GenerateEditDetectionMode
    {
        None,
        Original,
        Reframed,
        Edited
    }
}
