/*
 * Holds a user's account and display data in public fields that Json.NET reads and writes under
 * their own names. The PascalCase properties only wrap those fields, and the three text methods
 * return strings built by NumberUtils.
 */
using Newtonsoft.Json;
using UnityEngine;
using Utils.Common;

namespace Model
{
    public class UserProfile
    {
        [JsonProperty]
        public int uid;
        [JsonProperty]
        public int userMode;
        [JsonProperty]
        public int gender;
        [JsonProperty]
        public int userGameId;
        [JsonProperty]
        public string nickname;
        [JsonProperty]
        public int userType;
        [JsonProperty]
        public int state;
        [JsonProperty]
        public string identityCode;
        [JsonProperty]
        public string userName;
        [JsonProperty]
        public string avatarUrl;
        [JsonProperty]
        public string countryCode;

        /// <summary>
        /// This empty public constructor lets Json.NET create the object first and then set each
        /// field by its key. Absent keys leave ints at 0 and strings null.
        /// </summary>
        public UserProfile()
        {
        }

        /// <summary>
        /// Unlike StoreConfig's wrappers, these carry no JsonIgnore. Under Json.NET's default
        /// opt-out rules they are serialized too, under their PascalCase names, next to the fields
        /// they wrap.
        /// </summary>
        public string AvatarUrl { get => avatarUrl; set => avatarUrl = value; }
        public int Uid { get => uid; set => uid = value; }
        public int UserMode { get => userMode; set => userMode = value; }
        public int Gender { get => gender; set => gender = value; }
        public int UserGameId { get => userGameId; set => userGameId = value; }
        public string Nickname { get => nickname; set => nickname = value; }
        public int UserType { get => userType; set => userType = value; }
        public int State { get => state; set => state = value; }
        public string IdentityCode { get => identityCode; set => identityCode = value; }
        public string UserName { get => userName; set => userName = value; }
        public string CountryCode { get => countryCode; set => countryCode = value; }

        public string GoldText()
        {
            return NumberUtils.GetreduceTheNumber(1000);
        }
        public string DiamondText()
        {
            return NumberUtils.GetreduceTheNumber(1000);
        }
        public string TurnText()
        {
            return NumberUtils.GetreduceTheNumber(1);
        }
    }
}
