/*
 * Holds one integer value tagged with an integer type, read from JSON.
 */
using Newtonsoft.Json;

namespace Model
{
    public class ValueWallet
    {
        [JsonProperty]
        public int type { get; set; }
        [JsonProperty]
        public int value { get; set; }
    }
}
