// Stand-in for the Windows Runtime collections (Windows.Foundation.Collections).
using System.Collections.Generic;

namespace Windows.Foundation.Collections
{
    public sealed class PropertySet : Dictionary<string, object>
    {
    }
}
