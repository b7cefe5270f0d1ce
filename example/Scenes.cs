// The host's scenes: seeds the server stand-in, registers the prefabs and blank art, builds the scenes the game loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DefaultNamespace;
using Newtonsoft.Json.Linq;
using Sfs2X.Server;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;

namespace Example
{
    /// <summary>
    /// Static state for the host: the server, three names drawn from the seed, and the builders run
    /// on each scene load.
    /// </summary>
    public static class Scenes
    {
        public static SFSServer Server;
        /// <summary>
        /// Player is the first seeded user with a session, Opponent the first other user, Match the
        /// first room not named as the lobby.
        /// </summary>
        public static string Player, Opponent, Match;
        /// <summary>
        /// Kept so later Build calls, asset lists and RoomOf read the same JSON the server was
        /// loaded from.
        /// </summary>
        static JObject seed;
        /// <summary>
        /// Kept so the Splash build can dispose the previous config server before creating another.
        /// </summary>
        static AdsConfigServer ads;

        public static void Start(string json = null)
        {
            // The old server is stopped and the engine reset before anything is registered, so
            // objects and resources from an earlier run do not carry into this one.
            Server?.Stop();
            EngineHost.Reset();
            // With no json given, server.json beside the executable is read.
            json ??= File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json"));
            seed = JObject.Parse(json);
            Server = new SFSServer("127.0.0.1", 9933) { Log = s => Console.WriteLine("request: " + s) };
            Server.LoadJson(json);
            Server.Start();
            // First throws when no user has a session, so the seed needs a session user, a second
            // user and a room other than the lobby.
            JToken me = seed["users"].First(u => u["session"] != null);
            Player = (string)me["name"];
            Opponent = seed["users"].Select(u => (string)u["name"]).First(n => n != Player);
            Match = seed["rooms"].Select(r => (string)r["name"]).First(n => n != Constance.LOBBY_ROOM);
            // BasicSFSManager.connect reads both values: it connects to URL_HOST unless POS_HOST
            // is 3 and logs in with USER_SESSION.
            PlayerPrefs.SetString(Constance.URL_HOST, "127.0.0.1");
            PlayerPrefs.SetString(Constance.USER_SESSION, (string)me["session"]);
            // Prefabs and blank sprites are registered before any scene is loaded.
            RegisterAssets();
            // Each scene load is printed, and Build populates the scenes it knows; the rest load
            // with nothing added.
            EngineHost.SceneLoaded = name => Console.WriteLine("scene: " + name + (Build(name) ? "" : " (not part of this code)"));
        }

        // what the login scene (not part of this code) does: connect, log in with the stored session, join the lobby
        public static void Login()
        {
            var go = new GameObject("Login");
            // The client behind the manager is static, so the connection made here outlives the
            // temporary object destroyed below.
            BasicSFSManager m = BasicSFSManager.getInstance(go);
            // Listeners from an earlier run are dropped and pending events dispatched before
            // connect registers its own chain.
            m.getSFS().RemoveAllEventListeners();
            m.getSFS().ProcessEvents();
            // Clears the flag that makes onConnectionLost ignore further losses.
            m.setIsProcess(false);
            int result = 0;
            // result becomes 1 on joining the lobby, 2 when a new login is needed, 3 on a
            // connection or join error.
            m.connect(() => result = 1, () => result = 2, () => result = 3);
            // At most 100 frames; if no callback fires, result stays 0 and is reported as a
            // failure too.
            for (int i = 0; i < 100 && result == 0; i++) EngineHost.Step();
            UnityEngine.Object.Destroy(go);
            if (result != 1) Console.WriteLine("login failed");
        }

        public static void Load(string scene)
        {
            SceneManager.LoadScene(scene);
            // One step so the load takes effect before the next command.
            EngineHost.Step();
        }

        public static void Open(string scene, string json = null)
        {
            Start(json);
            // These scenes expect a client already in the lobby, so Login runs first; Splash and
            // Loading connect on their own.
            if (scene == "Home" || scene == "GamePlay" || scene == "Loading Landcsape") Login();
            if (scene != "Loading Landcsape")
            {
                Load(scene);
                return;
            }
            // the pairing screen shows what the matchmaking stored: go through it from Home
            Load("Home");
            // The player is put into the match room first, because the CMD_MATCH_PREPARE handler
            // reads the opponent from the last joined room.
            Server.PutInRoom(Match, Player);
            Server.SendExtension(Player, Constance.CMD_MATCH_PREPARE, "{}");
            // A tenth of a second lets the prepare reply reach the home screen before the next
            // command.
            EngineHost.Run(0.1f);
        }

