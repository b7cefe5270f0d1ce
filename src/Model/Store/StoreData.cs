/*
 * The store catalogue that StoreBehaviour parses from a room variable: categories, links between
 * categories and items, and store item entries with their prices.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model.Store
{
    public class StoreData
    {
        [JsonProperty]
        public List<StoreCategories> storeCategories { get; set; }
        [JsonProperty]
        public List<StoreCategoryItem> storeCategoryItems { get; set; }
        [JsonProperty]
        public List<StoreItems> storeItems { get; set; }
    }
}
