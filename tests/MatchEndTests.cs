// Jobs 28-32: bot opponent, results, play again and quit, emojis, sound; each driven as the host drives the GamePlay scene.
using System.Collections.Generic;
using System.Linq;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using Xunit;

public class MatchEndTests
{
    /// <summary>
    /// Match data for both players: player1 has 120 points, match score 2 and last round 1, and
    /// player2 has 40, 1 and 2. The win test reads "POINT: 120" and the 2 to 1 score from it, and
    /// the tie test rewrites parts of it.
    /// </summary>
    const string Scores = "{\"player1\":{\"totalPoint\":120,\"matchScore\":2,\"lastRoundResult\":1},\"player2\":{\"totalPoint\":40,\"matchScore\":1,\"lastRoundResult\":2}}";

    // the GamePlay scene with the map rendered and the ready/go sequence over
    static GamePlayController Play()
    {
        Scenes.Open("GamePlay");
        // Answering the map generation and running 2.5 s is what brings the players and
        // ShootButton up. The emoji test, which needs the scene before that point, opens it
        // without this helper.
        Answer("CMD_GOLDMINER_GEN_MAP_DONE");
        EngineHost.Run(2.5f);
        return GamePlayController.Instance;
    }

    /// <summary>
    /// Unlike HomeTests, each helper here runs 0.1 s of host time instead of a single step.
    /// </summary>
    static void Answer(string cmd, string json = "{}")
    {
        Scenes.Server.SendExtension(Scenes.Player, cmd, json);
        EngineHost.Run(0.1f);
    }

    static void RoomVar(string name, string json)
    {
        Scenes.Server.SetRoomVariable(Scenes.Match, name, json);
        EngineHost.Run(0.1f);
    }

    static void Click(string name)
    {
        Scenes.Find<Button>(name).onClick.Invoke();
        EngineHost.Run(0.1f);
    }

    /// <summary>
    /// Parses each matching request's params, so tests can read fields such as key, botAction and
    /// type.
    /// </summary>
    static List<JObject> Sent(string cmd) => Scenes.Server.Requests.Where(r => r.Cmd == cmd).Select(r => JObject.Parse(r.Params)).ToList();
    static PodController Pod(GameObject player) => player.GetComponentInChildren<PodController>();
    /// <summary>
    /// Names of the clips the component's AudioSource has played, in play order.
    /// </summary>
    static List<string> Played(Component c) => c.GetComponent<AudioSource>().played.Select(a => a.name).ToList();
    static List<GameObject> Named(string name) => EngineHost.Objects.Where(g => g.name == name).ToList();

    [Fact]
    public void BotPullShootsTheRemoteClawAndReportsItsCatch()
    {
        GamePlayController game = Play();
        // The opponent's POD_DATA object message sets the remote pod's x, y and angle before the
        // bot pull.
        Scenes.Server.SendObjectMessage(Scenes.Opponent, Scenes.Match, "{\"POD_DATA\":\"{\\\"x\\\":-2,\\\"y\\\":2.7,\\\"angle\\\":25}\"}");
        // After CMD_BOT_PULL and 3 s, this client reports the catch of item k3 once as touched and
        // once as pulled, both flagged botAction. Item 3 leaves listItem and the remote pod is
        // rotating again.
        Answer("CMD_BOT_PULL");
        EngineHost.Run(3);
        JObject touch = Sent("CMD_GOLDMINER_ACTION_ANCHOR_TOUCH_OBJECT").Single(), pulled = Sent("CMD_GOLDMINER_ACTION_PULLED").Single();
        Assert.Equal(("k3", true), ((string)touch["key"], (bool)touch["botAction"]));
        Assert.Equal(("k3", true, 1), ((string)pulled["key"], (bool)pulled["botAction"], (int)pulled["type"]));
        Assert.False(game.listItem[3]);
        Assert.True(Pod(game._remotePlayer).isRotation());
    }