        /// <summary>
        /// Returns true for the five scenes it fills and false for any other name.
        /// </summary>
        public static bool Build(string scene)
        {
            switch (scene)
            {
                case "Splash":
                    ads?.Dispose();
                    // The new config server is built from the seed's "ads" section, or from "{}"
                    // when the seed has none.
                    ads = new AdsConfigServer(seed["ads"]?.ToString() ?? "{}");
                    // Points the private api field at the config server's URL.
                    Add<AdsBehaviour>("Ads", a => Set(a, "api", ads.Url));
                    Add<SplashScript>("Splash", s =>
                    {
                        // The three server controls are moved under testObject, and the IP field
                        // is then hidden.
                        foreach (string n in new[] { "_dropdownServer", "btnConnect", "inputIpAddress" }) s.transform.Find(n).SetParent(s.testObject.transform, false);
                        Hide(s.testObject.transform, "inputIpAddress");
                    });
                    // Reads the KeepAlive singleton to give it a fixed name for Find and Show, so
                    // one must already be awake at this point.
                    KeepAlive.instance.name = "KeepAlive";
                    return true;
                case "Loading":
                    Add<LoadingBarScript>("Loading");
                    return true;
                case "Loading Landcsape":
                    Add<PairingScript>("Pairing");
                    return true;
                case "Home":
                    BuildHome();
                    return true;
                case "GamePlay":
                    BuildGamePlay();
                    return true;
            }
            return false;
        }

        static void BuildHome()
        {
            // Home can be opened directly, so a KeepAlive is created when none survives from
            // Splash.
            if (!KeepAlive.instance) new GameObject("KeepAlive").AddComponent<KeepAlive>();
            Add<HomeBehaviourScript>("Home", h =>
            {
                Transform t = h.transform;
                // These filled children are turned into the prefabs the home script instantiates.
                Asset(t, "store/categoryView/item", "store/categoryView", "store/categoriesGold/itemsView", "package/categoryView/package", "package/categoryView", "BannerScript/bannerView");
                Hide(t, "store/Loading", "store/detail", "package/detail", "inviteMatch", "matching/NoOpponent", "matching/Pairing", "matching/overlay",
                    "matching/BackgroundAll", "reconnect/connectionDialog", "reconnect/Loading", "forceUpdate/dialog");
                var web = t.Find("webview").GetComponent<Webview>();
                // The inner web view object is destroyed and the field set to null.
                UnityEngine.Object.Destroy(web.webView.gameObject);
                web.webView = null;
                var page = new GameObject("HomePage");
                page.transform.SetParent(t, false);
                // The home buttons are grouped under one page object, so the pages array holds
                // package, store and home in that order.
                foreach (string n in new[] { "btnPlay", "btnFilter", "btnSetting", "btnRank", "BannerScript" }) t.Find(n).SetParent(page.transform, false);
                var nav = new GameObject("Navigate").AddComponent<NavigateBehaviourScript>();
                Set(nav, "pages", new[] { t.Find("package").gameObject, t.Find("store").gameObject, page });
            });
        }

