/*
 * A minimal result model holding the integer JSON "code" field.
 */
using Newtonsoft.Json;

namespace model.BaseModel
{
    public class BaseResult
    {
        [JsonProperty("code")]
        public int Code { get; set; }
    }
}
