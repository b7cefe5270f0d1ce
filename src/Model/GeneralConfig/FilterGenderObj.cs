/*
 * A JSON entry that pairs an integer type with a title; MatchFilterCfg holds a list of them.
 */
using Newtonsoft.Json;

namespace Model.GeneralConfig
{
    public class FilterGenderObj
    {
        [JsonProperty]
        public int type { get; set; }
        [JsonProperty]
        public string title { get; set; }
    }
}