        static void BuildGamePlay()
        {
            // The player is placed in the match room before the controller wakes.
            Server.PutInRoom(Match, Player);
            Root("Main Camera", "MainCamera", default).AddComponent<Camera>();
            string[] slots = { "Player1SP1", "Player1SP2", "Player2SP1", "Player2SP2" };
            float[] xs = { -7, -6, 6, 7 };
            // The tag is the first nine characters: "Player1SP1" gets "Player1SP"; the two slots
            // of each side sit at x -7 and -6 or 6 and 7, height 4.5.
            for (int i = 0; i < 4; i++) Root(slots[i], slots[i].Substring(0, 9), new Vector3(xs[i], 4.5f, 0)).AddComponent<BoxCollider2D>();
            Add<QueueSupportItem>("QueueSupportItem");
            Add<SoundController>("SoundController", s => s.gameObject.AddComponent<AudioSource>());
            Add<GamePlayController>("GamePlay", c =>
            {
                c.gameObject.AddComponent<AudioSource>();
                // Both scores start at "0".
                c.Player1Point.text = c.Player2Point.text = "0";
                c.background.AddComponent<SpriteRenderer>();
                c.PlayAgain.gameObject.AddComponent<Image>();
                // ShootButton gets a Button here and is wired like the other controls, whose
                // clicks go to the controller's handlers.
                c.ShootButton.AddComponent<Button>().onClick.AddListener(c.ShootButtonClick);
                c.PlayAgain.onClick.AddListener(c.playAgainButtonClick);
                c.BackHome.onClick.AddListener(c.QuitButtonClick);
                AddButton(c.gameObject, "btnBack", c.BackButtonClick);
                AddButton(c.BackZone, "btnQuit", c.QuitButtonClick);
                AddButton(c.BackZone, "btnCancel", c.CancelButtonClick);
                // These panels start hidden, as at the start of a match.
                Hide(c.transform, "ReadyText", "GoText", "ShootButton", "WinPanel", "LostPanel", "TiePanel", "ResultMatchPanel", "BackZone", "BgEndMatch",
                    "panelDisconnect", "ReadyPlayer1", "ReadyPlayer2", "addScorePlayer1", "addScorePlayer2", "reconnect/connectionDialog", "reconnect/Loading");
            });
            Add<EmojiController>("Emoji", e =>
            {
                string[] names = { "emojiSad", "emojiHappy", "emojiCry", "emojiAngry" };
                // Each emoji gets a named blank sprite before Asset turns the emoji into prefabs.
                foreach (string n in names) e.transform.Find(n).gameObject.AddComponent<SpriteRenderer>().sprite = Art("Emoji/" + n);
                Asset(e.transform, names);
                AddButton(e.gameObject, "btnSad", e.OnSadButtonClick);
                AddButton(e.gameObject, "btnHappy", e.OnHappyButtonClick);
                AddButton(e.gameObject, "btnCry", e.OnCryButtonClick);
                AddButton(e.gameObject, "btnAngry", e.OnAngryButtonClick);
            });
        }

        // a scene object: its script's fields filled as the scene file would, then set up, then woken
        public static T Add<T>(string name, Action<T> setup = null) where T : MonoBehaviour
        {
            var go = new GameObject(name);
            // The object stays inactive while fields are filled and setup runs, so its scripts
            // wake only on SetActive(true) with everything in place.
            go.SetActive(false);
            T script = EngineHost.Fill(go.AddComponent<T>());
            setup?.Invoke(script);
            go.SetActive(true);
            return script;
        }

        static GameObject Root(string name, string tag, Vector3 position)
        {
            var go = new GameObject(name) { tag = tag };
            go.transform.position = position;
            return go;
        }

        static GameObject Child(GameObject parent, string name, Vector3 local = default)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = local;
            return go;
        }

        /// <summary>
        /// The button is created as a new child of parent, and onClick is its only listener.
        /// </summary>
        static void AddButton(GameObject parent, string name, UnityAction onClick) => Child(parent, name).AddComponent<Button>().onClick.AddListener(onClick);

        static void Hide(Transform root, params string[] paths)
        {
            // A path that does not resolve makes Find return null and the access after it throw.
            foreach (string p in paths) root.Find(p).gameObject.SetActive(false);
        }

        // a field the scene file points at a prefab: the filled child becomes that prefab
        static void Asset(Transform root, params string[] paths)
        {
            foreach (string p in paths)
            {
                // The child is detached and registered under "Scene/" + root name + path:
                // "store/detail" under "Home" gives "Scene/Home/store/detail".
                Transform t = root.Find(p);
                t.SetParent(null, false);
                string key = "Scene/" + root.name + "/" + p;
                // Any earlier prefab under the key is destroyed first, so building the scene again
                // replaces it.
                UnityEngine.Object.Destroy(Resources.Load(key));
                Resources.Register(key, t.gameObject);
            }
        }

        /// <summary>
        /// Writes a public or private instance field by reflection; GetField returns null for a
        /// missing name, so the call throws.
        /// </summary>
        static void Set(object o, string field, object value) =>
            o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(o, value);

        static Sprite Art(string path)
        {
            // A blank 1x1 sprite named after the last path segment: "Emoji/emojiSad" is named
            // "emojiSad" and registered as "Sprites/Emoji/emojiSad".
            Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = path.Substring(path.LastIndexOf('/') + 1);
            Resources.Register("Sprites/" + path, s);
            return s;
        }

