namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// The artistic looks; the names are kept in the saved edit settings.
    /// </summary>
    public enum EffectType
    {
        NoEffect,
        BlackAndWhiteEffect,
        IndoorEffect,
        RetrotoneEffect,
        SunsetEffect,
        VividEffect,
        WarmCaressEffect,
        RetroCoolEffect,
        BlackWhiteStrongEffect,
        BlackWhiteAntiqueEffect,
        NightlifeEffect,
        OpalEffect,
        SeashellEffect,
    }
}
