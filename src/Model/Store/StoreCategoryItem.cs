/*
 * Pairs a store item id with a category id, read from JSON.
 */
using Newtonsoft.Json;

namespace Model.Store
{
    public class StoreCategoryItem
    {
        [JsonProperty]
        public int storeItemId { get; set; }
        [JsonProperty]
        public int categoryId { get; set; }
    }
}
