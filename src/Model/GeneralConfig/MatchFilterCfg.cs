/*
 * A JSON wrapper that holds the FilterGenderObj entries used inside GeneralConfig.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model.GeneralConfig
{
    public class MatchFilterCfg
    {
        [JsonProperty]
        public List<FilterGenderObj> filterGenderObjs { get; set; }
    }
}
