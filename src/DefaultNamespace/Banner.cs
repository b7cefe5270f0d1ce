/*
 * Banner record read from JSON keys "id", "urlImage" and "link"; Texture is ignored by the
 * serializer, so only code assigns it.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace DefaultNamespace
{
    public class Banner
    {
        [JsonProperty("id")]
        public int Id { get; set; }
        [JsonProperty("urlImage")]
        public string UrlImage { get; set; }
        [JsonProperty]
        public string link { get; set; }
        [JsonIgnore]
        public Texture2D Texture { get; set; }
    }
}
