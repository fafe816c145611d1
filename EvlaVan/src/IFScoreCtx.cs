using System;
using System.Runtime.Serialization;

namespace EvlaVan
{
    /// <summary>
    /// The score the service gives one network interface. IFType is the IANA interface type
    /// (6 Ethernet, 71 Wi-Fi, which the UI excludes as 'G').
    /// </summary>
    [DataContract]
    public class IFScoreCtx
    {
        [DataMember] public int Score { get; set; }
        [DataMember] public int IFType { get; set; }
        [DataMember] public String Adapter_Description { get; set; }
        [DataMember] public String MAC { get; set; }
        [DataMember] public bool Connected { get; set; }
        [DataMember] public String BandDescription { get; set; }
        [DataMember] public int SecurityLevel { get; set; }
    }
}
