namespace Lumia.CreativeStudio.Views
{
    /// <summary>
    /// The keys of the editor page's query string when the phone brings the page back after it
    /// ended the app: the editing state is recovered, and the tool shown named by its menu index.
    /// </summary>
    internal static class QueryString
    {
        public const string FromTombstone = "FromTombstone";
        public const string NavigateBackArgs = "NavigateBackArgs";
    }
}
