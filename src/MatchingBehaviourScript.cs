/*
 * Controls the matchmaking overlay. It shows and hides the overlay with animations, counts elapsed
 * search time each frame and shows the no-opponent panel. Retry and cancel are passed on to
 * HomeBehaviourScript. When a match is prepared, both players' profiles and points go into
 * PlayerPrefs before the landscape loading scene loads, and PairingScript reads the same keys.
 * Once setWaiting10s has been called, any search running past 10 seconds is ended automatically.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DefaultNamespace;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using Object = System.Object;

public class MatchingBehaviourScript : MonoBehaviour
{
    [SerializeField] private Animator rootAnim;
    [SerializeField] private Button btnCancel;
    [SerializeField] private Button btnRetry;
    [SerializeField] private Button btnBack;
    [SerializeField] private GameObject Root;
    [SerializeField] private GameObject overlay;
    [SerializeField] private GameObject BackgroundAll;
    [SerializeField] private GameObject NoOpponent;
    [SerializeField] private GameObject Pairing;
    [SerializeField] private Text matchingText;
    [SerializeField] private Text PlayerName;
    [SerializeField] private Text ScoreMe;
    [SerializeField] private Text ScorePlayer;
    [SerializeField] private Image AvatarMe;
    [SerializeField] private Image NationalMe;
    [SerializeField] private Image AvatarPlayer;
    [SerializeField] private Image NationalTheir;
    /// <summary>
    /// Keeps repeated show calls from restarting the show animation and the timer.
    /// </summary>
    private bool alreadyShown;
    private float time;
    private bool isMatched;
    private bool isStart;
    /// <summary>
    /// Once set, this stays set for the life of the component.
    /// </summary>
    private bool isWait10S;

    private void Start()
    {
        btnCancel.onClick.AddListener(onCancelClick);
        btnRetry.onClick.AddListener(onRetryClick);
        // Back hides both panels before cancelling the search.
        btnBack.onClick.AddListener(() =>
        {
            showMatching(false);
            showNoOpponent(false);
            onCancelClick();
        });
    }

    private void onRetryClick()
    {
        HomeBehaviourScript.instance.onRetryButtonClick();
    }

    public void onCancelClick()
    {
        HomeBehaviourScript.instance.onCancelButtonClick();
    }

    public void showMatching(bool isShow)
    {
        if (isShow)
        {
            if (!alreadyShown)
            {
                alreadyShown = true;
                rootAnim.Play("ShowMatching");
                isStart = true;
            }
        }
        else
        {
            alreadyShown = false;
            rootAnim.Play("HideMatching");
        }

        // The background follows every call, even when the show animation is skipped.
        BackgroundAll.SetActive(isShow);
    }

    public void showNoOpponent(bool isShow)
    {
        // Resetting clears isStart, which stops the counter in Update.
        ResetTimeing();
        NoOpponent.SetActive(isShow);
    }

    public void showPairing(bool isShow)
    {
        overlay.SetActive(true);
        StartCoroutine(showPairingView(isShow));
    }

    public IEnumerator showPairingView(bool isShow)
    {
        // The orientation switches at once, and the overlay covers the screen for 2 seconds before
        // the pairing panel changes.
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        yield return new WaitForSeconds(2);
        overlay.SetActive(false);
        Pairing.SetActive(isShow);
    }

    public void ResetTimeing()
    {
        isMatched = false;
        time = 0;
        isStart = false;
    }

    void Update()
    {
        if (!isMatched && isStart)
        {
            time += Time.deltaTime;
            // f0 rounds to whole seconds, so 3.6 is shown as 4 s.
            matchingText.text = "Looking for a match: " + time.ToString("f0") + " s.";
            // This branch runs at most once per search because showNoOpponent resets isStart.
            if (isWait10S == true && time > 10)
            {
                showMatching(false);
                showNoOpponent(true);
                HomeBehaviourScript.instance.onCancelButtonClick();
            }
        }
    }


    public void setDataPrepare(UserProfile itMe, UserProfile profilePlayer2, UserStatistic meStatistic,
        UserStatistic playerStatistic)
    {
        // These keys must match the ones read in PairingScript.setData.
        PlayerPrefs.SetString("MeNational", itMe.countryCode);
        PlayerPrefs.SetString("MeAvatar", itMe.avatarUrl);
        PlayerPrefs.SetInt("MeScore", meStatistic.point);

        PlayerPrefs.SetString("UserNational", profilePlayer2.countryCode);
        PlayerPrefs.SetString("UserName", profilePlayer2.nickname);
        PlayerPrefs.SetString("UserAvatar", profilePlayer2.avatarUrl);
        PlayerPrefs.SetInt("UserScore", playerStatistic.point);

        GoogleMobileAdsScript.instance.showBanner(false);
        SceneManager.LoadScene("Loading Landcsape");
    }

    private IEnumerator GoToGame()
    {
        yield return new WaitForSeconds(4.5f);
        GoogleMobileAdsScript.instance.showBanner(false);
        Constance.LoadSceneAsynLandscape("GamePlay");
    }

    public void setWaiting10s()
    {
        isWait10S = true;
    }
}
