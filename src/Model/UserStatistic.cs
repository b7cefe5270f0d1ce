/*
 * A JSON record of a user's points, games won and games played.
 */
using Newtonsoft.Json;

namespace Model
{
    public class UserStatistic
    {
        [JsonProperty]
        public int point { get; set; }
        [JsonProperty]
        public int gameWon { get; set; }
        [JsonProperty]
        public int gamePlayed { get; set; }
    }
}
