/*
 * Request payload for that operation, serialized as a data contract.
 */
using System.Runtime.Serialization;

namespace MintES
{
    /// <summary>
    /// An empty namespace and Order values fix unqualified element names and their sequence.
    /// </summary>
    [DataContract(Namespace = "")]
    public class MintESFn
    {
        [DataMember(Order = 0)]
        public string Bid { get; set; }

        [DataMember(Order = 1)]
        public string appid { get; set; }

        [DataMember(Order = 2)]
        public string appCategory { get; set; }

        [DataMember(Order = 3)]
        public string secretKey { get; set; }
    }
}
