/*
 * Checks the Splash scene's two paths. With no TEST_FLAG on a reset host, it hides its picker,
 * stores Authent Scene as the next scene and loads Loading. With TEST_FLAG 1, a server dropdown
 * starts at the stored POS_HOST. Connect then stores the chosen index and typed address and loads
 * Loading, or refuses an empty address with a toast.
 */
using System.Linq;
using Example;
using ToastPlugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using Xunit;

public class SplashTests
{
    [Fact]
    public void NormalStartStoresAuthentSceneAndLoadsLoading()
    {
        EngineHost.Reset();
        // Built by hand on a reset host where no TEST_FLAG is stored, so the picker stays hidden.
        SplashScript splash = EngineHost.Fill(new GameObject("Splash").AddComponent<SplashScript>());
        EngineHost.Step();
        EngineHost.Step();
        Assert.False(splash.testObject.activeSelf);
        Assert.Equal("Authent Scene", PlayerPrefs.GetString(Constance.SCENE_NAME));
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
    }

    static SplashScript Picker(int stored)
    {
        Scenes.Start();
        // Clears the last toast, so a message from an earlier test cannot satisfy the
        // empty-address check.
        ToastHelper.last = null;
        PlayerPrefs.SetInt(Constance.TEST_FLAG, 1);
        PlayerPrefs.SetInt(Constance.POS_HOST, stored);
        Scenes.Load("Splash");
        return Scenes.Find<SplashScript>("Splash");
    }

    [Fact]
    public void ServerPickerStoresCustomAddressAndLoadsLoading()
    {
        SplashScript splash = Picker(0);
        Dropdown servers = Scenes.Find<Dropdown>("_dropdownServer");
        Assert.True(splash.testObject.activeSelf);
        Assert.Equal(new[] { "CMC server", "Local Server", "Garrotor", "Custom Address" }, servers.options.Select(o => o.text));
        // Index 3 is the custom entry: choosing it shows inputIpAddress, and any other choice
        // removes it.
        servers.value = 3;
        Assert.NotNull(Scenes.Find<InputField>("inputIpAddress"));
        servers.value = 1;
        Assert.Null(Scenes.Find<InputField>("inputIpAddress"));
        servers.value = 3;
        Scenes.Find<InputField>("inputIpAddress").text = "127.0.0.1";
        Scenes.Find<Button>("btnConnect").onClick.Invoke();
        EngineHost.Step();
        Assert.Equal(3, PlayerPrefs.GetInt(Constance.POS_HOST));
        Assert.Equal("127.0.0.1", PlayerPrefs.GetString(Constance.IP_ADDRESS));
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void PickerStartsAtStoredChoiceAndRefusesEmptyAddress()
    {
        // Starting at stored index 3 leaves the address field empty. Connect then only toasts,
        // stores neither IP_ADDRESS nor SCENE_NAME, and stays on Splash.
        Picker(3);
        Assert.Equal(3, Scenes.Find<Dropdown>("_dropdownServer").value);
        Scenes.Find<Button>("btnConnect").onClick.Invoke();
        EngineHost.Step();
        Assert.Equal("IP Address must not null!", ToastHelper.last);
        Assert.False(PlayerPrefs.HasKey(Constance.IP_ADDRESS) || PlayerPrefs.HasKey(Constance.SCENE_NAME));
        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
    }
}
