/*
 * Describes one store category read from JSON. Unlike in StoreItems, its state arrives as a
 * string, not an int.
 */
using Newtonsoft.Json;

namespace Model.Store
{
    public class StoreCategories
    {
        [JsonProperty]
        public int gameId { get; set; }
        [JsonProperty]
        public int index { get; set; }
        [JsonProperty]
        public int id { get; set; }
        [JsonProperty]
        public string state { get; set; }
        [JsonProperty]
        public string categoryName { get; set; }
    }
}