        static GameObject Prefab(string name, string art = null)
        {
            // "Effect/GoldEffect" gives an object named "GoldEffect" registered as
            // "Prefabs/Effect/GoldEffect", with a sprite from "Effects/..." when art is given.
            var go = new GameObject(name.Substring(name.LastIndexOf('/') + 1));
            Resources.Register("Prefabs/" + name, go);
            if (art != null) go.AddComponent<SpriteRenderer>().sprite = Art(art);
            return go;
        }

        /// <summary>
        /// Every string the JSONPath matches anywhere in the seed, duplicates removed.
        /// </summary>
        static IEnumerable<string> Values(string path) => seed.SelectTokens(path).Select(t => (string)t).Distinct();

        /// <summary>
        /// Registers what the scenes load by name: the player, anchors, items, maps, effects and
        /// sprites, with the lists taken from the seed.
        /// </summary>
        static void RegisterAssets()
        {
            var player = Prefab("Player");
            var skin = Child(player, "PlayerSkin");
            Child(skin, "Body").AddComponent<Animator>();
            foreach (string n in new[] { "Car", "Hat", "Car_State" }) Child(skin, n).AddComponent<SpriteRenderer>();
            var pod = Child(player, "Pod", new Vector3(0, -0.6f, 0));
            Child(pod, "Anchor");
            var x2 = Child(pod, "X2");
            var x2Sprite = x2.AddComponent<SpriteRenderer>();
            x2Sprite.sprite = Art("x2");
            // The X2 sprite starts disabled.
            x2Sprite.enabled = false;
            x2.AddComponent<enableX2Speed>();
            Child(pod, "Rope").AddComponent<LineRenderer>();
            pod.AddComponent<BoxCollider2D>();
            pod.AddComponent<PodController>();
            foreach (string half in new[] { "down", "up" }) AnchorPrefab("default_new_" + half);
            // Chest items by itemDefineId: 1 adds three hat sprites, 2 adds a down and up anchor
            // per wear (itemId "5" gives "Anchor/Anchor_5_new_down" to "Anchor/Anchor_5_old_up"),
            // 3 adds one car sprite.
            foreach (JToken item in seed.SelectTokens("$..USER_CHEST_ITEM.data[*]"))
            {
                string id = (string)item["itemId"];
                foreach (string wear in new[] { "new", "medium", "old" })
                    if ((int)item["itemDefineId"] == 1) Art("Hat/Hat_" + id + "_" + wear);
                    else if ((int)item["itemDefineId"] == 2) { AnchorPrefab(id + "_" + wear + "_down"); AnchorPrefab(id + "_" + wear + "_up"); }
                if ((int)item["itemDefineId"] == 3) Art("Car/Car_" + id);
            }
            // Each map item name, plus the three supports, becomes a prefab tagged Item with a
            // collider and ItemScript.
            foreach (string n in Values("$..MAP_DATA.data[*].name").Union(new[] { "support_pull", "support_theft", "support_bomb" }))
            {
                var item = Prefab(n, "Items/" + n);
                item.tag = "Item";
                item.AddComponent<BoxCollider2D>();
                item.AddComponent<ItemScript>();
            }
            // Ten spots, so each map prefab gets children Pos0 to Pos9 at these positions.
            Vector2[] spots = { new(-6, -1), new(-3, -2), new(0, -1.5f), new(3, -2), new(6, -1), new(-5, -3.5f), new(-1.5f, -4), new(1.5f, -3.5f), new(5, -4), new(0, 0.5f) };
            foreach (string id in Values("$..MAP_DATA.id"))
            {
                var map = Prefab("Map_" + id);
                // One Map_ prefab and one background sprite for each distinct map id.
                for (int i = 0; i < spots.Length; i++) Child(map, "Pos" + i, spots[i]);
                Art("Background/Background_" + id);
            }
            foreach (string n in new[] { "ItemCollisionEF", "Effect/ConfettiBlastRainbow", "Effect/AnchorLightEffect", "Effect/DiamondGreenEffect", "Effect/GoldEffect",
                         "Effect/Gold2Effect", "Effect/RubyEffect", "CircleAE", "Boom", "Boom2", "Boom_bang", "stop" })
                Prefab(n, "Effects/" + n);
            foreach (string n in new[] { "AvaDefault", "MatchStateWin", "MatchStateLost", "MatchStateTie", "MatchResulWin", "MatchResultLost", "MatchResultTie",
                         "Hat/Hat_default", "Car/Car_default", "Car/G1", "Car/G2", "Car/G3" })
                Art(n);
            foreach (string c in Values("$..USER_PROFILE.countryCode")) Art("National/" + c);
            foreach (string icon in Values("$..ITEM_DATA.data[*].icon"))
                foreach (string wear in new[] { "", "_medium", "_old" }) Art("Store/" + icon + wear);
            foreach (string icon in Values("$..APPSTORE_PRODUCT.data[*].icon")) Art("Store/" + icon);
        }

