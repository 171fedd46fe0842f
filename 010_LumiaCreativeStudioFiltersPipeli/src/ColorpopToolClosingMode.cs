namespace Lumia.CreativeStudio.FiltersPipeline
{
    /// <summary>
    /// How the colour-pop tool closes: keeping its mask, dropping it, or as its module closes.
    /// </summary>
    public enum ColorpopToolClosingMode
    {
        ConfirmAndClose,
        Close,
        ModuleClosing,
    }
}
