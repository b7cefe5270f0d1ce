/*
 * A request body that carries a single idle flag for the user's state.
 */
using Newtonsoft.Json;

namespace Model.REQ
{
    public class REQ_UpdatUserState
    {
        [JsonProperty]
        public bool idle { get; set; }
    }
}
