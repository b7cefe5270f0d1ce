/*
 * One owned chest item parsed from JSON; PackageBehaviour matches itemId to an ItemS id, groups
 * items by itemDefineId and shows maxUse minus usedCount as the uses left.
 */
using Newtonsoft.Json;

namespace Model.Package
{
    public class PackageItem
    {
        [JsonProperty]
        public int itemId { get; set; }
        [JsonProperty]
        public int itemDefineId { get; set; }
        [JsonProperty]
        public int state { get; set; }
        [JsonProperty]
        public int maxUse { get; set; }
        [JsonProperty]
        public int usedCount { get; set; }
    }
}