        static void AnchorPrefab(string name)
        {
            // The anchor's fields are filled the same way as a scene script's, since prefabs get
            // no scene file.
            var anchor = Prefab("Anchor/Anchor_" + name, "Anchor/" + name).AddComponent<Anchor>();
            EngineHost.Fill(anchor);
        }

        /// <summary>
        /// Slash-joined names from the root: "Home/store/detail".
        /// </summary>
        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        // the active object with that name or path ending ("NAME#2": the second such) holding a T
        public static T Find<T>(string name) where T : Component
        {
            string[] w = name.Split('#');
            // The leading "/" makes the match whole names only: "detail" finds "Home/store/detail"
            // but not "Home/store/xdetail"; "#2" takes the second match and gives null when there
            // are fewer.
            return EngineHost.Objects.Where(g => g.activeInHierarchy && ("/" + PathOf(g.transform)).EndsWith("/" + w[0]))
                .Select(g => g.GetComponent<T>()).Where(c => c != null).ElementAtOrDefault(w.Length > 1 ? int.Parse(w[1]) - 1 : 0);
        }

        /// <summary>
        /// The lobby is chosen only when the seeded lobby room declares the variable; otherwise the
        /// match room gets it.
        /// </summary>
        public static string RoomOf(string variable) =>
            seed["rooms"].Any(r => (string)r["name"] == Constance.LOBBY_ROOM && r["variables"]?[variable] != null) ? Constance.LOBBY_ROOM : Match;

        /// <summary>
        /// A disabled component counts as absent.
        /// </summary>
        static T On<T>(GameObject g) where T : Behaviour => g.GetComponent<T>() is T c && c.enabled ? c : null;

        public static void Show()
        {
            // Prints every active object, starting from each root object.
            foreach (GameObject g in EngineHost.Objects.Where(g => g.transform.parent == null)) Show(g.transform);
        }

        static void Show(Transform t)
        {
            GameObject g = t.gameObject;
            // An inactive object is skipped together with its children.
            if (!g.activeInHierarchy) return;
            // Null entries are dropped; a dropdown without options and an animator without state
            // or bools print nothing.
            string[] parts =
            {
                On<Text>(g) is Text x ? "\"" + x.text + "\"" : null,
                On<TMP_Text>(g) is TMP_Text tmp ? "\"" + tmp.text + "\"" : null,
                On<InputField>(g) is InputField f ? "input \"" + f.text + "\"" : null,
                On<Image>(g)?.sprite is Sprite s ? "image " + s.name : null,
                On<RawImage>(g)?.texture is Texture tex ? "texture " + tex.name : null,
                On<SpriteRenderer>(g)?.sprite is Sprite r ? "sprite " + r.name : null,
                On<Toggle>(g) is Toggle o ? (o.isOn ? "on" : "off") : null,
                On<Dropdown>(g) is Dropdown d && d.options.Count > 0 ? "dropdown " + d.options[d.value].text : null,
                On<Slider>(g) is Slider sl ? "slider " + sl.value : null,
                On<Animator>(g) is Animator a && (a.state != null || a.bools.Count > 0) ? "animator " + a.state + string.Concat(a.bools.Select(kv => " " + kv.Key + "=" + kv.Value)) : null,
                On<Button>(g) is Button b ? (b.interactable ? "[button]" : "[button disabled]") : null,
                On<AudioSource>(g) is AudioSource au ? "audio volume " + au.volume + " played " + string.Join(",", au.played.Select(c => c.name)) : null,
            };
            // One line per object: two spaces, its path, then its parts when there are any.
            Console.WriteLine("  " + PathOf(t) + (parts.Any(p => p != null) ? ": " + string.Join(" ", parts.Where(p => p != null)) : ""));
            foreach (Transform c in t) Show(c);
        }
    }
}
