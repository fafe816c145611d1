/*
 * Data contract for a response pairing status and code with an array of BSSID strings.
 */
using System;
using System.Runtime.Serialization;

namespace EvlaVan
{
    [DataContract]
    class ResponseForGetBssidsForNetwork
    {
        [DataMember] 
        public string status { get; set; }
        [DataMember] 
        public int code { get; set; }
        /// <summary>
        /// The serialized member name is "response", not the property name.
        /// </summary>
        [DataMember(Name = "response")] 
        public String [] bssids { get; set; }
    }
}
