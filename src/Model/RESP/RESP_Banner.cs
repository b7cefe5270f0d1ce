/*
 * A response whose JSON "data" array is read into a list of Banner entries.
 */
using System.Collections.Generic;
using DefaultNamespace;
using Newtonsoft.Json;

namespace Model.RESP
{
    public class RESP_Banner
    {
        [JsonProperty("data")]
        public List<Banner> Data { get; set; }
    }
}
