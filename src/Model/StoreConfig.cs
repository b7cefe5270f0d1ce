/*
 * Holds a store config entry whose public fields are what Json.NET serializes. The PascalCase
 * wrappers are marked JsonIgnore, so each value is written once under its lowercase name.
 */
using Newtonsoft.Json;

namespace Model
{
    public class StoreConfig
    {
        /// <summary>
        /// Because this is the only constructor, Json.NET calls it on deserialization and matches
        /// JSON keys to these parameter names.
        /// </summary>
        public StoreConfig(string name, int type, int versionNumber, string version)
        {
            this.name = name;
            this.type = type;
            this.versionNumber = versionNumber;
            this.version = version;
        }

        [JsonProperty]
        public string name;
        [JsonProperty]
        public int type;
        [JsonProperty]
        public int versionNumber;
        [JsonProperty]
        public string version;
        [JsonIgnore]
        public int VersionNumber { get => versionNumber; set => versionNumber = value; }
        [JsonIgnore]
        public string Name { get => name; set => name = value; }
        [JsonIgnore]
        public int Type { get => type; set => type = value; }
        [JsonIgnore]
        public string Version { get => version; set => version = value; }
    }
}
