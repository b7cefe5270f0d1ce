/*
 * Shows both players before a match using the values MatchingBehaviourScript.setDataPrepare stored
 * in PlayerPrefs, then loads the GamePlay scene. Missing keys read as empty strings or 0, so flags
 * and avatars are set only when a code or URL is present.
 */
using System;
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using WebSocketSharp;

public class PairingScript : MonoBehaviour
{
    public Text otherPlayer;
    public Text meScore;
    public Text otherPlayerScore;
    
    public Image meAvatar;
    public Image otherPlayerAvatar;
    public Image meNational;
    public Image otherPlayerNational;

    public GameObject overlayBlack;
    
    // Start is called before the first frame update
    void Start()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        setData();
    }
    
    public void setData()
    {
        var myNationCode = PlayerPrefs.GetString("MeNational");
        var myAvatarUrl = PlayerPrefs.GetString("MeAvatar");
        var myPoint = PlayerPrefs.GetInt("MeScore");

        var opNationCode = PlayerPrefs.GetString("UserNational");
        var opName = PlayerPrefs.GetString("UserName");
        var opAvatarUrl = PlayerPrefs.GetString("UserAvatar");
        var opPoint = PlayerPrefs.GetInt("UserScore");

        meScore.text = "" + myPoint;
        otherPlayer.text = opName;
        otherPlayerScore.text = "" + opPoint;

        if (!string.IsNullOrEmpty(opNationCode))
            otherPlayerNational.sprite = WidgetUtils.getSpriteSticky(Constance.NATIONAL_FOLDER, opNationCode);

        // Avatar images load in their own coroutines while the scene timer runs.
        if (!Ext.IsNullOrEmpty(opAvatarUrl) && !opAvatarUrl.Equals(""))
            StartCoroutine(WidgetUtils.LoadImageUrl(otherPlayerAvatar, opAvatarUrl));

        if (!string.IsNullOrEmpty(myNationCode))
            meNational.sprite = WidgetUtils.getSpriteSticky(Constance.NATIONAL_FOLDER, myNationCode);

        if (!Ext.IsNullOrEmpty(myAvatarUrl) && !myAvatarUrl.Equals(""))
            StartCoroutine(WidgetUtils.LoadImageUrl(meAvatar, myAvatarUrl));

        StartCoroutine(goToGame());
    }


    /// <summary>
    /// The black overlay lifts after 1.5 s and the game scene loads 3 s later, 4.5 s in total,
    /// whether or not the avatars have finished loading.
    /// </summary>
    public IEnumerator goToGame()
    {
        yield return new WaitForSeconds(1.5f);
        overlayBlack.SetActive(false);
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("GamePlay");
    }
    
    void Update()
    {
        
    }
}
