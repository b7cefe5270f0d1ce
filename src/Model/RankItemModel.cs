/*
 * Holds one ranking entry read from JSON: ids, display data, its index, points and the game
 * counts. Each key maps to the property of the same name.
 */
using Newtonsoft.Json;

namespace Model {
    public class RankItemModel {
        [JsonProperty]
        public int uid { get; set; }
        [JsonProperty]
        public int userGameId { get; set; }
        [JsonProperty]
        public string nickname { get; set; }
        [JsonProperty]
        public int index { get; set; }
        [JsonProperty]
        public string identityCode { get; set; }
        [JsonProperty]
        public string avatarUrl { get; set; }
        [JsonProperty]
        public string countryCode { get; set; }
        [JsonProperty]
        public int point { get; set; }
        /// <summary>
        /// gameWon and gamePlayed are kept as separate raw counts, and no ratio is computed here. A
        /// missing key leaves either one at 0.
        /// </summary>
        [JsonProperty]
        public int gameWon { get; set; }
        [JsonProperty]
        public int gamePlayed { get; set; }
    }
}
