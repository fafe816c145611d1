using System.Runtime.Serialization;

namespace EvlaVan
{
    /// <summary>
    /// One entry of the connection history ("AllHistoryCtx"); no caller reads its fields.
    /// </summary>
    [DataContract]
    public class NetworkContext
    {
    }
}
