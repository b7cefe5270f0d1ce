/*
 * A request body with a filter type and a country code; the constructor fills both, and they
 * serialize under their property names.
 */
using Newtonsoft.Json;

namespace Model.REQ
{
    public class REQ_CreateMatching
    {
        [JsonProperty]
        public int filterType { get; set; }
        [JsonProperty]
        public string countryCode { get; set; }

        public REQ_CreateMatching(int filterType, string countryCode)
        {
            this.filterType = filterType;
            this.countryCode = countryCode;
        }
    }
}
