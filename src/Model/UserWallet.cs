/*
 * A JSON wrapper whose data list holds the user's ValueWallet entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Model
{
    public class UserWallet
    {
        [JsonProperty]
        public List<ValueWallet> data { get; set; }
    }
}
