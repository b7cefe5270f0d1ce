/*
 * Holds shared constants and small helpers for a Unity client that talks to a SmartFox server
 * through the Sfs2X library. Within this file, SCENE_NAME and TEST_FLAG are used as PlayerPrefs
 * keys, VAR_USER_PROFILE names a SmartFox user variable and LOBBY_ROOM names the room that
 * GetRoomVariable reads from. The profile helpers read the USER_PROFILE variable from a SmartFox
 * User, serialize its SFSObject to JSON and deserialize that JSON into a UserProfile. The scene
 * helpers write the target scene name under SCENE_NAME before loading an intermediate loading
 * scene. The remaining helpers give Unix time, three MD5 hex variants, number formatting and a
 * DeviceInfo built from Unity's SystemInfo.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using Model;
using DefaultNamespace;

namespace Utils.Common
{

    public static class Constance
    {

        /// <summary>
        /// Const members are compiled into their callers, while the static string and int fields
        /// below can be reassigned at runtime by any code.
        /// </summary>
        public const string STORE_FOLDER = "Sprites/Store";
        public const string NATIONAL_FOLDER = "Sprites/National";


        public const string gameTopic =  "xGoldminer";

        // Game Public
        public static string BundleId = "com.garrotor.xgolminer";
        /// <summary>
        /// This is one process-wide dictionary keyed by int; every caller shares and mutates the
        /// same instance.
        /// </summary>
        public static Dictionary<int, Banner> Banners = new Dictionary<int, Banner>();

        // Ad
        public static string ADMOB_APP_ID = "ADMOB_APP_ID";
        /// <summary>
        /// In this block and the ones that follow, each string's value equals its own name.
        /// </summary>
        public static string BANNER_UNIT = "BANNER_UNIT";
        public static string BANNER_FLAG = "BANNER_FLAG";
        public static string TEST_FLAG = "TEST_FLAG";
        public static string INTERSTITIAL_UNIT = "INTERSTITIAL_UNIT";
        public static string INTERSTITIAL_FLAG = "INTERSTITIAL_FLAG";
        public static string REWARDED_UNIT = "REWARDED_UNIT";
        public static string REWARDED_FLAG = "REWARDED_FLAG";

        public static string POS_HOST = "POS_HOST";
        /// <summary>
        /// 18 matches the digits of CURRENT_VERSION "0.1.8", so the two need to change together.
        /// </summary>
        public static int CURRENT_VERSION_NUMBER = 18;
        public static string CURRENT_VERSION = "0.1.8";
        public static string RELEASE_DATE = "19/02/2019";

        // local var
        public static string MUSIC = "MUSIC";
        public static string SOUND_FX = "SOUND_FX";
        public static string RECEIVE_NOTIFY = "RECEIVE_NOTIFY";
        public static string ON = "ON";
        public static string OFF = "OFF";
        // scene name
        public static string SCENE_NAME = "Scene_name";
        public static string LOGIN = "LOGIN";
        public static string TYPE_FILTER = "TYPE_FILTER";
        public static string TITLE_FILTER = "TITLE_FILTER";
        public static string AVATAR_ID = "AVATAR_ID";

        public static string URL_HOST = "URL_HOST";

        public static string ZONE = "GARROTOR_GAME";

        public static string LOBBY_ROOM = "LOBBY";

        /// <summary>
        /// Result codes overlap: SYSTEM_UNKNOW and BAD_REQUEST are both 4, so a code of 4 alone
        /// does not say which message applies.
        /// </summary>
        public static int CODE_OK = 0;
        public const int SYSTEM_UNKNOW = 4;
        public static string MES_SYSTEM_UNKNOW = "System error!";

        public const int CODE_WALLET_VALUE_NOT_ENOUGH = 221;
        public static string MESS_WALLET_VALUE_NOT_ENOUGH = "Not enough money to buy items!";

        public static string USER_SESSION = "SESSION";

        public const string CMD_USER_READY = "CMD_USER_READY";

        public const string CMD_GOLDMINER_RENDER_MAP_DONE = "CMD_GOLDMINER_RENDER_MAP_DONE";
        public const string CMD_GOLDMINER_GAME_REUSLT = "CMD_GOLDMINER_GAME_REUSLT";
        public const string CMD_USER_INVITE_REPLAY = "CMD_USER_INVITE_REPLAY";
        public const string CMD_GOLDMINER_SHOW_SUPPORT = "CMD_GOLDMINER_SHOW_SUPPORT";

        public const string CMD_GOLDMINER_EARN_POINT = "CMD_GOLDMINER_EARN_POINT";
        public const string CMD_GOLDMINER_GEN_MAP_DONE = "CMD_GOLDMINER_GEN_MAP_DONE";
        public const string CMD_BOT_USE_SUPPORT = "CMD_BOT_USE_SUPPORT";
        public const string CMD_BOT_PULL = "CMD_BOT_PULL";
        public const string CMD_GOLDMINER_ACTION_USE_SUPPORT = "CMD_GOLDMINER_ACTION_USE_SUPPORT";
        public const string CMD_CONFIRM_JOINED_MATCH = "CMD_CONFIRM_JOINED_MATCH";
        public const string CMD_EQUIP_CHEST_ITEM = "CMD_EQUIP_CHEST_ITEM";
        public const string CMD_REPAIR_CHEST_ITEM = "CMD_REPAIR_CHEST_ITEM";

        //ItemName
        public const string USER_WALLET = "USER_WALLET";
        public const string APPSTORE_PRODUCT = "APPSTORE_PRODUCT";
        public const string VERIFY_PAYMENT_ITEM = "VERIFY_PAYMENT_ITEM";
        public const string CMD_CONNECT_FACEBOOK = "CMD_CONNECT_FACEBOOK";
        public const string LOBBY_BANNER = "LOBBY_BANNER";
        public const string CMD_BUY_ITEM = "CMD_BUY_ITEM";
        public const string KEEP_ALIVE = "KEEP_ALIVE";
        public const string TIME_KEEP_ALIVE = "TIME_KEEP_ALIVE";
        public const string RANK_GLOBAL = "RANK_GLOBAL";

        public const string GENERAL_CONFIG = "GENERAL_CONFIG";

        public static string CMD_UPDATE_STATE = "CMD_UPDATE_STATE";

        public static string VAR_USER_PROFILE = "USER_PROFILE";
        public static string VAR_USER_GAME_STATISTIC = "USER_GAME_STATISTIC";
        public static string CMD_CREATE_MATCH_GOLD_MINER = "CMD_CREATE_MATCH_GOLD_MINER";
        public static string CMD_GOLDMINER_START_SEARCH = "CMD_GOLDMINER_START_SEARCH";

        public const string CMD_CANCEL_MATCH_GOLD_MINER = "CMD_CANCEL_MATCH_GOLD_MINER";
        public static string CMD_INVITE_MATCH = "CMD_INVITE_MATCH";
        public static string CMD_JOIN_MATCH = "CMD_JOIN_MATCH";
        public static string CMD_INVITEE_RESULT = "CMD_INVITEE_RESULT";
        public static string CMD_MATCH_PREPARE = "CMD_MATCH_PREPARE";

        public const string MATCH_STATE = "MATCH_STATE";
        public const string MATCH_USER_DATA = "MATCH_USER_DATA";

        public const string MAP_DATA = "MAP_DATA";
        public const string STORE_DATA = "STORE_DATA";
        public const string ITEM_DATA = "ITEM_DATA";
        public const string USER_CHEST_ITEM = "USER_CHEST_ITEM";

        // Error Code
        public static int CODE_ALREADY_LOGIN = 207;
        public static int GAME_ROOM_NOT_FOUND = 400;
        public static int PLAYER_NOT_FOUND = 500;

        public static string MES_GAME_ROOM_NOT_FOUND = "Game Room Not Found";
        public static int BAD_REQUEST = 4;
        public static string MES_BAD_REQUEST = "BAD REQUEST";

        /// <summary>
        /// Login and auth types reuse small integers: TYPE_FACEBOOK, CONST_TYPE_FACEBOOK and
        /// GOOGLE_OAUTH are all 2, while LOGIN_FACEBOOK is 1, so values from different groups must
        /// not be compared with each other.
        /// </summary>
        public const int LOGIN_FACEBOOK = 1;
        public const int LOGIN_GUEST = 2;
        public static int CONST_TYPE_FACEBOOK = 2;
        public static int CONST_TYPE_GUEST = 3;
        public static int TYPE_PHONE = 1;
        public static int TYPE_CHECK = 11;
        public static int TYPE_FACEBOOK = 2;
        public static int TYPE_DEVICE = 3;
        public static int GARROTOR_OAUTH = 4;
        public static int GOOGLE_OAUTH = 2;
        public static int RESET_OAUTH = 6;
        public static int PHONE_AUTH = 5;
        /// <summary>
        /// 0x0B is 11, the same value as TYPE_CHECK.
        /// </summary>
        public static int PHONE_CHECK = 0x0B;

        // show or hide popup common

        public static string SHOW_DIALOG = "ShowDialog";
        public static string HIDE_DIALOG = "HideDialog";
        public static string SHOW_PROFILE = "ShowProfile";
        public static string HIDE_PROFILE = "HideProfile";

        public static string FCM_MES_TOKEN = "FCM_MES_TOKEN";
        public static string TIME_PAUSE = "TIME_PAUSE";

        public static string IP_ADDRESS = "ip_address";

        public static long GetTimestamp()
        {
            // Casting UtcNow to DateTimeOffset keeps a zero offset, so the result is whole seconds
            // since 1970-01-01 UTC, with the fraction truncated.
            return ((DateTimeOffset) DateTime.UtcNow).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Returns 32 lowercase hex chars. ASCII encoding turns any non-ASCII character into '?',
        /// so for such input the result differs from MD5Hash. A null argument throws from GetBytes.
        /// </summary>
        public static string ConvertStringtoMD5(string strword)
        {
            var md5 = MD5.Create();
            byte[] inputBytes = Encoding.ASCII.GetBytes(strword);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }

            return sb.ToString();
        }

        public static string MD5Hash(string input)
        {
            StringBuilder hash = new StringBuilder();
            MD5CryptoServiceProvider md5provider = new MD5CryptoServiceProvider();
            // UTF-8 keeps non-ASCII characters intact; for pure ASCII input this matches
            // ConvertStringtoMD5 exactly.
            byte[] bytes = md5provider.ComputeHash(new UTF8Encoding().GetBytes(input));

            for (int i = 0; i < bytes.Length; i++)
            {
                hash.Append(bytes[i].ToString("x2"));
            }
            return hash.ToString();
        }

        public static string CreateMD5Hash2(String input)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // "X2" gives uppercase hex, so this returns the same digest as ConvertStringtoMD5
                // but in capitals; string comparisons against the lowercase variants will fail
                // unless case is ignored.
                sb.Append(hash[i].ToString("X2"));
            }

            return sb.ToString();
        }

        public static void LoadSceneAsyn(string scene_name)
        {
            // The key is written before the switch so the target name is already stored under
            // SCENE_NAME when the loading scene starts. SceneManager.LoadScene itself is not
            // asynchronous.
            PlayerPrefs.SetString(SCENE_NAME, scene_name);
            SceneManager.LoadScene("Loading");
        }

        public static void LoadSceneAsynLandscape(string scene_name)
        {
            PlayerPrefs.SetString(SCENE_NAME, scene_name);
            // Same flow as LoadSceneAsyn, but it goes through the landscape loading scene; its
            // name must match the scene's name in the build settings character for character.
            SceneManager.LoadScene("Loading Landcsape");
        }

        /// <summary>
        /// Returns null when the user has no USER_PROFILE variable; otherwise the variable's
        /// SFSObject goes through JSON into a UserProfile. A null userSender throws instead of
        /// returning null.
        /// </summary>
        public static UserProfile GetUserProfiles(User userSender)
        {
            var userProfile = userSender.GetVariable(VAR_USER_PROFILE);

            if (userProfile == null)
            {
                return null;
            }


            return ObjUtils.objFromJson<UserProfile>(userProfile.GetSFSObjectValue().ToJson());
        }
        public static UserVariable getUserVariable(SmartFox _sfs, User user, string VariableName)
        {

            // The SmartFox instance is not consulted; the lookup goes straight to the given user,
            // and a missing variable comes back as null.
            return user.GetVariable(VariableName);
        }
        /// <summary>
        /// Like GetUserProfiles, but for the local user, with a null return at each step: no
        /// MySelf, no profile variable, or a null deserialized profile.
        /// </summary>
        public static UserProfile getProfile(SmartFox smartFox)
        {

            var myself = smartFox.MySelf;
            if (myself == null)
            {
                return null;
            }

            var userProfileVar = myself.GetVariable(VAR_USER_PROFILE);

            if (userProfileVar == null)
            {
                return null;
            }


            var profiles = ObjUtils.objFromJson<UserProfile>(userProfileVar.GetSFSObjectValue().ToJson());
            if (profiles == null)
            {
                return null;
            }

            // Only userMode 1 is written to PlayerPrefs; any other mode leaves an earlier stored
            // TEST_FLAG value in place.
            if (profiles.userMode == 1)
            {
                PlayerPrefs.SetInt(TEST_FLAG, profiles.userMode);
            }
            return profiles;
        }

        /// <summary>
        /// Strings shorter than 4 chars come back unchanged. Longer ones are parsed and grouped,
        /// e.g. "1234567" gives "1,234,567" (the separator follows the current culture). A leading
        /// '-' counts toward the length, and a non-numeric string of 4 or more chars makes
        /// Convert.ToInt64 throw.
        /// </summary>
        public static string formatMoneyString(this string money)
        {
            if (money.Length >= 4)
            {
                long balance = Convert.ToInt64(money);
                return balance.ToString("#,##0");
            }
            return money;
        }
        public static string formatTime(long time)
        {
            double f_time = time;

            // The branch depends on the digit count, not the size: 1234567 (7 chars) gives
            // "1,234.57" with up to two decimals, while 5432 falls through to "5.43" with exactly
            // two.
            if (time.ToString().Length >= 7)
            {
                f_time = f_time / 1000.0;
                return f_time.ToString("#,##0.##");

            }

            return String.Format("{0:0.00}", f_time / 1000.0);

        }

        //get info information
        public static DeviceInfo GetDeviceInfo()
        {
            int isSimulator = 0;
            // Arguments follow the constructor's order, not DeviceInfo's field order. The FCM key,
            // baseband version and MAC address are left empty, and simulator is always 0.
            DeviceInfo deviceInfo = new DeviceInfo(SystemInfo.deviceModel, SystemInfo.deviceName,
                SystemInfo.deviceUniqueIdentifier, SystemInfo.operatingSystem, SystemInfo.graphicsDeviceName, "",
                isSimulator, SystemInfo.deviceType.ToString(), SystemInfo.graphicsDeviceID,
                SystemInfo.graphicsDeviceType.ToString(), SystemInfo.graphicsDeviceVendor,
                SystemInfo.operatingSystemFamily.ToString(), "", "");
            return deviceInfo;
        }


        public static RoomVariable GetRoomVariable( SmartFox _sfs, string variableName)
        {
            Room room = null;
            // An exception from the lookup, including a NullReferenceException when _sfs is null,
            // is swallowed and turned into a null return.
            try
            {
                room = _sfs.GetRoomByName(LOBBY_ROOM);

            }
            catch (Exception)
            {
                return null;
            }

            if (room == null)
            {
                return null;
            }


            // The room may exist without the variable, so callers still get null in that case.
            return room.GetVariable(variableName);
        }
    }
}
