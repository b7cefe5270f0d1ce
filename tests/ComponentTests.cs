/*
 * Drives game components through a headless engine host and checks what they leave behind. Most
 * tests start with Scenes.Start or Scenes.Open, add components to game objects, advance game time
 * with EngineHost.Step or EngineHost.Run, then assert on transforms, UI state, PlayerPrefs or
 * console output. The stubs act as observers: AdsConfigServer captures request headers,
 * GoogleMobileAdsScript, ToastHelper and AppstoreHandler record calls, and Scenes.Server, an
 * in-process SFSServer, holds the logged-in player's variables. Components that only print are
 * checked through Log.
 */
using System;
using System.IO;
using System.Reflection;
using DefaultNamespace;
using Example;
using Newtonsoft.Json.Linq;
using Sfs2X;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Utils.Common;
using Xunit;

public class ComponentTests
{
    /// <summary>
    /// Console.SetOut is process-wide, so the swap catches every write made while run executes.
    /// Restoring the old writer in finally means a thrown assertion or exception cannot leave later
    /// tests writing into this StringWriter.
    /// </summary>
    static string Log(Action run)
    {
        var w = new StringWriter();
        TextWriter old = Console.Out;
        Console.SetOut(w);
        try { run(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

    static void Ads(string url)
    {
        // api is a private instance field, so it is set by reflection. If it were renamed,
        // GetField would return null and SetValue would throw NullReferenceException before any
        // request is made.
        Scenes.Add<AdsBehaviour>("Ads", a => typeof(AdsBehaviour).GetField("api", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(a, url));
        // Callers get only this one step. They expect the request, its answer and the resulting
        // log line to happen within Scenes.Add and this step, because Log captures output only
        // while Ads runs.
        EngineHost.Step();
    }

    /// <summary>
    /// Reads the z rotation from the direction of the local x axis, in degrees between -180 and
    /// 180; a right vector of (0.866, 0.5) gives 30.
    /// </summary>
    static float Angle(Transform t) => Mathf.Atan2(t.right.y, t.right.x) * Mathf.Rad2Deg;

    [Fact]
    public void SplashAdsConfigurationStoresUnitKeysAndFlagsAndStartsAds()
    {
        // Opening Splash is expected to copy the ads configuration into PlayerPrefs and to call
        // initAdmob(true) on the ads plug-in stub.
        Scenes.Open("Splash");
        Assert.Equal("ca-app-pub-test~1", PlayerPrefs.GetString(Constance.ADMOB_APP_ID));
        Assert.Equal("banner-key", PlayerPrefs.GetString(Constance.BANNER_UNIT));
        Assert.Equal("interstitial-key", PlayerPrefs.GetString(Constance.INTERSTITIAL_UNIT));
        Assert.Equal("rewarded-key", PlayerPrefs.GetString(Constance.REWARDED_UNIT));
        Assert.Equal(1, PlayerPrefs.GetInt(Constance.BANNER_FLAG));
        Assert.Equal(2, PlayerPrefs.GetInt(Constance.INTERSTITIAL_FLAG));
        // The rewarded flag must be absent, not stored as 0, so writing a default value for it
        // would fail this test.
        Assert.False(PlayerPrefs.HasKey(Constance.REWARDED_FLAG));
        Assert.True(GoogleMobileAdsScript.instance.admob);
    }

    /// <summary>
    /// Each row pairs a result code with the label expected after "Ads -----". Code 9 has no label
    /// of its own, and code 0 with state 0 reports STATE: OFF instead of starting ads. Labels are
    /// compared verbatim, spelling included.
    /// </summary>
    [Theory]
    [InlineData("{\"result\":{\"code\":-1}}", "SYSTEM_ERROR")]
    [InlineData("{\"result\":{\"code\":2}}", "AUTHEN_ERRROR")]
    [InlineData("{\"result\":{\"code\":4}}", "BAD_REQUEST")]
    [InlineData("{\"result\":{\"code\":304}}", "DATA_NOT_FOUND")]
    [InlineData("{\"result\":{\"code\":305}}", "DATA_INVALID")]
    [InlineData("{\"result\":{\"code\":401}}", "DEVICE_NOT_SUPPORT")]
    [InlineData("{\"result\":{\"code\":9}}", "UNKNOW ERROR")]
    [InlineData("{\"result\":{\"code\":0},\"data\":{\"state\":0,\"config\":\"{}\"}}", "STATE: OFF")]
    public void AdsSignsItsRequestAndLogsEachAnswerWithoutStartingAds(string answer, string log)
    {
        Scenes.Start();
        using var server = new AdsConfigServer(answer);
        Assert.Contains("Ads ----- " + log, Log(() => Ads(server.Url)));
        Assert.Equal("YOUR_APP_CODE", server.Headers["app_code"]);
        // The checksum is recomputed from the request_time header the component actually sent, so
        // the test needs no clock: it expects the MD5 of BundleId followed by that time text.
        Assert.Equal(Constance.ConvertStringtoMD5(Constance.BundleId + server.Headers["request_time"]), server.Headers["checksum"]);
        // admob stays null until initAdmob is called on the stub, so null means none of these
        // answers started ads.
        Assert.Null(GoogleMobileAdsScript.instance.admob);
    }

    [Fact]
    public void AdsWithoutInternetSendsNothing()
    {
        Scenes.Start();
        // Reachability is set to NotReachable before the component is added, so no request may
        // leave it.
        Application.internetReachability = NetworkReachability.NotReachable;
        using var server = new AdsConfigServer("{\"result\":{\"code\":0}}");
        Assert.Contains("Check internet connection", Log(() => Ads(server.Url)));
        // Headers is assigned only when the stub server receives a request, so null proves nothing
        // was sent.
        Assert.Null(server.Headers);
    }

    [Fact]
    public void AdsServerErrorStatusStartsNoAdsAndRaisesNothing()
    {
        Scenes.Start();
        using var server = new AdsConfigServer("{}", 500);
        string log = Log(() => Ads(server.Url));
        // Headers being set shows the request was made. The 500 answer with an empty JSON body
        // must then end quietly, with no "Error" in the log and no ads started.
        Assert.NotNull(server.Headers);
        Assert.DoesNotContain("Error", log);
        Assert.Null(GoogleMobileAdsScript.instance.admob);
    }

    [Fact]
    public void ToastFadesInStaysFadesOutThenPluginToastAndStorePage()
    {
        Scenes.Start();
        // These stubs keep their last values in static fields across tests, so they are cleared
        // before this test reads them.
        ToastPlugin.ToastHelper.last = AppstoreHandler.lastOpened = null;
        Text txt = Scenes.Add<Toast>("Toast", t => t.txt.color = Color.red).txt;
        // The toast's timeline from 0 s: at 0.26 s it shows Hello, partly faded in, with its red
        // kept. At 1.76 s it is fully opaque, at 2.66 s it is fading out, and at 3.06 s the text
        // is disabled.
        EngineHost.Run(0.26f);
        Assert.Equal("Hello", txt.text);
        Assert.True(txt.enabled);
        Assert.InRange(txt.color.a, 0.1f, 0.9f);
        Assert.Equal((1f, 0f, 0f), (txt.color.r, txt.color.g, txt.color.b));
        EngineHost.Run(1.5f);
        Assert.Equal(1f, txt.color.a);
        EngineHost.Run(0.9f);
        Assert.InRange(txt.color.a, 0.1f, 0.9f);
        EngineHost.Run(0.4f);
        Assert.False(txt.enabled);
        // Color.red has alpha 1, so the toast must restore its full starting colour after fading
        // instead of leaving it transparent.
        Assert.Equal(Color.red, txt.color);

        Scenes.Add<ToastExample>("ToastExample").Toast();
        Assert.Equal("This is a Toast", ToastPlugin.ToastHelper.last);
        var store = Scenes.Add<AppstoreTestScene>("AppstoreTest");
        // Back opens no store page. ViewApp opens the Android id on the default platform and the
        // iOS id once the platform is switched to IPhonePlayer.
        store.OnButtonClick("Back");
        Assert.Null(AppstoreHandler.lastOpened);
        store.OnButtonClick("ViewApp");
        Assert.Equal(store.m_appID_Android, AppstoreHandler.lastOpened);
        Application.platform = RuntimePlatform.IPhonePlayer;
        store.OnButtonClick("ViewApp");
        Assert.Equal(store.m_appID_IOS, AppstoreHandler.lastOpened);
    }

    [Theory]
    [InlineData(true, LocationServiceStatus.Running, 21.03f, 105.85f)]
    [InlineData(false, LocationServiceStatus.Running, 0f, 0f)]
    [InlineData(true, LocationServiceStatus.Failed, 0f, 0f)]
    [InlineData(true, LocationServiceStatus.Initializing, 0f, 0f)]
    public void LocationStoredOnlyWhenTheDeviceAnswersInTime(bool enabled, LocationServiceStatus after2s, float lat, float lng)
    {
        Scenes.Start();
        // Both settings are made before the component is added, so it sees this device state from
        // its first frame.
        Input.location.isEnabledByUser = enabled;
        Input.location.lastData = new LocationInfo { latitude = 21.03f, longitude = 105.85f };
        var location = Scenes.Add<LocationService>("Location");
        EngineHost.Run(2);
        // Two seconds in, an enabled service is expected to have been started and to be in
        // Initializing; a disabled one is not checked here.
        if (enabled) Assert.Equal(LocationServiceStatus.Initializing, Input.location.status);
        Input.location.status = after2s;
        // The status is then forced and 20 more seconds pass. Only the enabled, Running row stores
        // 21.03 and 105.85. A disabled service, a Failed one, or one still Initializing at 22 s
        // leaves both values at 0.
        EngineHost.Run(20);
        Assert.Equal(lat, location.lat);
        Assert.Equal(lng, location.lng);
    }

    [Theory]
    [InlineData(typeof(AnchorLightEffect), "AnchorLightEffect", 2f)]
    [InlineData(typeof(DiamondGreenEffect), "DiamondGreenEffect", 1f)]
    [InlineData(typeof(GoldEffect), "GoldEffect", 1f)]
    [InlineData(typeof(Gold2Effect), "Gold2Effect", 1f)]
    [InlineData(typeof(RubyEffect), "RubyEffect", 1f)]
    [InlineData(typeof(RandomCreateEffect), "CircleAE", 1f)]
    public void EffectsSpawnUnderTheirObjectAndGoAfterTheirLife(Type effect, string prefab, float life)
    {
        Scenes.Start();
        var holder = new GameObject("Holder");
        holder.transform.position = new Vector3(2, 3, 0);
        holder.AddComponent(effect);
        Transform spawned = null;
        // Spawn time differs per effect, so the loop steps until the holder has a child, stopping
        // as soon as one appears or after 600 steps.
        for (int i = 0; i < 600 && spawned == null; i++)
        {
            EngineHost.Step();
            if (holder.transform.childCount > 0) spawned = holder.transform.GetChild(0);
        }
        Assert.Equal(prefab + "(Clone)", spawned.name);
        Assert.Equal(holder.transform.position, spawned.position);
        // The clone must survive until life minus 0.1 s after it was found and be gone by life
        // plus 0.1 s. For AnchorLightEffect that window is 1.9 s to 2.1 s.
        EngineHost.Run(life - 0.1f);
        // These checks rely on the object's bool conversion turning false once it has been
        // destroyed.
        Assert.True(spawned);
        EngineHost.Run(0.2f);
        Assert.False(spawned);
    }

    [Fact]
    public void GamePlayVisualsFollowSlotsCurveAndRopeEnd()
    {
        Scenes.Start();
        var slot = new GameObject("Player1SP1");
        new GameObject("Player1SP2");
        Transform circles = Scenes.Add<CircleSupportEffect>("Circles").transform;
        EngineHost.Step();
        // circle_p1s1 is expected to follow slot Player1SP1: hidden while the slot is empty and
        // shown once a bomb is parented under it. circle_p1s2 stays hidden because Player1SP2 is
        // still empty.
        Assert.False(circles.Find("circle_p1s1").gameObject.activeSelf);
        new GameObject("bomb").transform.SetParent(slot.transform);
        EngineHost.Step();
        Assert.True(circles.Find("circle_p1s1").gameObject.activeSelf);
        Assert.False(circles.Find("circle_p1s2").gameObject.activeSelf);

        // The follower is expected to take its control points from the children of the object
        // tagged Routes2, in child order.
        var routes = new GameObject("Routes") { tag = "Routes2" };
        foreach (Vector3 p in new[] { new Vector3(0, 0, 0), new Vector3(0, 4, 0), new Vector3(4, 4, 0), new Vector3(4, 0, 0) })
        {
            var point = new GameObject("point");
            point.transform.position = p;
            point.transform.SetParent(routes.transform);
        }
        var bomb = new GameObject("Boom");
        bomb.AddComponent<BoxCollider2D>();
        bomb.AddComponent<BezierFollow_2>();
        // For a cubic Bezier on these four points, the midpoint is (2, 3): x = 0.375*4 + 0.125*4 =
        // 2 and y = 0.375*4 + 0.375*4 = 3. The ranges only require the bomb to be near the middle
        // after 0.2 s. After 0.6 s in total it must sit on the last point, (4, 0).
        EngineHost.Run(0.2f);
        Vector3 mid = bomb.transform.position;
        Assert.InRange(mid.x, 0.5f, 3.5f);
        Assert.InRange(mid.y, 2f, 3f);
        EngineHost.Run(0.4f);
        Assert.Equal(4f, bomb.transform.position.x, 3);
        Assert.Equal(0f, bomb.transform.position.y, 3);
        var stopped = new GameObject("Boom2");
        stopped.AddComponent<BoxCollider2D>();
        stopped.AddComponent<BezierFollow_2>();
        EngineHost.Run(0.1f);
        // A collider placed on the moving bomb's position is expected to stop it: its position
        // after the next step must not change over the following 0.5 s.
        new GameObject("Wall").AddComponent<BoxCollider2D>().transform.position = stopped.transform.position;
        EngineHost.Step();
        Vector3 hit = stopped.transform.position;
        EngineHost.Run(0.5f);
        Assert.Equal(hit, stopped.transform.position);

        Line rope = Scenes.Add<Line>("Rope", l => l.gameObject.AddComponent<LineRenderer>());
        EngineHost.Step();
        // Line is expected to own a child named endPos. After one step, the renderer's second
        // point must match where that child was moved.
        rope.transform.Find("endPos").position = new Vector3(3, -2, 0);
        EngineHost.Step();
        Assert.Equal(new Vector3(3, -2, 0), rope.GetComponent<LineRenderer>().positions[1]);

        var x2 = new GameObject("X2");
        var sprite = x2.AddComponent<SpriteRenderer>();
        var speed = x2.AddComponent<enableX2Speed>();
        EngineHost.Step();
        speed.enableX2(false);
        Assert.False(sprite.enabled);
        speed.enableX2(true);
        // enableX2 toggles the sprite renderer, and each reflact call is expected to negate the x
        // scale: 1, then -1, then back to 1.
        speed.reflact();
        Assert.True(sprite.enabled);
        Assert.Equal(-1f, x2.transform.localScale.x);
        speed.reflact();
        Assert.Equal(1f, x2.transform.localScale.x);
    }

    [Fact]
    public void UiVisualsSpinFitAnchorRoundAndLogLinks()
    {
        Scenes.Start();
        var spinner = new GameObject("Spinner");
        spinner.AddComponent<RectTransform>();
        spinner.AddComponent<LoadingCircle>();
        EngineHost.Run(0.1f);
        // -50 degrees after 0.1 s matches a steady clockwise spin of 500 degrees per second
        // starting from 0.
        Assert.Equal(-50f, Angle(spinner.transform), 2);

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var bg = Scenes.Add<ScaleBackground>("Background", b => b.gameObject.AddComponent<SpriteRenderer>().sprite =
            Sprite.Create(new Texture2D(512, 256), new Rect(0, 0, 512, 256), Vector2.zero));
        // The sprite is 512 pixels wide, which is 5.12 units at Sprite.Create's default of 100
        // pixels per unit. The x scale must stretch it to exactly the camera's view width, the
        // aspect times twice the orthographic size. The camera is tagged MainCamera so that
        // Camera.main finds it.
        Assert.Equal(Camera.main.aspect * Camera.main.orthographicSize * 2, 5.12f * bg.transform.localScale.x, 3);
        Assert.Equal(new Vector3(0, 0, 5), bg.transform.position);

        var canvas = new GameObject("Canvas").AddComponent<CanvasPropertyOverrider>();
        canvas.additionalSortingOrder = 2;
        canvas.UpdateCanvasProperty(10);
        // The order passed in, 10, plus additionalSortingOrder 2 gives 12. The rect is expected to
        // stretch to the top-right anchor.
        Assert.Equal(12, canvas.GetComponent<Canvas>().sortingOrder);
        Assert.Equal(new Vector2(1, 1), canvas.GetComponent<RectTransform>().anchorMax);

        var image = new GameObject("Image");
        // On a 200 by 60 rect, the round modifier returns 30 for every corner, which is half the
        // shorter side.
        Assert.Equal(new Vector4(30, 30, 30, 30), image.AddComponent<RoundModifier>().CalculateRadius(new Rect(0, 0, 200, 60)));
        var edge = image.AddComponent<OnlyOneEdgeModifier>();
        edge.Radius = 8;
        edge.Side = OnlyOneEdgeModifier.ProceduralImageEdge.Right;
        // With radius 8, Right fills the second and third components and Top fills the first two;
        // the other components stay 0.
        Assert.Equal(new Vector4(0, 8, 8, 0), edge.CalculateRadius(new Rect(0, 0, 50, 50)));
        edge.Side = OnlyOneEdgeModifier.ProceduralImageEdge.Top;
        Assert.Equal(new Vector4(8, 8, 0, 0), edge.CalculateRadius(new Rect(0, 0, 50, 50)));
        // Uniform and free radii come back unchanged whatever the rect: 10 on a 500 by 50 rect,
        // and 3 and 4 on a 5 by 5 rect even though both exceed half its side of 2.5.
        var uniform = image.AddComponent<UniformModifier>();
        uniform.Radius = 10;
        Assert.Equal(new Vector4(10, 10, 10, 10), uniform.CalculateRadius(new Rect(0, 0, 500, 50)));
        var free = image.AddComponent<FreeModifier>();
        free.Radius = new Vector4(1, 2, 3, 4);
        Assert.Equal(new Vector4(1, 2, 3, 4), free.CalculateRadius(new Rect(0, 0, 5, 5)));

        Sprite white = EmptySprite.Get();
        // Get is expected to cache one 1 by 1 sprite and return that same instance on every call.
        Assert.Same(white, EmptySprite.Get());
        Assert.Equal(new Rect(0, 0, 1, 1), white.rect);

        var link = new GameObject("Link");
        var pic = link.AddComponent<TextPic>();
        link.AddComponent<testHref>();
        // While the object is active, invoking the link event must log the rules message. Once the
        // object is deactivated, testHref is expected to print nothing.
        Assert.Contains("Click on the rules", Log(() => pic.onHrefClick.Invoke("rules")));
        link.SetActive(false);
        Assert.Equal("", Log(() => pic.onHrefClick.Invoke("rules")));
        // setAnim is expected to print the number it is given and nothing else.
        Assert.Equal("7", Log(() => new GameObject("Body").AddComponent<PlayerBodyController>().setAnim(7)).Trim());
    }

    [Fact]
    public void PrototypeClawSwingsShootsAndReturns()
    {
        Scenes.Start();
        var claw = new GameObject("Claw");
        claw.transform.position = new Vector3(0.5f, 3.5f, 0);
        var controller = claw.AddComponent<PlayerController>();
        // After 0.4 s of swinging, the claw is expected at 30 degrees. The shot then freezes the
        // angle, and 0.2 s later the claw is 1.4 units from its start, which is 7 units per second
        // if it left at once.
        EngineHost.Run(0.4f);
        Assert.Equal(30f, Angle(claw.transform), 2);
        controller.ShootButtonClick();
        EngineHost.Run(0.2f);
        Assert.Equal(30f, Angle(claw.transform), 2);
        Assert.Equal(1.4f, (claw.transform.position - new Vector3(0.5f, 3.5f, 0)).magnitude, 2);
        // Three more seconds are expected to bring it back exactly to its start and swinging
        // again, so its angle has moved off 30.
        EngineHost.Run(3);
        Assert.Equal(new Vector3(0.5f, 3.5f, 0), claw.transform.position);
        Assert.NotEqual(30f, Angle(claw.transform), 2);
        // Space is expected to fire a shot just as the button does.
        Input.PressKey(KeyCode.Space);
        EngineHost.Run(0.2f);
        Assert.NotEqual(new Vector3(0.5f, 3.5f, 0), claw.transform.position);
    }

    [Fact]
    public void UtilitiesHashAndLookUpProfileVariablesAndDevice()
    {
        // All three hash helpers must give the same hex digest for abc, with CreateMD5Hash2
        // returning it in capitals.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Constance.ConvertStringtoMD5("abc"));
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Constance.MD5Hash("abc"));
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Constance.CreateMD5Hash2("abc"));
        Scenes.Start();
        Scenes.Login();
        SmartFox sfs = BasicSFSManager.getInstance(new GameObject("Manager")).getSFS();
        Assert.Equal("Miner One", Constance.getProfile(sfs).nickname);
        Assert.False(PlayerPrefs.HasKey(Constance.TEST_FLAG));
        Assert.Equal("Miner One", Constance.GetUserProfiles(sfs.MySelf).nickname);
        Assert.Equal(4, Constance.getUserVariable(sfs, sfs.MySelf, Constance.VAR_USER_GAME_STATISTIC).GetSFSObjectValue().GetInt("gamePlayed"));
        Assert.Null(Constance.getUserVariable(sfs, sfs.MySelf, "NONE"));
        Assert.NotNull(Constance.GetRoomVariable(sfs, Constance.ITEM_DATA));
        Assert.Null(Constance.GetRoomVariable(sfs, "NONE"));
        Scenes.Server.SetUserVariable(Scenes.Player, Constance.VAR_USER_PROFILE, "{\"nickname\":\"Tester\",\"userMode\":1}");
        Assert.Equal("Tester", Constance.getProfile(sfs).nickname);
        Assert.Equal(1, PlayerPrefs.GetInt(Constance.TEST_FLAG));
        Scenes.Server.SetUserVariable(Scenes.Player, Constance.VAR_USER_PROFILE, null);
        Assert.Null(Constance.getProfile(sfs));
        Assert.Null(Constance.GetUserProfiles(sfs.MySelf));

        JObject device = JObject.Parse(ObjUtils.objToJson(Constance.GetDeviceInfo()));
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, (string)device["deviceUniqueIdentifier"]);
        Assert.Equal(SystemInfo.operatingSystem, (string)device["operatingSystem"]);
        // The device type is expected to be Desktop when the tests run on the host.
        Assert.Equal("Desktop", (string)device["deviceType"]);
    }

    [Theory]
    [InlineData(999, "999", "1.00", "999")]
    [InlineData(1500, "1,500", "1.50", "1.5K")]
    [InlineData(1500000, "1,500,000", "1,500", "1.5M")]
    [InlineData(1234567890, "1,234,567,890", "1,234,567.89", "1.235B")]
    public void MoneyTimeAndShortNumberFormats(int n, string money, string time, string shortened)
    {
        // The rows show each format. formatMoneyString adds thousands separators. formatTime gives
        // 1.50 for 1500 and 1,234,567.89 for 1234567890, while 999 rounds to 1.00.
        // GetreduceTheNumber keeps 999 as is and shortens 1500 to 1.5K and 1234567890 to 1.235B.
        Assert.Equal(money, n.ToString().formatMoneyString());
        Assert.Equal(time, Constance.formatTime(n));
        Assert.Equal(shortened, NumberUtils.GetreduceTheNumber(n));
    }
}
