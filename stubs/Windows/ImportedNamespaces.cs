// Stand-in for the Windows Runtime namespaces that code imports but uses nothing of yet (Windows.Foundation.Diagnostics, Windows.Storage.FileProperties, Windows.UI.Popups).
namespace Windows.Foundation.Diagnostics
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Windows.Storage.FileProperties
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Windows.UI.Popups
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
