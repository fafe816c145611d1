using System.Collections.Generic;

namespace MibeDor.ETW
{
    /// <summary>
    /// Decoded properties of one event, keyed by property name.
    /// </summary>
    public sealed class PropertyBag : Dictionary<string, object>
    {
    }
}
