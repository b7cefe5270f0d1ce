/*
 * Describes one in-app gold offer read from JSON: the store product id to buy, the gold quantity,
 * the displayed price and an icon name.
 */
using Newtonsoft.Json;

namespace Model
{
    public class AppStoreProduct
    {
        [JsonProperty]
        public string productId { get; set; }
        [JsonProperty]
        public int quantity { get; set; }
        [JsonProperty]
        public double price { get; set; }
        [JsonProperty]
        public string icon { get; set; }
    }
}
