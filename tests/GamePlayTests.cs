/*
 * Drives the GamePlay scene against a simulated server to check match start, map placement, claw
 * swing and pull, the opponent's mirrored claw, scores and clock, and support items. Open rewrites
 * the seeded server.json so only `me` has a session and the first room already holds the other
 * user. It records every message the client sends in `sent`, logs in and loads the scene;
 * beforeLoad can set user or room variables before the load. Server, Earn, Points and Opponent
 * each push one server event and step a frame, so the controller has reacted before the next
 * assertion. Cmds lists extension commands the server received, while Sent counts printed messages
 * that contain a key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs 22-27: match start, map, claw, opponent's claw, scores and clock, support items.
public class GamePlayTests
{
    readonly List<string> sent = new List<string>(); // what the client sends, as the host prints it
    GamePlayController c;

    // the GamePlay scene, logged in as `me` (the other seeded user is the opponent)
    void Open(string me = "player1", Action beforeLoad = null)
    {
        var j = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")));
        // Removing every session and giving `me` alone "s-" plus its name makes Scenes.Login sign
        // in as `me`.
        foreach (JObject u in j["users"]) u.Remove("session");
        j["users"].First(u => (string)u["name"] == me)["session"] = "s-" + me;
        // The room's user list becomes just the first seeded name other than `me`, so the opponent
        // is present when the scene loads.
        j["rooms"][0]["users"] = new JArray(j["users"].Select(u => u["name"]).First(n => (string)n != me));
        Scenes.Start(j.ToString());
        // Adding to Log rather than replacing it keeps any handler already set.
        Scenes.Server.Log += sent.Add;
        Scenes.Login();
        beforeLoad?.Invoke();
        Scenes.Load("GamePlay");
        c = GamePlayController.Instance;
    }

    List<string> Cmds => Scenes.Server.Requests.Select(r => r.Cmd).ToList();
    /// <summary>
    /// Quoting the key counts only messages with it as a JSON string, and each message counts once
    /// however often the key appears.
    /// </summary>
    int Sent(string key) => sent.Count(s => s.Contains("\"" + key + "\""));
    PodController Mine => c._localPlayer.GetComponentInChildren<PodController>();
    PodController Theirs => c._remotePlayer.GetComponentInChildren<PodController>();
    /// <summary>
    /// The null-conditional yields null when the renderer has no sprite, which the car state check
    /// expects at 50 points.
    /// </summary>
    static string Art(Transform t, string path) => t.Find(path).GetComponent<SpriteRenderer>().sprite?.name;
    static Transform Slot(string name) => GameObject.Find(name).transform;
    /// <summary>
    /// The stop mark is counted by its clone name; tests expect one more each time a support item
    /// cannot be used.
    /// </summary>
    static int Stops => EngineHost.Objects.Count(g => g.name == "stop(Clone)");

    void Server(string cmd, string json)
    {
        Scenes.Server.SendExtension(Scenes.Player, cmd, json);
        EngineHost.Step();
    }

    void Map()
    {
        Server("CMD_GOLDMINER_GEN_MAP_DONE", "{}");
        // 2.1 seconds covers one second of Ready and one of Go, so the shoot button is up
        // afterwards.
        EngineHost.Run(2.1f);
    }

    void Earn(string user, int type, int id = 0) =>
        Server("CMD_GOLDMINER_EARN_POINT", $"{{\"username\":\"{user}\",\"resultType\":{type},\"pointAdd\":50,\"itemKey\":\"k{id}\",\"itemId\":{id}}}");

    void Points(int mine, int theirs)
    {
        // `mine` is always written for player1 and `theirs` for player2, whichever user `me` is.
        Scenes.Server.SetRoomVariable(Scenes.Match, "MATCH_USER_DATA", $"{{\"player1\":{{\"totalPoint\":{mine}}},\"player2\":{{\"totalPoint\":{theirs}}}}}");
        EngineHost.Step();
    }

    // an object message from the opponent, with the claw data it sends alongside
    void Opponent(string key, JToken value, float x = -2, float y = 2.7f, float angle = 0)
    {
        // POD_DATA gives the claw in the opponent's own coordinates; the tests expect x and angle
        // mirrored on this side, so an angle of 20 shows as -20.
        var m = new JObject { [key] = value, ["POD_DATA"] = JsonUtility.ToJson(new Pod(x, y, angle, false)) };
        Scenes.Server.SendObjectMessage(Scenes.Opponent, Scenes.Match, m.ToString());
        EngineHost.Step();
    }

    void Tap(string slot)
    {
        Input.Touch(Slot(slot).position);
        EngineHost.Step();
    }

    void Shoot() => c.ShootButton.GetComponent<Button>().onClick.Invoke();

    // shoot, let the claw go out a little, put the item in its way
    void Grab(int id)
    {
        Shoot();
        EngineHost.Run(0.2f);
        // Moving the item onto the claw makes the next step register the contact.
        c.listItem[id].transform.position = Mine.transform.position;
        EngineHost.Step();
    }

    /// <summary>
    /// Direction of the transform's right axis in degrees, between -180 and 180.
    /// </summary>
    static float Angle(Transform t) => Mathf.Atan2(t.right.y, t.right.x) * Mathf.Rad2Deg;

    [Fact]
    public void MatchStartSpawnsBothPlayersDressedByWearAndSendsReady()
    {
        Open();
        Transform me = c._localPlayer.transform, them = c._remotePlayer.transform;
        // The opponent stands at the mirrored x and is flipped with localScale.x of -1.
        Assert.Equal(new Vector3(-2, 3.3f, 0), me.position);
        Assert.Equal(new Vector3(2, 3.3f, 0), them.position);
        Assert.Equal(-1, them.localScale.x);
        Assert.Equal("Hat_101_new", Art(me, "PlayerSkin/Hat"));
        Assert.NotNull(me.Find("Pod/Anchor/Anchor_201_medium_down(Clone)"));
        Assert.Equal("Car_default", Art(me, "PlayerSkin/Car"));
        Assert.Equal("Hat_default", Art(them, "PlayerSkin/Hat"));
        Assert.NotNull(them.Find("Pod/Anchor/Anchor_default_new_up(Clone)"));
        Assert.Equal("Car_301", Art(them, "PlayerSkin/Car"));
        Assert.Equal(new[] { "Miner One", "Digger Two" }, new[] { c.Player1NameText.text, c.Player2NameText.text });
        Assert.Equal("AvaDefault", c.P2Avatar2.sprite.name);
        // CMD_USER_READY is expected to be the only command sent on entering the scene.
        Assert.Equal(new[] { "CMD_USER_READY" }, Cmds);
    }

    [Theory]
    [InlineData(101, 4, 2, "Hat_101_new")] // 60 % left
    [InlineData(101, 7, 3, "Hat_101_medium")] // 30 % left
    [InlineData(101, 8, 2, "Hat_101_old")]
    [InlineData(999, 0, 3, "Hat_default")] // no art for it
    public void WearChoosesTheHatAndReadyIsSentOnlyInState2(int item, int used, int state, string hat)
    {
        // With maxUse 10, 4 used leaves 60 % for "new", 7 leaves 30 % for "medium", 8 leaves 20 %
        // for "old"; item 999 falls back to "Hat_default".
        Open(beforeLoad: () =>
        {
            Scenes.Server.SetUserVariable(Scenes.Player, "USER_CHEST_ITEM",
                $"{{\"data\":[{{\"itemId\":{item},\"itemDefineId\":1,\"state\":1,\"maxUse\":10,\"usedCount\":{used}}}]}}");
            Scenes.Server.SetRoomVariable(Scenes.Match, "MATCH_STATE", $"{{\"roomState\":{state}}}");
        });
        Assert.Equal(hat, Art(c._localPlayer.transform, "PlayerSkin/Hat"));
        Assert.Equal(state == 2, Cmds.Contains("CMD_USER_READY"));
    }

    [Theory]
    [InlineData("player1", -3)] // my room: as the map lies
    [InlineData("player2", 3)] // the opponent's room: mirrored
    public void MapPlacesItemsThenReadyGoShootAndANextRoundResetsFirst(string me, float x)
    {
        Open(me);
        Server("CMD_GOLDMINER_GEN_MAP_DONE", "{}");
        Assert.Equal(7, c.listItem.Count);
        // Item 2 lies at x -3 in the map; for player2 it is expected mirrored to 3.
        Assert.Equal(new Vector3(x, -2, 0), c.listItem[2].transform.position);
        Assert.Equal("Background_1", c.background.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Contains("CMD_GOLDMINER_RENDER_MAP_DONE", Cmds);
        Assert.True(c.ReadyText.activeSelf);
        EngineHost.Run(1);
        Assert.True(c.GoText.activeSelf && !c.ReadyText.activeSelf);
        EngineHost.Run(1);
        Assert.True(c.ShootButton.activeSelf && !c.GoText.activeSelf);

        // A bomb in slot 1 and non-zero points come before a second map, which must clear both,
        // destroy the old items and place seven new ones.
        Earn(me, 3, 9);
        Points(120, 80);
        GameObject old = c.listItem[2];
        Map();
        Assert.Equal(0, Slot("Player1SP1").childCount);
        Assert.Equal("0", c.Player1Point.text);
        // Assert.False uses Unity's bool conversion, false once the object is destroyed.
        Assert.False(old);
        Assert.Equal(7, c.listItem.Values.Count(i => i));
        Assert.Equal(2, Cmds.Count(r => r == "CMD_GOLDMINER_RENDER_MAP_DONE"));
    }

    [Fact]
    public void ClawSwingsShootsGrabsPullsSlowedByMassAndDestroysTheItem()
    {
        Open();
        Map();
        float min = 0, max = 0;
        // 300 frames cover a full swing; the extremes are expected between 85 and 87 degrees each
        // way.
        for (int i = 0; i < 300; i++)
        {
            EngineHost.Step();
            min = Math.Min(min, Angle(Mine.transform));
            max = Math.Max(max, Angle(Mine.transform));
        }
        Assert.InRange(max, 85, 87);
        Assert.InRange(min, -87, -85);

        GameObject gold = c.listItem[1]; // mass 4
        Grab(1);
        Assert.Equal("CMD_GOLDMINER_ACTION_ANCHOR_TOUCH_OBJECT", Cmds.Last());
        Assert.Contains("\"k1\"", Scenes.Server.Requests.Last().Params);
        Assert.Equal(1, Sent("ITEM_TRIGGER"));
        Assert.Equal(Mine.transform, gold.transform.parent);
        Vector3 at = Mine.transform.position;
        EngineHost.Step();
        // Pull speed falls with mass: one frame with the mass-4 item moves (7 - 4) × 0.02 = 0.06,
        // checked to three decimals.
        Assert.Equal((7 - 4) * 0.02f, (Mine.transform.position - at).magnitude, 3);

        // By 3 seconds the pull has ended: PULLED is sent, one DESTROY_ITEM goes out, the item is
        // gone and the claw swings again.
        EngineHost.Run(3);
        Assert.Equal("CMD_GOLDMINER_ACTION_PULLED", Cmds.Last());
        Assert.Equal(1, Sent("DESTROY_ITEM"));
        Assert.False(gold);
        Assert.True(Mine.isRotation());
    }

    [Fact]
    public void SupportPullsFillTheFreeSlotReplaceTheOldestAndAMissAfterwardsReturnsEmpty()
    {
        Open();
        Map();
        foreach (int id in new[] { 5, 6, 7 }) // bomb, pull, theft
        {
            Grab(id);
            EngineHost.Run(3);
        }
        Assert.Equal("support_theft(Clone)", Slot("Player1SP1").GetChild(0).name); // the bomb, oldest, replaced
        Assert.Equal("support_pull(Clone)", Slot("Player1SP2").GetChild(0).name);
        Assert.Equal(1, Sent("DESTROY_ITEM"));

        // Hiding items 1 to 4 makes the next shot miss; the claw is expected back swinging after 4
        // seconds with slot 1 still holding its item.
        foreach (int id in new[] { 1, 2, 3, 4 }) c.listItem[id].SetActive(false);
        Shoot();
        EngineHost.Run(4);
        Assert.True(Mine.isRotation());
        Assert.Equal(3, Cmds.Count(x => x == "CMD_GOLDMINER_ACTION_PULLED"));
        Assert.Equal(1, Slot("Player1SP1").childCount);
    }

    [Fact]
    public void OpponentsMessagesMoveTheirClawMirroredAndEmptyTheirSlots()
    {
        Open();
        Map();
        Opponent("POD_SHOOT", 1, angle: 20);
        // The opponent's claw is expected still near its own x of 2 right after the shot.
        Assert.InRange(Theirs.transform.position.x, 1.9f, 2.1f); // its own place, then on its way
        Assert.Equal(-20, Angle(Theirs.transform), 2);
        Assert.False(Theirs.isRotation());

        GameObject gold = c.listItem[1];
        Opponent("ITEM_TRIGGER", 1, 4, -0.5f, 20);
        Assert.Equal(Theirs.transform, gold.transform.parent);
        // x 4 in the message shows as -4 here, the mirrored position.
        Assert.Equal(-4, Theirs.transform.position.x, 1);
        EngineHost.Run(4);
        Assert.False(gold);
        Assert.True(Theirs.isRotation());

        Opponent("DESTROY_ITEM", 2);
        Assert.False(c.listItem[2]);

        // The opponent gets an x2 item and a theft item. Its messages name its own slots
        // Player1SP1 and SP2, which here are the Player2 slots, and using both empties them.
        Earn("player2", 1, 10);
        Earn("player2", 2, 11);
        Opponent("X2SPEED", "Player1SP1");
        Assert.True(Theirs.checkIsX2());
        Assert.True(Theirs.transform.Find("X2").GetComponent<SpriteRenderer>().enabled);
        Opponent("THEFT_GOLD", "Player1SP2");
        Assert.Equal(0, Slot("Player2SP1").childCount + Slot("Player2SP2").childCount);

        Earn("player2", 3, 12);
        Shoot();
        EngineHost.Run(0.2f);
        // A bomb thrown while this claw is out sends it back to swinging, empties the opponent's
        // slot and spawns Boom2.
        Opponent("THROW_BOOM", "Player1SP1");
        Assert.True(Mine.isRotation());
        Assert.Equal(0, Slot("Player2SP1").childCount);
        Assert.Contains(EngineHost.Objects, g => g.name == "Boom2(Clone)");

        Opponent("POD_SHOOT", 1, angle: 10);
        // RESETPOD after a shot returns the opponent's claw to swinging.
        Opponent("RESETPOD", 1, angle: 10);
        Assert.True(Theirs.isRotation());
    }

    [Fact]
    public void ScoresCarStateClockAndEarnedPoints()
    {
        Open();
        Points(60, 250);
        Assert.Equal(new[] { "60", "250" }, new[] { c.Player1Point.text, c.Player2Point.text });
        // 60 points shows G1 and 250 shows G3; the thresholds test adds that 50 shows no sprite
        // and 150 shows G2.
        Assert.Equal("G1", Art(c._localPlayer.transform, "PlayerSkin/Car_State"));
        Assert.Equal("G3", Art(c._remotePlayer.transform, "PlayerSkin/Car_State"));

        Scenes.Server.SetRoomVariable(Scenes.Match, "MATCH_STATE", "{\"roomState\":3,\"timeCountDown\":10}");
        EngineHost.Step();
        Assert.Equal(new[] { "10", "10" }, new[] { c.TimeDown.text, c.TimeCountDown.text });
        Assert.Equal(Color.red, c.TimeDown.color);
        // The countdown sound is expected at 10 seconds; the thresholds test expects none at 11 or
        // at 5, though 5 is also red.
        Assert.Contains(SoundController.instance.GetComponent<AudioSource>().played, a => a.name == "timeCountDown");

        // A plain point gain shows +50 in green on the earner's label alone.
        Earn("player2", 0);
        Assert.Equal("+50", c.addScorePlayer2.text);
        Assert.Equal(Color.green, c.addScorePlayer2.color);
        Assert.True(c.addScorePlayer2.gameObject.activeSelf && !c.addScorePlayer1.gameObject.activeSelf);
        Earn("player1", 2, 9);
        Assert.Equal("Theft", Slot("Player1SP1").GetChild(0).tag);
        Earn("player2", 1, 10);
        Assert.Equal("Pull", Slot("Player2SP1").GetChild(0).tag);
    }

    [Theory]
    [InlineData(50, null, 11, false)]
    [InlineData(150, "G2", 5, true)]
    public void CarStateAndClockThresholds(int points, string car, int clock, bool red)
    {
        Open();
        Points(points, 0);
        Scenes.Server.SetRoomVariable(Scenes.Match, "MATCH_STATE", $"{{\"roomState\":3,\"timeCountDown\":{clock}}}");
        EngineHost.Step();
        Assert.Equal(car, Art(c._localPlayer.transform, "PlayerSkin/Car_State"));
        Assert.Equal(red ? Color.red : Color.white, c.TimeDown.color);
        Assert.Empty(SoundController.instance.GetComponent<AudioSource>().played.Where(a => a.name == "timeCountDown"));
    }

    [Fact]
    public void SupportSlotsUseBombX2AndTheftOrShowTheStopMark()
    {
        Open();
        Earn("player1", 3, 9); // bomb: slot 1
        Earn("player1", 1, 10); // x2: slot 2
        // The bomb is refused while the opponent's claw is swinging, shows a stop mark and sends
        // no THROW_BOOM.
        Tap("Player1SP1"); // their claw swings: no bomb
        Assert.Equal(1, Stops);
        Assert.Equal(0, Sent("THROW_BOOM"));

        Opponent("POD_SHOOT", 1);
        Tap("Player1SP1");
        Assert.Contains(sent, s => s.Contains("{\"THROW_BOOM\":\"Player1SP1\"}"));
        Assert.True(Theirs.isRotation());
        Assert.Equal(0, Slot("Player1SP1").childCount);

        Tap("Player1SP2");
        Assert.Contains(sent, s => s.Contains("{\"X2SPEED\":\"Player1SP2\"}"));
        Assert.True(Mine.checkIsX2());
        Earn("player1", 1, 11);
        Tap("Player1SP1"); // already x2
        Assert.Equal(2, Stops);
        Assert.Equal(1, Sent("X2SPEED"));

        // With the opponent at 0 points the theft is refused; after they reach 120 it sends
        // USE_SUPPORT with key k12 and a THEFT_GOLD message.
        Earn("player1", 2, 12); // theft: slot 2
        Tap("Player1SP2"); // they have nothing yet
        Assert.Equal(3, Stops);
        Points(300, 120);
        Tap("Player1SP2");
        Assert.Equal("CMD_GOLDMINER_ACTION_USE_SUPPORT", Cmds.Last());
        Assert.Contains("\"k12\"", Scenes.Server.Requests.Last().Params);
        Assert.Contains(sent, s => s.Contains("{\"THEFT_GOLD\":\"Player1SP2\"}"));

        Server("CMD_GOLDMINER_THIEF", "{\"stolenPoint\":40,\"playerStole\":\"player1\"}");
        // The player named in playerStole gets "+" and the other "-" the stolen amount.
        Assert.Equal(new[] { "+40", "-40" }, new[] { c.addScorePlayer1.text, c.addScorePlayer2.text });
        Server("CMD_GOLDMINER_THIEF", "{\"stolenPoint\":30,\"playerStole\":\"player2\"}");
        Assert.Equal(new[] { "-30", "+30" }, new[] { c.addScorePlayer1.text, c.addScorePlayer2.text });
    }

    [Fact]
    public void AfterATheftTheNextFullSlotReplacesTheOldestItem()
    {
        Open();
        // The opponent's 120 points let the theft in slot 1 be used, freeing that slot.
        Points(0, 120);
        Earn("player1", 2, 9); // theft: slot 1
        Earn("player1", 3, 10); // bomb: slot 2
        Tap("Player1SP1");
        Earn("player1", 1, 11); // slot 1 again
        // Slot 1 refilled with id 11 is newer than the bomb, so the next item replaces the bomb in
        // slot 2.
        Earn("player1", 1, 12); // both full: the bomb is the oldest
        Assert.Equal("Pull", Slot("Player1SP2").GetChild(0).tag);
        Assert.Equal(11, Slot("Player1SP1").GetChild(0).GetComponent<ItemScript>().itemInfor.getId());
    }
}
