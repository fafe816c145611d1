/*
 * Data contract for a response object that carries a status string, an integer code and a log
 * string.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace EvlaVan
{
    [DataContract]
    class ApplicationLogResponse
    {
        [DataMember]
        public string status { get; set; }
        [DataMember]
        public int code { get; set; }
        [DataMember]
        public string log { get; set; }
    }
}