    [Theory]
    [InlineData(1, 6, false, true)]
    [InlineData(2, 7, false, true)]
    [InlineData(3, 5, false, false)]
    [InlineData(3, 5, true, true)]
    public void BotSupportActsAndReportsUnlessItsBombMeetsMySwingingClaw(int subType, int id, bool iShoot, bool acts)
    {
        GamePlayController game = Play();
        // Shooting first means the local claw is no longer swinging when the support arrives.
        if (iShoot) Click("ShootButton");
        // Payload: id and key "k<id>" name the item, and sub_type picks the effect. Only sub_type
        // 1 turns on the remote pod's x2 check, and only a sub_type 3 that acts plays "boom".
        Answer("CMD_BOT_USE_SUPPORT", $"{{\"id\":{id},\"key\":\"k{id}\",\"sub_type\":{subType}}}");
        EngineHost.Run(0.4f);
        List<JObject> used = Sent("CMD_GOLDMINER_ACTION_USE_SUPPORT");
        // Acting means one USE_SUPPORT report with the item's key and botAction true, and the item
        // gone from listItem. Sub_type 3 while my claw still swings reports nothing and keeps the
        // item.
        Assert.Equal(acts ? new[] { ("k" + id, true) } : new (string, bool)[0], used.Select(u => ((string)u["key"], (bool)u["botAction"])));
        Assert.Equal(acts, !game.listItem[id]);
        Assert.Equal(subType == 1, Pod(game._remotePlayer).checkIsX2());
        Assert.Equal(subType == 3 && acts, Played(SoundController.instance).Contains("boom"));
        // In every case the local pod is rotating by the end.
        Assert.True(Pod(game._localPlayer).isRotation());
    }

    [Fact]
    public void WinShowsItsPanelAndAdThenMatchEndShowsTheResult()
    {
        GamePlayController game = Play();
        // MATCH_USER_DATA is set before the result, so the win panel's POINT shows player1's total
        // of 120.
        RoomVar("MATCH_USER_DATA", Scores);
        // Result 1 is a win: rewards show as "+15" and "+300", one confetti blast appears and
        // noticeWin plays. One interstitial is counted even with showAds 0, while the loss and tie
        // cases with showAds 1 count none.
        Answer("CMD_GOLDMINER_GAME_REUSLT", "{\"roundResult\":1,\"pointReward\":15,\"goldReward\":300,\"showAds\":0}");
        Assert.True(game.WinPanel.activeSelf && game.BgEndMatch.activeSelf);
        Assert.False(game.ShootButton.activeSelf);
        Assert.Equal(("POINT: 120", "+15", "+300"), (game.PointEndWin.text, game.PointWinTxt.text, game.GoldWinTxt.text));
        Assert.Single(Named("ConfettiBlastRainbow(Clone)"));
        Assert.Contains("noticeWin", Played(SoundController.instance));
        Assert.Equal(1, GoogleMobileAdsScript.instance.interstitials);

        // roomState 7 ends the match: both players hide and the result panel shows 2 to 1 with the
        // win and lost sprites.
        RoomVar("MATCH_STATE", "{\"roomState\":7}");
        Assert.False(game._localPlayer.activeSelf || game._remotePlayer.activeSelf);
        Assert.True(game.ResultMatchPanel.activeSelf);
        Assert.Equal(("2", "1"), (game.Player1Win.text, game.Player2Win.text));
        Assert.Equal(("MatchStateWin", "MatchStateLost", "MatchResulWin"), (game.MatchStateP1.sprite.name, game.MatchStateP2.sprite.name, game.WINLOSTIMAGE.sprite.name));
    }

    [Theory]
    [InlineData(2, "LostPanel", "noticeLost")]
    [InlineData(0, "TiePanel", null)]
    public void LossOrTieShowsItsPanelWithoutConfettiOrAd(int result, string panel, string sound)
    {
        GamePlayController game = Play();
        // No MATCH_USER_DATA is set here, so the end point reads "POINT: 0", and the -5 reward
        // keeps its sign.
        Answer("CMD_GOLDMINER_GAME_REUSLT", $"{{\"roundResult\":{result},\"pointReward\":-5,\"goldReward\":0,\"showAds\":1}}");
        Assert.Equal(new[] { panel }, new[] { game.WinPanel, game.LostPanel, game.TiePanel }.Where(p => p.activeSelf).Select(p => p.name));
        Assert.Equal(("POINT: 0", "-5"), result == 2 ? (game.PointEndLost.text, game.PointLostTxt.text) : (game.PointEndTie.text, game.PointTieTxt.text));
        // A loss plays noticeLost, while a tie plays no notice clip at all.
        Assert.Equal(sound, Played(SoundController.instance).FirstOrDefault(s => s.StartsWith("notice")));
        Assert.Empty(Named("ConfettiBlastRainbow(Clone)"));
        Assert.Equal(0, GoogleMobileAdsScript.instance.interstitials);
    }

