// Stand-in for the single-photo viewer library's namespace that code imports but uses nothing of (SinglePhotoViewerPage.Extensions).
namespace SinglePhotoViewerPage.Extensions
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
