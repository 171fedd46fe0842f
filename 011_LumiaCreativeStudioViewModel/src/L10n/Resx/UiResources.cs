namespace Lumia.CreativeStudio.L10n.Resx
{
    /// <summary>
    /// Keys of the app's own resources (Application.Current.Resources) that code reads.
    /// </summary>
    public static class UiResources
    {
        public const string ApplicationBarForegroundKey = "ApplicationBarForegroundColor";

        public const string ApplicationBarBackgroundKey = "ApplicationBarBackgroundColor";

        public const string DepthOfFieldBackgroundScribbleColor = "DepthOfFieldBackgroundScribbleColor";

        public const string DepthOfFieldForegroundScribbleColor = "DepthOfFieldForegroundScribbleColor";
    }
}
