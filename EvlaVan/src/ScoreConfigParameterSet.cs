using System.Runtime.Serialization;

namespace EvlaVan
{
    /// <summary>
    /// The service's AP-scoring weights, passed through as a whole; no caller reads single
    /// weights.
    /// </summary>
    [DataContract]
    public class ScoreConfigParameterSet
    {
    }
}
