// Stand-in for the XNA namespaces that code imports but uses nothing of (Microsoft.Xna.Framework, Microsoft.Xna.Framework.GamerServices).
namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Makes the namespace exist for the code that imports it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
