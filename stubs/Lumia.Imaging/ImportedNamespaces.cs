// Stand-in for the imaging library's namespaces that code imports but uses nothing of (Lumia.Imaging.Artistic).
namespace Lumia.Imaging.Artistic
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
