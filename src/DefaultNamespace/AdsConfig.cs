/*
 * Field layout for Newtonsoft to read ad configuration into: an app id, a list of ad units each
 * with a numeric id and a key, and a list of screens, each with a screen id and entries holding an
 * ad_unit_id number.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DefaultNamespace
{
    public class AdsConfig
    {
        [JsonProperty]
        public string admob_app_id;
        [JsonProperty]
        public List<AdUnit> ad_unit_id;
        [JsonProperty]
        public List<AdScreen> ad_screen;

        public class AdUnit
        {
            [JsonProperty]
            public int id;
            [JsonProperty]
            public string key;
        }

        public class AdScreen
        {
            [JsonProperty]
            public int screen_id;
            [JsonProperty]
            public List<ScreenAd> ads;
        }

        public class ScreenAd
        {
            [JsonProperty]
            public int ad_unit_id;
        }
    }
}
