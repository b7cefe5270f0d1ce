/*
 * Holds a room name, the room master's name and a join flag, each mapped from JSON by name.
 */
using Newtonsoft.Json;

namespace Model.RESP
{
    public class RESP_InviteMatchData
    {
        [JsonProperty]
        public string roomName { get; set; }
        [JsonProperty]
        public string roomMasterName { get; set; }
        [JsonProperty]
        public bool joinRoom { get; set; }
    }
}
