/*
 * Checks the client's loading screen and reconnect flow against a simulated server. It covers the
 * progress bar and the switch to the stored scene, the prompt after a dropped connection, and
 * reconnecting with stored session and host preferences. It also checks what happens when offline
 * or pointed at a wrong host, and the keep-alive requests. Most tests start from Home. Reconnect
 * drops the player, lets one frame pass, applies preference changes and presses Connect. Time
 * moves only through EngineHost.Step and Run, so each assertion is tied to a fixed amount of
 * simulated seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DefaultNamespace;
using Example;
using Sfs2X;
using Sfs2X.Requests;
using ToastPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using Xunit;

public class ConnectionTests
{
    /// <summary>
    /// Toast text expected when the stored session is refused, whether it is unknown or empty.
    /// </summary>
    const string LoginAgain = "There is an error in obtaining user information. Please login again to continue!";
    /// <summary>
    /// Dialog text expected once a connection to a wrong host has failed, about 8 seconds after
    /// Connect.
    /// </summary>
    const string CannotConnect = "Can not connect to server.\nPlease restart the game!";

    static string Scene => SceneManager.GetActiveScene().name;

    static ReconnectBehaviourScript Home(string json = null)
    {
        Scenes.Open("Home", json);
        // Clearing this makes ToastHelper.last hold only toasts raised after Home opened, which is
        // what the session test compares.
        ToastHelper.last = null;
        return Scenes.Find<ReconnectBehaviourScript>("reconnect");
    }

    // Home open, connection dropped, prefs changed, then the prompt's Connect button
    static ReconnectBehaviourScript Reconnect(Action prefs, out SmartFox sfs)
    {
        ReconnectBehaviourScript r = Home();
        sfs = BasicSFSManager.getInstance(r.gameObject).getSFS();
        Scenes.Server.Drop(Scenes.Player);
        // One step lets the drop be handled, showing the prompt, before the preference changes are
        // made for the Connect press.
        EngineHost.Step();
        prefs();
        r.btnConnect.onClick.Invoke();
        // 0.2 seconds is enough for the tests that follow to see login and lobby join, or the
        // refusal toast.
        EngineHost.Run(0.2f);
        return r;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void LoadingScreenFillsThenLoadsStoredScene(bool landscape)
    {
        Scenes.Start();
        PlayerPrefs.SetString(Constance.SCENE_NAME, "Rank");
        // The landscape variant adds LoadingLandscape to a new "Loading" scene and its fill image
        // is named "coindImage" rather than "cointImage".
        if (landscape) Scenes.Add<LoadingLandscape>("Loading");
        else Scenes.Load("Loading");
        // At 1.1 seconds the slider (0 to 100) and the fill image (0 to 1) are expected near the
        // same fraction, about half. The stored scene is not loaded yet; by 2.3 seconds in total
        // it is.
        EngineHost.Run(1.1f);
        Assert.InRange(Scenes.Find<Slider>("sliderBar").value, 45, 51);
        Assert.InRange(Scenes.Find<Image>(landscape ? "coindImage" : "cointImage").fillAmount, 0.45f, 0.51f);
        Assert.NotEqual("Rank", Scene);
        EngineHost.Run(1.2f);
        Assert.Equal("Rank", Scene);
    }

    [Fact]
    public void ReconnectUsesCustomAddressLogsInAndJoinsLobby()
    {
        Reconnect(() =>
        {
            PlayerPrefs.SetString(Constance.URL_HOST, "127.0.0.9");
            PlayerPrefs.SetInt(Constance.POS_HOST, 3);
            PlayerPrefs.SetString(Constance.IP_ADDRESS, "127.0.0.1");
        }, out SmartFox sfs);
        Assert.Equal(Scenes.Player, sfs.MySelf.Name);
        Assert.Equal(Constance.LOBBY_ROOM, sfs.LastJoinedRoom.Name);
        Assert.Equal("Home", PlayerPrefs.GetString(Constance.SCENE_NAME));
    }

    [Fact]
    public void RefusedSessionAsksLoginAgainAndWrongAddressErrs()
    {
        // An unknown and an empty session are each expected to give the same toast and to store
        // "Authent Scene" as the scene to return to.
        foreach (string session in new[] { "unknown", "" })
        {
            Reconnect(() => PlayerPrefs.SetString(Constance.USER_SESSION, session), out _);
            Assert.Equal(LoginAgain, ToastHelper.last);
            Assert.Equal("Authent Scene", PlayerPrefs.GetString(Constance.SCENE_NAME));
        }
        ReconnectBehaviourScript r = Reconnect(() => PlayerPrefs.SetString(Constance.URL_HOST, "127.0.0.2"), out SmartFox sfs);
        Assert.False(sfs.IsConnected);
        Assert.True(r.Loading.activeSelf);
        EngineHost.Run(8f);
        Assert.Equal(CannotConnect, r.content.text);
        Assert.True(r.option_2.activeSelf && r.connectionDialog.activeSelf && !r.Loading.activeSelf);
    }

    [Fact]
    public void ConnectWhileLoggedInGoesHomeAndOfflineDoesNotConnect()
    {
        // Pressing Connect while still connected stores Home and goes through the Loading scene.
        Home().btnConnect.onClick.Invoke();
        EngineHost.Run(0.2f);
        Assert.Equal("Home", PlayerPrefs.GetString(Constance.SCENE_NAME));
        Assert.Equal("Loading", Scene);

        // With no reachability the Connect press makes no connection, stays on Home and leaves the
        // option_1 dialog open.
        ReconnectBehaviourScript r = Reconnect(() => Application.internetReachability = NetworkReachability.NotReachable, out SmartFox sfs);
        Assert.False(sfs.IsConnected);
        Assert.Equal("Home", Scene);
        Assert.True(r.connectionDialog.activeSelf && r.option_1.activeSelf);
    }

    [Fact]
    public void LostConnectionPromptsThenConnectReturnsHome()
    {
        ReconnectBehaviourScript r = Home();
        Scenes.Server.Drop(Scenes.Player);
        EngineHost.Step();
        // Right after a drop with reachability, the dialog, option_1 and the loading indicator are
        // all visible.
        Assert.True(r.connectionDialog.activeSelf && r.option_1.activeSelf && r.Loading.activeSelf);
        Assert.Equal("Disconnected to server. \n You want to reconnect?", r.content.text);
        r.btnConnect.onClick.Invoke();
        EngineHost.Run(0.2f);
        Assert.Equal("Loading", Scene);
        EngineHost.Run(2.4f);
        Assert.Equal("Home", Scene);
        Assert.True(Scenes.Find<BasicSFSManager>("Home").isOk());
    }

    [Fact]
    public void OfflineLossHidesLoadingHideAllStopsErrorAndButtonsQuit()
    {
        ReconnectBehaviourScript r = Home();
        // Without reachability the same drop shows the dialog but not the loading indicator.
        Application.internetReachability = NetworkReachability.NotReachable;
        Scenes.Server.Drop(Scenes.Player);
        EngineHost.Step();
        Assert.True(r.connectionDialog.activeSelf && !r.Loading.activeSelf);

        r = Reconnect(() => PlayerPrefs.SetString(Constance.URL_HOST, "127.0.0.2"), out _);
        EngineHost.Run(2f);
        // hideAll runs 2 seconds in, before the 8 second failure point. The following 7 seconds
        // show the failure dialog is not raised afterwards.
        r.hideAll();
        EngineHost.Run(7f);
        Assert.False(r.option_2.activeSelf || r.connectionDialog.activeSelf || r.Loading.activeSelf);

        foreach (Button b in new[] { r.btnExit, r.btnQuit })
        {
            // Reset before each press, so each button is shown to quit on its own.
            Application.quitCalled = false;
            b.onClick.Invoke();
            Assert.True(Application.quitCalled);
        }
    }

    [Fact]
    public void KeepAliveSendsAtConfiguredIntervalOnlyWhileLoggedIn()
    {
        string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json"));
        // Lowering keepAliveTime from 30 to 5 gives sends at 5 and 10 seconds: none by 4.8
        // seconds, two by 10.2.
        Home(json.Replace("\"keepAliveTime\": 30", "\"keepAliveTime\": 5"));
        int Sent() => Scenes.Server.Requests.Count(q => q.Cmd == Constance.KEEP_ALIVE && q.Room == Constance.LOBBY_ROOM);
        EngineHost.Run(4.8f);
        Assert.Equal(0, Sent());
        EngineHost.Run(5.4f);
        Assert.Equal(2, Sent());
        var seen = new List<string>();
        // Assigning rather than adding means seen holds only what the host logs after the logout.
        Scenes.Server.Log = seen.Add;
        Scenes.Find<BasicSFSManager>("Home").getSFS().Send(new LogoutRequest());
        EngineHost.Run(11f);
        Assert.DoesNotContain(seen, s => s.Contains(Constance.KEEP_ALIVE));
    }
}
