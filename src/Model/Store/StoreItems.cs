/*
 * Describes one store item read from JSON, with its prices nested as a StoreItemPrices list. That
 * list stays null when the key is absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Model.Store
{
    public class StoreItems
    {
        [JsonProperty]
        public int gameId { get; set; }
        [JsonProperty]
        public int itemsId { get; set; }
        [JsonProperty]
        public int id { get; set; }
        [JsonProperty]
        public int state { get; set; }
        [JsonProperty]
        public List<StoreItemPrices> storeItemPrices { get; set; }
    }
}
