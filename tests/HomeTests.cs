/*
 * Drives the Home scene on EngineHost and checks its screens, dialogs, matchmaking, invites and
 * scene changes against the server data seeded from server.json. Each test opens a scene with
 * Scenes.Open, sometimes fed a Seed that edits that JSON. It then acts through Click, Key or
 * Answer, each of which steps EngineHost once. It asserts on UI text, animator states, PlayerPrefs
 * and the requests Scenes.Server recorded. Timed behaviour is checked with EngineHost.Run and a
 * span in seconds, so countdowns and timeouts are traced by the numbers they show.
 */
using System;
using System.IO;
using System.Linq;
using DefaultNamespace;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using Xunit;

public class HomeTests
{
    // the host's seed (example/server.json) with one value changed, e.g. Seed("users[0].variables.USER_PROFILE.nickname", "Guest#7")
    static string Seed(params (string path, object value)[] edits)
    {
        // The file is read fresh on every call, so each seed starts from the unedited server.json
        // and edits never pile up across tests.
        JObject j = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")));
        foreach (var (path, value) in edits)
        {
            // Splits at the last dot: "users[0].variables.USER_PROFILE.nickname" gives parent
            // "users[0].variables.USER_PROFILE" and key "nickname". A path needs at least one dot,
            // and its parent must already exist for SelectToken to find it. The last segment is
            // always used as a property name, never as an array index.
            int dot = path.LastIndexOf('.');
            // A null value is written as an explicit JSON null, so the key stays present. Any
            // other value goes through JToken.FromObject, which keeps ints as JSON numbers.
            j.SelectToken(path[..dot])[path[(dot + 1)..]] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
        return j.ToString();
    }

    static void Click(string name)
    {
        // Invokes the button's onClick listeners directly, so the button is found by its hierarchy
        // name and its interactable state is not consulted. The host is then stepped once before
        // the caller asserts.
        Scenes.Find<Button>(name).onClick.Invoke();
        EngineHost.Step();
    }

    static void Key()
    {
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
    }

    static void Answer(string cmd, string json)
    {
        // Pushes the extension response cmd, with the given JSON, from Scenes.Server to
        // Scenes.Player, then steps once.
        Scenes.Server.SendExtension(Scenes.Player, cmd, json);
        EngineHost.Step();
    }

    static string Text(string name) => Scenes.Find<Text>(name).text;
    static string Anim(string name) => Scenes.Find<Animator>(name).state;
    static bool Shown(string name) => Scenes.Find<Transform>(name) != null;
    /// <summary>
    /// Returns the parameter JSON of every recorded request with that command, in send order.
    /// Single() therefore asserts exactly one was sent, and Last() picks the newest.
    /// </summary>
    static string[] Sent(string cmd) => Scenes.Server.Requests.Where(r => r.Cmd == cmd).Select(r => r.Params).ToArray();
    /// <summary>
    /// Reaches the SmartFox client through the manager attached to the Home object. Tests capture
    /// it before logging out and then check MySelf on that same instance.
    /// </summary>
    static Sfs2X.SmartFox Client() => BasicSFSManager.getInstance(Scenes.Find<Transform>("Home").gameObject).getSFS();
    static string Scene => SceneManager.GetActiveScene().name;

    [Fact]
    public void HomeStartAppliesGeneralConfigThenFillsTheScreens()
    {
        // Edits GENERAL_CONFIG on the first room: gender filter 2 titled "female", keep-alive 12
        // and store version 19. The first three come back through PlayerPrefs. Version 19 is
        // newer, so the forceUpdate dialog shows, as the version theory in StoreTests also
        // expects.
        Scenes.Open("Home", Seed(("rooms[0].variables.GENERAL_CONFIG.matchFilterCfg.filterGenderObjs[0].type", 2),
            ("rooms[0].variables.GENERAL_CONFIG.matchFilterCfg.filterGenderObjs[0].title", "female"),
            ("rooms[0].variables.GENERAL_CONFIG.keepAliveTime", 12), ("rooms[0].variables.GENERAL_CONFIG.storeConfigs[0].versionNumber", 19)));

        Assert.Equal(2, PlayerPrefs.GetInt(Constance.TYPE_FILTER));
        Assert.Equal("female", PlayerPrefs.GetString(Constance.TITLE_FILTER));
        Assert.Equal(12f, PlayerPrefs.GetFloat(Constance.TIME_KEEP_ALIVE));
        Assert.True(Shown("forceUpdate/dialog"));
        // Applying the config does not stop the rest of the screen filling: the profile name, a
        // banner, the first store category and the first owned package all appear.
        Assert.Equal("Miner One", Text("profile/tvName"));
        Assert.True(Shown("BannerScript/content/bannerView(Clone)"));
        Assert.Equal("Hats", Text("store/content/categoryView(Clone)/categoryName"));
        Assert.Equal("Miner Hat", Text("package/content/categoryView(Clone)/content/package(Clone)/tvName"));
    }

    [Fact]
    public void ProfileShowsThePlayerOpensItsDialogAndStoreAndLogsOut()
    {
        Scenes.Open("Home");

        Assert.Equal("VN", Scenes.Find<Image>("profile/imgNation").sprite.name);
        // Points, coins and win rate are formatted: 1250 shows as "1,250", and 3 wins of 4 games
        // show as "75.00%".
        Assert.Equal(new[] { "Miner One", "1,250", "1,250", "4", "3", "75.00%", "12,345", "12,345" },
            new[] { "tvName", "tvPoints", "tvHPoint", "tvGamesPlayed", "tvGamesWon", "tvWinPercent", "tvHCoints", "tvDCoint" }.Select(n => Text("profile/" + n)));
        Assert.False(Shown("btnFacebookConnect"));
        Click("btnProfile");
        Assert.Equal("ShowProfile", Anim("profileDialog"));
        Click("profile/btnClose");
        Assert.Equal("HideProfile", Anim("profileDialog"));
        Click("btnCoint");
        // btnCoint moves the navigator to position 1, which shows the store and removes HomePage.
        // The escape test shows that position 2 is HomePage.
        Assert.Equal(1, NavigateBehaviourScript.instance.position);
        Assert.True(Shown("Home/store"));
        Assert.False(Shown("HomePage"));

        Sfs2X.SmartFox sfs = Client();
        Click("profile/btnLogout");
        // Logout leaves the client with no user and deletes the stored session. After 2.5 s of
        // running, the Authent Scene is active.
        Assert.Null(sfs.MySelf);
        Assert.False(PlayerPrefs.HasKey(Constance.USER_SESSION));
        EngineHost.Run(2.5f);
        Assert.Equal("Authent Scene", Scene);
    }

    [Theory]
    [InlineData(3, 4, 12345, "75.00%", "12,345")]
    [InlineData(1, 3, 999999, "33.34%", "999,999")]
    [InlineData(0, 5, 1500000, "0%", "1.5M")]
    [InlineData(2, 0, 999, "0%", "999")]
    public void ProfileRefreshesWinRateAndGoldOnUpdates(int won, int played, int gold, string percent, string coins)
    {
        Scenes.Open("Home");
        // A statistic update alone refreshes the win rate. Point stays fixed at 10, while wins and
        // games come from the case.
        Scenes.Server.SetUserVariable(Scenes.Player, "USER_GAME_STATISTIC", $"{{\"point\":10,\"gameWon\":{won},\"gamePlayed\":{played}}}");
        EngineHost.Step();
        // Worked cases: 3 of 4 gives "75.00%", and 1 of 3 is expected as "33.34%" (33.333 rounded
        // up). No wins gives "0%", and 2 wins with 0 games also gives "0%" rather than failing on
        // the zero divisor.
        Assert.Equal(percent, Text("tvWinPercent"));
        // The wallet lists type 2 first with value 5, yet both coin texts must show the type 1
        // value, so gold is picked by type, not by position.
        Scenes.Server.SetUserVariable(Scenes.Player, "USER_WALLET", $"{{\"data\":[{{\"type\":2,\"value\":5}},{{\"type\":1,\"value\":{gold}}}]}}");
        EngineHost.Step();
        // Below a million the amount keeps thousands separators (999999 gives "999,999"). 1500000
        // is shortened to "1.5M".
        Assert.Equal(coins, Text("tvHCoints"));
        Assert.Equal(coins, Text("tvDCoint"));
    }

    [Theory]
    [InlineData("Guest#7", null, true)]
    [InlineData("Guest#7", "/no/such/avatar.png", false)]
    [InlineData("Miner One", null, false)]
    public void OnlyAGuestWithoutAvatarIsOfferedTheLink(string nickname, string avatar, bool offered)
    {
        Scenes.Open("Home", Seed(("users[0].variables.USER_PROFILE.nickname", nickname), ("users[0].variables.USER_PROFILE.avatarUrl", avatar)));
        // Only nickname "Guest#7" with no avatar offers the link. Any avatar path, even one that
        // does not exist, hides it, and so does a non-guest name.
        Assert.Equal(offered, Shown("btnFacebookConnect"));
        if (!offered) return;
        Click("btnFacebookConnect");
        // After the click, 2.5 s of running reach the Linking User scene.
        EngineHost.Run(2.5f);
        Assert.Equal("Linking User", Scene);
    }

    [Fact]
    public void SettingsReadStoreAndShowTheSwitchesAndLogOut()
    {
        // Starts and logs in without Home so that MUSIC can be set to 0 before Home loads and
        // reads it. Sound and notify are left unset here and read as ON.
        Scenes.Start();
        Scenes.Login();
        PlayerPrefs.SetInt(Constance.MUSIC, 0);
        Scenes.Load("Home");

        Assert.Equal("Version: <color=#F5D203>0.1.8</color>", Text("clientVersion"));
        Assert.Equal(("OFF", false), (Text("musicText"), Scenes.Find<Toggle>("tgMusic").isOn));
        Assert.Equal(("ON", true), (Text("soundText"), Scenes.Find<Toggle>("tgSoundFx").isOn));
        Assert.Equal(("ON", true), (Text("notifyText"), Scenes.Find<Toggle>("tgNotify").isOn));
        Click("btnSetting");
        Assert.Equal("ShowDialog", Anim("setting/dialogController"));
        // Setting isOn fires each toggle's change handler. After one step the labels read ON or
        // OFF and the prefs hold 1 or 0.
        Scenes.Find<Toggle>("tgMusic").isOn = true;
        Scenes.Find<Toggle>("tgSoundFx").isOn = false;
        EngineHost.Step();
        Assert.Equal(("ON", 1), (Text("musicText"), PlayerPrefs.GetInt(Constance.MUSIC)));
        Assert.Equal(("OFF", 0), (Text("soundText"), PlayerPrefs.GetInt(Constance.SOUND_FX)));
        Click("btnDone");
        Assert.Equal("HideDialog", Anim("setting/dialogController"));

        Sfs2X.SmartFox sfs = Client();
        // The settings logout matches the profile one: the same client loses its user, and the
        // Authent Scene follows 2.5 s later.
        Click("setting/btnLogout");
        Assert.Null(sfs.MySelf);
        EngineHost.Run(2.5f);
        Assert.Equal("Authent Scene", Scene);
    }

    [Fact]
    public void FilterOkStoresTheChosenGender()
    {
        Scenes.Open("Home");
        Click("btnFilter");
        Assert.Equal("ShowDialog", Anim("dialogFilter"));
        Dropdown gender = Scenes.Find<Dropdown>("dropGender");
        // The option index follows list order, so value 2 is "Female", and 2 is what gets stored
        // as TYPE_FILTER.
        Assert.Equal(new[] { "All", "Male", "Female" }, gender.options.Select(o => o.text));
        gender.value = 2;
        Click("filter/btnOk");
        Assert.Equal(2, PlayerPrefs.GetInt(Constance.TYPE_FILTER));
        Assert.Equal("HideDialog", Anim("dialogFilter"));
    }

    [Fact]
    public void EscapeReturnsHomeThenAsksBeforeQuitting()
    {
        Scenes.Open("Home");
        Click("btnCoint");
        // Buys in the store first, so that its Loading overlay is active when Escape is pressed.
        Click("store/content/categoryView(Clone)/content/item(Clone)/btnBuy");
        GameObject loading = Scenes.Find<Transform>("store/Loading").gameObject;
        // The first Escape from the store hides the loading overlay and returns to position 2 with
        // HomePage shown. No dialog opens, so the response animator still has no state.
        Key();
        Assert.False(loading.activeSelf);
        Assert.Equal(2, NavigateBehaviourScript.instance.position);
        Assert.True(Shown("HomePage"));
        Assert.False(Shown("Home/store"));
        Assert.Null(Scenes.Find<Animator>("responseDialogAnimator").state);

        // Escape on HomePage asks before quitting. Cancel closes the dialog without quitting, and
        // a fresh Escape followed by OK quits.
        Key();
        Assert.Equal(("Are you sure you want to quit?", "CANCEL", "QUIT"), (Text("contentRespond"), Text("LeftText"), Text("RightText")));
        Assert.Equal("ShowDialog", Anim("responseDialogAnimator"));
        Click("btnCancelRespond");
        Assert.Equal("HideDialog", Anim("responseDialogAnimator"));
        Assert.False(Application.quitCalled);
        Key();
        Click("btnOkRespond");
        Assert.True(Application.quitCalled);
    }

    [Fact]
    public void MatchmakingSearchesGivesUpAfterTenSecondsAndGoesToPairing()
    {
        Scenes.Open("Home");
        // The stored filter is read when Play is pressed, and the title goes out as countryCode,
        // giving filterType 1 with countryCode "male".
        PlayerPrefs.SetInt(Constance.TYPE_FILTER, 1);
        PlayerPrefs.SetString(Constance.TITLE_FILTER, "male");
        Click("btnPlay");
        Assert.Equal("{\"filterType\":1,\"countryCode\":\"male\"}", Sent(Constance.CMD_CREATE_MATCH_GOLD_MINER).Single());
        // The search label counts elapsed seconds, so after 3 s it reads "3 s.".
        EngineHost.Run(3);
        Assert.Equal("Looking for a match: 3 s.", Text("matchingText"));
        // The give-up timeout needs this start-of-search confirmation. With it, 10.5 s after Play
        // the search has given up: NoOpponent shows and one cancel is sent.
        Answer(Constance.CMD_GOLDMINER_START_SEARCH, "{}");
        EngineHost.Run(7.5f);
        Assert.True(Shown("matching/NoOpponent"));
        Assert.Single(Sent(Constance.CMD_CANCEL_MATCH_GOLD_MINER));

        Click("matching/btnRetry");
        // Retry resends with the default filter (0 and "all") rather than the stored one, and
        // hides NoOpponent.
        Assert.Equal("{\"filterType\":0,\"countryCode\":\"all\"}", Sent(Constance.CMD_CREATE_MATCH_GOLD_MINER).Last());
        Assert.False(Shown("matching/NoOpponent"));
        // Puts the player in the match room before MATCH_PREPARE. The prepare then stores both
        // players' nation and score, plus the opponent's name, in PlayerPrefs.
        Scenes.Server.PutInRoom(Scenes.Match, Scenes.Player);
        Answer(Constance.CMD_MATCH_PREPARE, "{}");
        Assert.Equal(("VN", 1250, "Digger Two", "US", 980), (PlayerPrefs.GetString("MeNational"), PlayerPrefs.GetInt("MeScore"),
            PlayerPrefs.GetString("UserName"), PlayerPrefs.GetString("UserNational"), PlayerPrefs.GetInt("UserScore")));
        // The switch to Loading Landcsape comes on the step after the prefs are written.
        EngineHost.Step();
        Assert.Equal("Loading Landcsape", Scene);
    }

    [Fact]
    public void CancelAndBackCancelTheSearchAndNoTimeoutWithoutStartedSearch()
    {
        Scenes.Open("Home");
        Click("btnPlay");
        // With no CMD_GOLDMINER_START_SEARCH received, 11 s pass with no cancel sent and no
        // NoOpponent panel, so the timeout never started.
        EngineHost.Run(11);
        Assert.Empty(Sent(Constance.CMD_CANCEL_MATCH_GOLD_MINER));
        Assert.False(Shown("matching/NoOpponent"));
        Click("matching/btnCancel");
        Click("matching/btnBack");
        // Cancel and Back each send their own cancel request, two in total, and the matching panel
        // animates out.
        Assert.Equal(2, Sent(Constance.CMD_CANCEL_MATCH_GOLD_MINER).Length);
        Assert.Equal("HideMatching", Anim("rootAnim"));
    }

    [Theory]
    [InlineData("{\"code\":400}", "Game Room Not Found")]
    [InlineData("{\"code\":4}", "System error!")]
    [InlineData("{\"code\":221}", "Not enough money to buy items!")]
    [InlineData("{\"code\":9,\"message\":\"Server busy\"}", "Server busy")]
    [InlineData("{\"code\":9}", "System error!")]
    public void AnErrorCodeShowsItsMessage(string json, string message)
    {
        Scenes.Open("Home");
        // The error arrives as the answer to CMD_CREATE_MATCH_GOLD_MINER. A message field in the
        // JSON takes precedence over the code's text, and code 9 without one falls back to "System
        // error!".
        Answer(Constance.CMD_CREATE_MATCH_GOLD_MINER, json);
        Assert.True(Shown("respondObject"));
        Assert.Equal(message, Text("contentRespond"));
        Assert.Equal("ShowDialog", Anim("responseDialogAnimator"));
    }

    /// <summary>
    /// Invite payload shared by both invite tests. The replies echo its two fields and add
    /// joinRoom.
    /// </summary>
    const string Invite = "{\"roomName\":\"player2_match\",\"roomMasterName\":\"Digger Two\"}";

    [Fact]
    public void InviteCountsDownAndAcceptJoins()
    {
        Scenes.Open("Home");
        Answer(Constance.CMD_INVITE_MATCH, Invite);
        Assert.Equal("Digger Two invites you to a match!", Text("Home/textContent"));
        Assert.Equal("ShowDialog", Anim("inviteMatchAnim"));
        // The decline countdown starts at 10, so after 2 s it reads 8 s.
        EngineHost.Run(2);
        Assert.Equal("Automatic declined after: 8 s.", Text("tvTimeout"));
        Click("btnAccept");
        // Accepting echoes roomName and roomMasterName back with joinRoom true, sent exactly once.
        Assert.Equal("{\"roomName\":\"player2_match\",\"roomMasterName\":\"Digger Two\",\"joinRoom\":true}", Sent(Constance.CMD_INVITEE_RESULT).Single());
        Assert.Equal("HideDialog", Anim("inviteMatchAnim"));
    }

    [Theory]
    [InlineData("Home/btnCancel")]
    [InlineData("Home/btnClose")]
    [InlineData(null)]
    public void DeclineCloseOrTimeoutAnswersNoOnce(string button)
    {
        Scenes.Open("Home");
        Answer(Constance.CMD_INVITE_MATCH, Invite);
        // A null button means the invite is left to the countdown alone.
        if (button != null) Click(button);
        // 10.5 s is past the 10 s countdown. In every case, including a click followed by that
        // wait, exactly one joinRoom false is sent.
        EngineHost.Run(10.5f);
        Assert.Equal("{\"roomName\":\"player2_match\",\"roomMasterName\":\"Digger Two\",\"joinRoom\":false}", Sent(Constance.CMD_INVITEE_RESULT).Single());
        Assert.Equal("HideDialog", Anim("inviteMatchAnim"));
    }

    [Fact]
    public void PairingShowsBothPlayersThenStartsTheGame()
    {
        string png = Path.Combine(Path.GetTempPath(), "home-avatar.png");
        // A short byte sequence is saved as the local player's avatar, and the asserts below
        // expect it to load as a 3 by 2 texture. The opponent's path points at a file that does
        // not exist.
        File.WriteAllBytes(png, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 3, 0, 0, 0, 2 });
        Scenes.Open("Loading Landcsape", Seed(("users[0].variables.USER_PROFILE.avatarUrl", png), ("users[1].variables.USER_PROFILE.avatarUrl", png + ".missing")));

        Assert.Equal(("Digger Two", "1250", "980"), (Text("otherPlayer"), Text("meScore"), Text("otherPlayerScore")));
        Assert.Equal(("VN", "US"), (Scenes.Find<Image>("meNational").sprite.name, Scenes.Find<Image>("otherPlayerNational").sprite.name));
        Image me = Scenes.Find<Image>("meAvatar");
        // Half a second is allowed for the avatar load. The missing file leaves the opponent's
        // avatar with no sprite.
        EngineHost.Run(0.5f);
        Assert.Equal((3, 2), (me.sprite.texture.width, me.sprite.texture.height));
        Assert.Null(Scenes.Find<Image>("otherPlayerAvatar").sprite);
        // After 0.5 + 4.5 = 5 s in total, the pairing scene hands over to GamePlay.
        EngineHost.Run(4.5f);
        Assert.Equal("GamePlay", Scene);
    }

    [Fact]
    public void PauseAndResumeReportIdleToTheLobby()
    {
        Scenes.Open("Home");
        // Pause then resume each produce one CMD_UPDATE_STATE, idle true then idle false, in that
        // order. Every recorded request targets the lobby room.
        EngineHost.Broadcast("OnApplicationPause", true);
        EngineHost.Broadcast("OnApplicationPause", false);
        Assert.Equal(new[] { "{\"idle\":true}", "{\"idle\":false}" }, Sent(Constance.CMD_UPDATE_STATE));
        Assert.All(Scenes.Server.Requests, r => Assert.Equal(Constance.LOBBY_ROOM, r.Room));
    }

    [Fact]
    public void RankHidesTheBannerAndLoadsRank()
    {
        Scenes.Open("Home");
        Click("btnRank");
        // The rank button hides the banner ad and passes through the Loading scene, and Rank
        // arrives 2.5 s later.
        Assert.Equal(false, GoogleMobileAdsScript.instance.banner);
        Assert.Equal("Loading", Scene);
        EngineHost.Run(2.5f);
        Assert.Equal("Rank", Scene);
    }
}
