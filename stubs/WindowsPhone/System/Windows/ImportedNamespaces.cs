// Stand-in for the Silverlight namespaces that code imports but uses nothing of (System.Windows.Resources).
namespace System.Windows.Resources
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
