/*
 * Response layout for Newtonsoft: a result holding a numeric code and a data part holding a state
 * number and a config string.
 */
using Newtonsoft.Json;

namespace DefaultNamespace
{
    public class Respond
    {
        [JsonProperty]
        public Result result;
        [JsonProperty]
        public Data data;

        public class Result
        {
            [JsonProperty]
            public int code;
        }

        public class Data
        {
            [JsonProperty]
            public int state;
            [JsonProperty]
            public string config;
        }
    }
}
