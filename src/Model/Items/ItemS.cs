/*
 * An item definition (id, name, icon) read from JSON; PackageBehaviour attaches the owned
 * PackageItem, which JsonIgnore keeps out of serialization.
 */
using Model.Package;
using Newtonsoft.Json;

namespace Model.Items
{
    public class ItemS
    {
        [JsonProperty]
        public int id { get; set; }
        [JsonProperty]
        public string name { get; set; }
        [JsonProperty]
        public string icon { get; set; }
        [JsonIgnore]
        public PackageItem PackageItem { get; set; }
    }
}
