/*
 * The root of the general configuration read from JSON: match-filter settings, a list of store
 * configs and an integer keep-alive time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model.GeneralConfig
{
    public class GeneralConfig
    {
        [JsonProperty]
        public MatchFilterCfg matchFilterCfg { get; set; }
        [JsonProperty]
        public List<StoreConfig> storeConfigs { get; set; }
        [JsonProperty]
        public int keepAliveTime { get; set; }
    }
}
