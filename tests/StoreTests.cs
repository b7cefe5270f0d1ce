/*
 * Checks the Home scene's item store, gold store, owned-item package, banners and update prompt
 * against the first room's variables. Seed edits the parsed server.json through a callback, and
 * Lobby reaches one variable of the first room. All collects components on active objects of a
 * given name, so hidden leftovers are not counted. Purchases and equips are read from the last
 * request Scenes.Server recorded, and answers are fed back with Answer. A few tests build one
 * component alone on a reset host to check a single method.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using DefaultNamespace;
using Example;
using Model.Items;
using Model.Package;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;
using Utils.Home.Package;
using Utils.Home.Store;
using Utils.Home.Store.AppStore;
using Xunit;

public class StoreTests
{
    static string Seed(Action<JObject> edit)
    {
        var j = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")));
        edit(j);
        return j.ToString();
    }

    static JToken Lobby(JObject j, string v) => j["rooms"][0]["variables"][v];

    /// <summary>
    /// Filters on activeInHierarchy, so entries hidden by a refill or under a hidden parent are
    /// excluded, and objects of that name without a T are dropped.
    /// </summary>
    static T[] All<T>(string name) where T : Component =>
        EngineHost.Objects.Where(g => g.activeInHierarchy && g.name == name).Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();

    /// <summary>
    /// The most recent request, read right after a click to see what that click sent.
    /// </summary>
    static Sfs2X.Server.SFSServer.Request Last => Scenes.Server.Requests.Last();

    static void Answer(string cmd, string json)
    {
        Scenes.Server.SendExtension(Scenes.Player, cmd, json);
        EngineHost.Step();
    }

    [Fact]
    public void ItemStoreShowsCategoriesDetailBuysAndAnswers()
    {
        Scenes.Open("Home");
        // Categories and items fill from ITEM_DATA. Prices carry two leading spaces and thousands
        // separators.
        Assert.Equal(new[] { "Hats", "Anchors and cars" }, All<CategoriesItem>("categoryView(Clone)").Select(c => c.categoryName.text));
        ItemStore[] items = All<ItemStore>("item(Clone)");
        Assert.Equal(new[] { "  1,500", "  25,000", "  800" }, items.Select(i => i.tvPrice.text));
        Assert.Equal("hat_101", items[0].productImage.sprite.name);
        // The background sprite follows the item's category: the first item is in category 1, the
        // other two in category 2.
        Assert.Equal(new[] { "BackgroundCat1", "BackgroundCat2", "BackgroundCat2" }, items.Select(i => i.BackgroundImage.sprite.name));
        Assert.True(items[0].back2.gameObject.activeSelf);

        items[0].btnDetail.onClick.Invoke();
        Assert.Equal("Miner Hat", Scenes.Find<Text>("store/detailName").text);
        Scenes.Find<Button>("btnDetailBuy").onClick.Invoke();
        // Both the detail Buy and an item's own Buy send CMD_BUY_ITEM with the definition's
        // itemsId (101 here, 301 below). Loading stays on until an answer arrives.
        Assert.Equal((Constance.CMD_BUY_ITEM, 101), (Last.Cmd, (int)JObject.Parse(Last.Params)["itemsId"]));
        GameObject loading = Scenes.Find<StoreBehaviour>("store").Loading;
        Assert.True(loading.activeSelf);
        // Code 221 goes to the shared response dialog, while code 0 below just hides Loading.
        Answer(Constance.CMD_BUY_ITEM, "{\"code\":221}");
        Assert.Equal("Not enough money to buy items!", HomeBehaviourScript.instance.contentRespond.text);
        Assert.Equal(Constance.SHOW_DIALOG, Scenes.Find<Animator>("responseDialogAnimator").state);

        items[2].btnBuy.onClick.Invoke();
        Assert.Equal(301, (int)JObject.Parse(Last.Params)["itemsId"]);
        Answer(Constance.CMD_BUY_ITEM, "{\"code\":0}");
        Assert.False(loading.activeSelf);
    }

    [Fact]
    public void ItemStoreRefillReusesViewsGoldBackAndIgnoresOtherAnswers()
    {
        // Naming the first definition "Gold Hat" switches its backing to back1 instead of back2.
        Scenes.Open("Home", Seed(j => Lobby(j, "ITEM_DATA")["data"][0]["name"] = "Gold Hat"));
        ItemStore gold = All<ItemStore>("item(Clone)")[0];
        Assert.True(gold.back1.gameObject.activeSelf);
        Assert.False(gold.back2.gameObject.activeSelf);

        var store = Scenes.Find<StoreBehaviour>("store");
        // Refilling from the same data reuses the existing views: still 2 categories and 3 items,
        // and the first item is the same object.
        store.initItemData();
        EngineHost.Step();
        Assert.Equal(2, All<CategoriesItem>("categoryView(Clone)").Length);
        Assert.Same(gold, All<ItemStore>("item(Clone)")[0]);
        Assert.Equal(3, All<ItemStore>("item(Clone)").Length);

        store.Loading.SetActive(true);
        // An answer to a different command leaves Loading as it was.
        Answer(Constance.CMD_EQUIP_CHEST_ITEM, "{}");
        Assert.True(store.Loading.activeSelf);
    }

    [Fact]
    public void GoldStoreShowsPacksAndBuysOnlyWhenPaid()
    {
        // Reset so only this test's toast is read.
        ToastPlugin.ToastHelper.last = null;
        Scenes.Open("Home");
        ItemGold[] packs = All<ItemGold>("itemsView(Clone)");
        Assert.Equal(new[] { "10,000", "120,000" }, packs.Select(p => p.quantity.text));
        Assert.Equal(new[] { "0.99", "9.99" }, packs.Select(p => p.tvPrice.text));
        Assert.Equal("gold_small", packs[0].productImage.sprite.name);

        int sent = Scenes.Server.Requests.Count;
        packs[0].btnBuy.onClick.Invoke();
        // With Billing.paid false, the purchase is cancelled with a toast and no request reaches
        // the server.
        Assert.Equal("Purchase cancelled", ToastPlugin.ToastHelper.last);
        Assert.Equal(sent, Scenes.Server.Requests.Count);

        Billing.paid = true;
        // The finally restores the unpaid default even if the click throws.
        try { packs[1].btnBuy.onClick.Invoke(); }
        finally { Billing.paid = false; }
        // A paid purchase sends VERIFY_PAYMENT_ITEM with the product id and a receipt that
        // contains that id.
        JObject p = JObject.Parse(Last.Params);
        Assert.Equal(Constance.VERIFY_PAYMENT_ITEM, Last.Cmd);
        Assert.Equal("gold_big", (string)p["productId"]);
        Assert.Contains("gold_big", (string)p["receiptData"]);
    }

    [Fact]
    public void PackageShowsOwnedItemsEquipsRepairsAndRefreshes()
    {
        Scenes.Open("Home");
        Assert.Equal(new[] { "Hat", "Anchor", "Car" }, All<CategoriesPackageItem>("categoryView(Clone)").Select(c => c.categoryName.text));
        ItemPackage[] owned = All<ItemPackage>("package(Clone)");
        // Icons take a wear suffix from usage (see the calculateIcon theory), and the third
        // entry's active mark is off.
        Assert.Equal(new[] { "hat_101", "anchor_201_medium", "car_301_old" }, owned.Select(i => i.img.sprite.name));
        Assert.Equal(new[] { true, true, false }, owned.Select(i => i.active.activeSelf));

        owned[2].btnDetail.onClick.Invoke();
        Assert.Equal("Red Cart", Scenes.Find<Text>("package/detailName").text);
        Scenes.Find<Button>("btnEquip").onClick.Invoke();
        // Equip and repair each send the chosen item's itemId as their only field.
        Assert.Equal((Constance.CMD_EQUIP_CHEST_ITEM, "{\"itemId\":301}"), (Last.Cmd, Last.Params));
        owned[1].btnDetail.onClick.Invoke();
        Scenes.Find<Button>("btnRepair").onClick.Invoke();
        Assert.Equal((Constance.CMD_REPAIR_CHEST_ITEM, "{\"itemId\":201}"), (Last.Cmd, Last.Params));

        // A new USER_CHEST_ITEM holding one item rebuilds the list. 0 of 10 uses keeps the plain
        // "car_301" icon, and with state 1 the active mark shows.
        Scenes.Server.SetUserVariable(Scenes.Player, Constance.USER_CHEST_ITEM, "{\"data\":[{\"itemId\":301,\"itemDefineId\":3,\"state\":1,\"maxUse\":10,\"usedCount\":0}]}");
        EngineHost.Step();
        EngineHost.Step();
        ItemPackage car = All<ItemPackage>("package(Clone)").Single();
        Assert.Equal(("car_301", true), (car.img.sprite.name, car.active.activeSelf));
    }

    [Fact]
    public void DetailsOfAnItemWithoutIconShowNoIcon()
    {
        // Blanks the second definition's icon. For that item, the store and package detail panels
        // then show no sprite instead of keeping the previous detail's icon.
        Scenes.Open("Home", Seed(j => Lobby(j, "ITEM_DATA")["data"][1]["icon"] = ""));
        ItemStore[] items = All<ItemStore>("item(Clone)");
        items[0].btnDetail.onClick.Invoke();
        Assert.Equal("hat_101", Scenes.Find<Image>("store/detailIcon").sprite.name);
        items[1].btnDetail.onClick.Invoke();
        Assert.Null(Scenes.Find<Image>("store/detailIcon").sprite);

        ItemPackage[] owned = All<ItemPackage>("package(Clone)");
        owned[0].btnDetail.onClick.Invoke();
        Assert.Equal("hat_101", Scenes.Find<Image>("package/detailIcon").sprite.name);
        owned[1].btnDetail.onClick.Invoke();
        Assert.Null(Scenes.Find<Image>("package/detailIcon").sprite);
    }

    [Fact]
    public void RefilledCategoriesKeepTheGivenListAndHideLeftoverEntries()
    {
        Scenes.Open("Home");
        var view = All<CategoriesPackageItem>("categoryView(Clone)")[0];
        var items = new[] { "A", "B" }.Select(n => new ItemS { name = n, icon = "0", PackageItem = new PackageItem() }).ToList();
        view.initItem(items, null);
        // Filling twice with the same two entries must not add a second set. A shorter list then
        // leaves only "A" active, because GetComponentsInChildren without includeInactive skips
        // hidden leftovers.
        view.initItem(items, null);
        Assert.Equal(new[] { "A", "B" }, view.content.GetComponentsInChildren<ItemPackage>().Select(i => i.tvName.text));
        view.initItem(items.Take(1).ToList(), null);
        Assert.Equal(new[] { "A" }, view.content.GetComponentsInChildren<ItemPackage>().Select(i => i.tvName.text));

        var gold = Scenes.Find<CategoriesGold>("categoriesGold");
        // The gold category follows the same rule with its own data and listener: one pack in
        // gives one active view.
        gold.initItem(gold.data.Take(1).ToList(), "Gold", gold._listener);
        Assert.Single(All<ItemGold>("itemsView(Clone)"));
    }

    [Theory]
    [InlineData(29, "x")]
    [InlineData(30, "x_medium")]
    [InlineData(59, "x_medium")]
    [InlineData(60, "x_old")]
    public void PackageIconWearsFrom30And60PercentUsed(int used, string icon)
    {
        EngineHost.Reset();
        var view = new GameObject("view").AddComponent<CategoriesPackageItem>();
        // With maxUse 100, 29 used keeps "x", 30 through 59 give "x_medium" and 60 gives "x_old",
        // so both thresholds are inclusive.
        var item = new ItemS { icon = "x", PackageItem = new PackageItem { maxUse = 100, usedCount = used } };
        Assert.Equal(icon, view.calculateIcon(item));
    }

    static RawImage[] Banners() => All<RawImage>("bannerView(Clone)");

    [Fact]
    public void BannersLoadCacheAndOpenOneWebview()
    {
        string png = Path.Combine(Path.GetTempPath(), "store-banner.png");
        // A short byte sequence is saved as a local banner image, and the assert below expects it
        // to load as 32 by 16.
        File.WriteAllBytes(png, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 32, 0, 0, 0, 16 });
        // Clears the shared banner cache so no texture from an earlier test is reused.
        Constance.Banners.Clear();
        // Three banners: 61 has the local image and a link, 62 has no image, and 63 has an
        // unreachable image and no link.
        Scenes.Open("Home", Seed(j => Lobby(j, "LOBBY_BANNER")["data"] = JArray.Parse(
            "[{id:61,urlImage:'" + png.Replace("\\", "/") + "',link:'http://127.0.0.1:9/a'},{id:62,urlImage:null,link:'http://127.0.0.1:9/b'},{id:63,urlImage:'http://127.0.0.1:9/x.png'}]")));
        EngineHost.Run(0.5f);
        RawImage[] shown = Banners();
        Assert.Equal((32, 16), (shown[0].texture.width, shown[0].texture.height));
        // After 0.5 s, both banners without a usable image show errorSprite.
        Assert.Equal(new[] { "errorSprite", "errorSprite" }, shown.Skip(1).Select(b => b.texture.name));

        HomeBehaviourScript.instance.initBanner();
        EngineHost.Step();
        RawImage[] again = Banners();
        // Running initBanner again reuses 61's cached texture object. The cache holds only 61 and
        // 62, not 63.
        Assert.Same(shown[0].texture, again[0].texture);
        Assert.Equal(new[] { 61, 62 }, Constance.Banners.Keys.Order());

        var web = Scenes.Find<Webview>("webview");
        again[0].GetComponent<Button>().onClick.Invoke();
        // Two banner clicks before one step open a single webview, pointed at the first banner's
        // link.
        again[1].GetComponent<Button>().onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("http://127.0.0.1:9/a", All<UniWebView>("UniWebView").Single().url);
        Assert.Equal("ShowWebview", web.webAnim.state);
        // Closing destroys the webview and resets isShow.
        web.btnClose.onClick.Invoke();
        EngineHost.Step();
        Assert.Empty(All<UniWebView>("UniWebView"));
        Assert.Equal(("HideWebview", false), (web.webAnim.state, web.isShow));

        // Drives the texture coroutine by hand: the first MoveNext starts the load, and after 0.5
        // s the next one yields the loaded Texture2D.
        IEnumerator download = WidgetUtils.GetUrlTexture(png, null);
        download.MoveNext();
        EngineHost.Run(0.5f);
        Assert.True(download.MoveNext());
        Assert.Equal(32, ((Texture2D)download.Current).width);
    }

    [Fact]
    public void NewerStoreVersionShowsUpdateThatOpensStorePage()
    {
        AppstoreHandler.lastOpened = null;
        // Store version 19 counts as newer, so the update dialog shows, and btnUpdate opens the
        // store page for BundleId.
        Scenes.Open("Home", Seed(j => Lobby(j, "GENERAL_CONFIG")["storeConfigs"][0]["versionNumber"] = 19));
        Assert.NotNull(Scenes.Find<Transform>("forceUpdate/dialog"));
        Scenes.Find<Button>("btnUpdate").onClick.Invoke();
        Assert.Equal(Constance.BundleId, AppstoreHandler.lastOpened);
    }

    /// <summary>
    /// Counts doNotRequireUpdate calls, so the no-update path can be checked to report exactly
    /// once.
    /// </summary>
    class Listener : StoreUpdateListener
    {
        public int calls;
        public void doNotRequireUpdate() => calls++;
    }

    [Theory]
    [InlineData(false, 18)]
    [InlineData(false, 17, 18)]
    [InlineData(true, 18, 19)]
    public void UpdateOnlyForAVersionNewerThanCurrent(bool update, params int[] versions)
    {
        EngineHost.Reset();
        // Adds ForceUpdate with its dialog hidden first, so the dialog's state afterwards comes
        // only from setData.
        var f = Scenes.Add<ForceUpdate>("forceUpdate", u => u.transform.Find("dialog").gameObject.SetActive(false));
        var l = new Listener();
        // Version 18 alone, or 18 with 17, is not newer and calls the listener once. A list
        // containing 19 shows the dialog and never calls it.
        f.setData(versions.Select(v => new Model.StoreConfig("s", 1, v, "")).ToList(), l);
        Assert.Equal(update, f.transform.Find("dialog").gameObject.activeSelf);
        Assert.Equal(update ? 0 : 1, l.calls);
    }
}
