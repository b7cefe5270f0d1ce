using UnityEngine;
using UnityEngine.SceneManagement;
using Utils.Common;
using Xunit;

public class SplashTests
{
    [Fact]
    public void NormalStartStoresAuthentSceneAndLoadsLoading()
    {
        EngineHost.Reset();
        SplashScript splash = EngineHost.Fill(new GameObject("Splash").AddComponent<SplashScript>());
        EngineHost.Step();
        EngineHost.Step();
        Assert.False(splash.testObject.activeSelf);
        Assert.Equal("Authent Scene", PlayerPrefs.GetString(Constance.SCENE_NAME));
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
    }
}
