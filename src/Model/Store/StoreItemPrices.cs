/*
 * One element of StoreItems.storeItemPrices: an integer value with its valueType, plus id and
 * storeId.
 */
using Newtonsoft.Json;

namespace Model.Store
{
    public class StoreItemPrices
    {
        [JsonProperty]
        public int valueType { get; set; }
        [JsonProperty]
        public int id { get; set; }
        [JsonProperty]
        public int storeId { get; set; }
        [JsonProperty]
        public int value { get; set; }
    }
}
