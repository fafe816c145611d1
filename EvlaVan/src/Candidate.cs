using System.Runtime.Serialization;

namespace EvlaVan
{
    /// <summary>
    /// One access point as the service lists it. Every value is text, as in the service's JSON
    /// (MAIN.CandidateToJson); the key "class" maps to classStr.
    /// </summary>
    [DataContract]
    public class Candidate
    {
        [DataMember] public string ssid;
        [DataMember] public string bssid;
        [DataMember] public string channel;
        [DataMember] public string band;
        [DataMember] public string auto;
        [DataMember] public string cat;
        [DataMember(Name = "class")] public string classStr;
        [DataMember] public string channelwidths;
        [DataMember] public string load;
        [DataMember] public string lq;
        [DataMember] public string security;
        [DataMember] public string score;
        [DataMember] public string mumimo;
        [DataMember] public string scanned;
        [DataMember] public string corporate;
        [DataMember] public string coint;
        [DataMember] public string ano;
        [DataMember] public string hasinternet;
        [DataMember] public string mldstatus;
        [DataMember] public string mldbssid;
    }
}
