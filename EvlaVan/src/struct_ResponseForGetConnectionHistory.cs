/*
 * Data contract for a connection-history response, where the "response" member wraps an object
 * holding a list of NetworkContext entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace EvlaVan
{
    [DataContract]
    class ResponseForGetConnectionHistory
    {
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public int code { get; set; }
        [DataMember(Name = "response")]
        public ConnectionHistoryObj historyObj { get; set; }

    }

    [DataContract]
    class ConnectionHistoryObj
    {
        /// <summary>
        /// Bound to the serialized member name "AllHistoryCtx".
        /// </summary>
        [DataMember(Name = "AllHistoryCtx")]
        public List<NetworkContext> listctxs { get; set; }
    }
}