    [Fact]
    public void MatchEndShowsOnceAndAnEvenMatchScoreMarksATie()
    {
        GamePlayController game = Play();
        // Rewrites player1 to match score 1 and last round 0, leaving player2's 2 untouched. The 1
        // to 1 score then gives tie sprites for both players and a tie result.
        RoomVar("MATCH_USER_DATA", Scores.Replace("\"matchScore\":2", "\"matchScore\":1").Replace("\"lastRoundResult\":1", "\"lastRoundResult\":0"));
        RoomVar("MATCH_STATE", "{\"roomState\":7}");
        Assert.Equal(("1", "MatchStateTie", "MatchStateTie", "MatchResultTie"), (game.Player1Win.text, game.MatchStateP1.sprite.name, game.MatchStateP2.sprite.name, game.WINLOSTIMAGE.sprite.name));
        // A second roomState 7 after restoring 2 to 1 changes nothing: the panel keeps "1" and the
        // tie image, so the result is filled only once.
        RoomVar("MATCH_USER_DATA", Scores);
        RoomVar("MATCH_STATE", "{\"roomState\":7}");
        Assert.Equal(("1", "MatchResultTie"), (game.Player1Win.text, game.WINLOSTIMAGE.sprite.name));
    }

    [Fact]
    public void PlayAgainSendsReadyOnceBackZoneTogglesAndQuitGoesHome()
    {
        GamePlayController game = Play();
        // Counted relative to what was already sent, so only requests from these clicks are
        // compared.
        int before = Sent("CMD_USER_READY").Count;
        Click("PlayAgain");
        Click("PlayAgain");
        Assert.Equal(before + 1, Sent("CMD_USER_READY").Count);
        // A replay invite after my own ready reads as waiting for the opponent: my ready mark
        // shows and theirs does not.
        Answer("CMD_USER_INVITE_REPLAY");
        Assert.Equal("WAITING OPPONENT!", game.PlayAgainText.text);
        Assert.True(game.ReadyPlayer1.activeSelf);
        Assert.False(game.ReadyPlayer2.activeSelf);

        Click("btnBack");
        Assert.True(game.BackZone.activeSelf);
        Click("BackZone/btnCancel");
        Assert.False(game.BackZone.activeSelf);
        // Escape is pressed with BackZone closed before Quit is clicked.
        Input.PressKey(KeyCode.Escape);
        EngineHost.Step();
        Click("BackZone/btnQuit");
        // Quit stores Home as the next scene and goes through Loading, which reaches Home 2.5 s
        // later.
        Assert.Equal(("Loading", "Home"), (SceneManager.GetActiveScene().name, PlayerPrefs.GetString(Constance.SCENE_NAME)));
        EngineHost.Run(2.5f);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void AfterTheMatchResultTheNextMapStartsANewRound()
    {
        GamePlayController game = Play();
        RoomVar("MATCH_STATE", "{\"roomState\":7}");
        Assert.False(game._localPlayer.activeSelf);
        // Counted relative, so only the reply to the next map is compared.
        int renders = Sent("CMD_GOLDMINER_RENDER_MAP_DONE").Count;
        // A new map after the result answers with exactly one CMD_GOLDMINER_RENDER_MAP_DONE and
        // shows both players again.
        Answer("CMD_GOLDMINER_GEN_MAP_DONE");
        Assert.Equal(renders + 1, Sent("CMD_GOLDMINER_RENDER_MAP_DONE").Count);
        Assert.True(game._localPlayer.activeSelf && game._remotePlayer.activeSelf);
    }

    [Fact]
    public void OpponentReadyFirstAsksToJoinAndTheOpponentLeavingDisablesPlayAgain()
    {
        GamePlayController game = Play();
        // Without my ready, the replay invite means the opponent is ready first: the text reads
        // "JOIN NOW!", their mark shows and okeClip plays.
        Answer("CMD_USER_INVITE_REPLAY");
        Assert.Equal("JOIN NOW!", game.PlayAgainText.text);
        Assert.True(game.ReadyPlayer2.activeSelf);
        Assert.False(game.ReadyPlayer1.activeSelf);
        Assert.Contains("okeClip", Played(SoundController.instance));

        // Dropping the opponent disables PlayAgain and changes its text, while the scene stays on
        // GamePlay.
        Scenes.Server.Drop(Scenes.Opponent);
        EngineHost.Run(0.1f);
        Assert.Equal("OPPONENT QUITTED!", game.PlayAgainText.text);
        Assert.False(game.PlayAgain.interactable);
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EmojiButtonsSendAndShowMineOpponentsShowAtTheirsAndGameOverMovesBoth()
    {
        Scenes.Open("GamePlay");
        var emoji = Scenes.Find<EmojiController>("Emoji");
        // Four distinct points let each assert tell which anchor an emoji used: the first pair
        // during play, and the second pair after the match ends.
        Vector3 mine = new(-4, 2, 0), theirs = new(4, 2, 0), mineOver = new(-4, -2, 0), theirsOver = new(4, -2, 0);
        (emoji.Player1EmojiPos.position, emoji.Player2EmojiPos.position, emoji.Player1EmojiPos2.position, emoji.Player2EmojiPos2.position) = (mine, theirs, mineOver, theirsOver);
        var log = new List<string>();
        // Collects the server log so the outgoing public message can be checked.
        Scenes.Server.Log += log.Add;
        foreach (string e in new[] { "Sad", "Happy", "Cry", "Angry" })
        {
            Click("btn" + e);
            // Each button sends a public message "Emoji_<name>" and shows its own clone at my
            // anchor.
            Assert.Contains(Scenes.Player + " > PublicMessageRequest Emoji_" + e, log);
            Assert.Equal(mine, Named("emoji" + e + "(Clone)").Single().transform.position);
        }
        // After 2 s every emoji clone is gone.
        EngineHost.Run(2);
        Assert.DoesNotContain(EngineHost.Objects, g => g.name.StartsWith("emoji") && g.name.EndsWith("(Clone)"));

        Scenes.Server.SendPublicMessage(Scenes.Opponent, Scenes.Match, "Emoji_Cry");
        // Only the "Emoji_" message spawns a clone. Plain chat such as "hello" is ignored, leaving
        // a single clone at the opponent's anchor.
        Scenes.Server.SendPublicMessage(Scenes.Opponent, Scenes.Match, "hello");
        EngineHost.Run(0.1f);
        Assert.Equal(new[] { theirs }, EngineHost.Objects.Where(g => g.name.StartsWith("emoji") && g.name.EndsWith("(Clone)")).Select(g => g.transform.position));

        // Once roomState 7 arrives, both my emojis and the opponent's use the second pair of
        // anchors.
        RoomVar("MATCH_STATE", "{\"roomState\":7}");
        Click("btnHappy");
        Scenes.Server.SendPublicMessage(Scenes.Opponent, Scenes.Match, "Emoji_Sad");
        EngineHost.Run(0.1f);
        Assert.Equal((mineOver, theirsOver), (Named("emojiHappy(Clone)").Single().transform.position, Named("emojiSad(Clone)").Single().transform.position));

        // With the EmojiController destroyed, an opponent emoji no longer spawns anything.
        Object.Destroy(emoji);
        EngineHost.Step();
        Scenes.Server.SendPublicMessage(Scenes.Opponent, Scenes.Match, "Emoji_Angry");
        EngineHost.Run(0.1f);
        Assert.Empty(Named("emojiAngry(Clone)"));
    }

    [Fact]
    public void EachEventPlaysItsClip()
    {
        GamePlayController game = Play();
        Click("ShootButton");
        EngineHost.Run(2);
        Answer("CMD_GOLDMINER_EARN_POINT", "{\"username\":\"player1\",\"resultType\":0,\"pointAdd\":600}");
        RoomVar("MATCH_STATE", "{\"roomState\":3,\"timeCountDown\":10}");
        // Effect clips play on SoundController's source in the order the events happened, and
        // background music plays on the game's own source. Both volumes are 1 here.
        Assert.Equal(new[] { "letgo", "shootClip", "triggerGold", "addScore", "timeCountDown" }, Played(SoundController.instance));
        Assert.Equal(new[] { "backgroundmusic" }, Played(game));
        Assert.Equal((1f, 1f), (SoundController.instance.GetComponent<AudioSource>().volume, game.GetComponent<AudioSource>().volume));
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 0)]
    public void SoundFxAndMusicPrefsSetTheVolumesAtEachMatch(int soundFx, int music)
    {
        Scenes.Start();
        Scenes.Login();
        // Each case loads GamePlay twice, the second time with the two prefs swapped, so a later
        // load in the same session must pick up the changed values. Volumes are compared as ints,
        // 0 or 1.
        foreach (var (fx, mus) in new[] { (soundFx, music), (music, soundFx) })
        {
            PlayerPrefs.SetInt(Constance.SOUND_FX, fx);
            PlayerPrefs.SetInt(Constance.MUSIC, mus);
            Scenes.Load("GamePlay");
            Assert.Equal((fx, mus), ((int)SoundController.instance.GetComponent<AudioSource>().volume, (int)GamePlayController.Instance.GetComponent<AudioSource>().volume));
        }
    }
}
