/*
 * Drives the home screen of a SmartFoxServer client. Awake sets the singleton, registers server
 * event handlers, and hands the shared SmartFox connection to the store, package, reconnect and
 * keep-alive components. It also copies the lobby's general config room variable into PlayerPrefs.
 * Start wires the home buttons, and Play sends a matching request built from the filter type and
 * title stored in PlayerPrefs, which FilterScript and getGeneralConfig both write. Update
 * refreshes mute state each frame, counts down an open match invite until it sends the invite
 * result, and handles the Escape key.
 */
using System;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using UnityEngine.SceneManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Model.REQ;
using Model.RESP;
using Utils.Common;
using Utils.Home.Store;
using DefaultNamespace;
using Model.GeneralConfig;

public partial class HomeBehaviourScript : MonoBehaviour,DefaultNamespace.StoreUpdateListener
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances leave it pointing at that first one.
    /// </summary>
    public static HomeBehaviourScript instance;
    [SerializeField] private SettingBehaviour setting;
    [SerializeField] private FilterScript filter;
    [SerializeField] private ProfileScript profile;
    [SerializeField] private StoreBehaviour store;
    [SerializeField] private Utils.Home.Package.PackageBehaviour package;
    [SerializeField] private Webview webview;
    [SerializeField] private MatchingBehaviourScript matching;
    [SerializeField] private Utils.Home.Banner.BannerScript BannerScript;
    [SerializeField] private ReconnectBehaviourScript reconnect;
    [SerializeField] private Button btnPlay, btnFilter,
        btnSetting, btnAvatar, btnGold, btnScore, btnRank;
    [SerializeField] private Animator inviteMatchAnim,responseDialogAnimator;
    [SerializeField] private ForceUpdate forceUpdate;
    private string avaId = "";
    //Invite match
    [SerializeField] private GameObject inviteMatch;
    [SerializeField] private Text textContent;
    [SerializeField] private Text tvTimeout;
    [SerializeField] private Button btnAccept, btnCancel, btnClose;
    public GameObject respondObject,optA,optB;
    public Text contentRespond;
    public Text LeftText,RightText;
    public Button btnCloseRespond, btnCancelRespond, btnOkRespond,btnOk;
    /// <summary>
    /// Seconds left before an open invite is answered automatically. Update counts it down and
    /// resets it to 10 after sending.
    /// </summary>
    private float timeOutInvite = 10;
    private BasicSFSManager _basicSfsManager;
    private SmartFox sfs;
    /// <summary>
    /// Payload sent back unchanged with CMD_INVITEE_RESULT when the invite countdown runs out.
    /// </summary>
    private RESP_InviteMatchData inviteTemp;
    /// <summary>
    /// Gates the invite countdown in Update. It is cleared as soon as the timeout fires, so the
    /// result is sent only once per invite.
    /// </summary>
    bool isProcess;
    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        UnityEngine.Screen.orientation = ScreenOrientation.LandscapeLeft;
        _basicSfsManager = BasicSFSManager.getInstance(gameObject);
        _basicSfsManager.reInit();
        sfs = _basicSfsManager.getSFS();
        // Handlers are registered in Awake so they exist before Start sends requests and reads
        // profile data over the same connection.
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, onExtensionResponse);
        sfs.AddEventListener(SFSEvent.ROOM_JOIN, OnUserJoinRoom);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariableUpdate);
        sfs.AddEventListener(SFSEvent.USER_VARIABLES_UPDATE, OnUserVariableUpdate);
        sfs.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
        sfs.AddEventListener(SFSEvent.CONNECTION_RESUME, onConnectionResume);
        // The store receives this object as its StoreUpdateListener, so store callbacks arrive in
        // this class.
        store.initSmartFox(sfs,this);
        package.initSmartFox(sfs);
        
        reconnect.setSFS(_basicSfsManager);
        // Runs in Awake, before Start, so the filter type and title it writes are already in
        // PlayerPrefs when Play is first pressed.
        getGeneralConfig();
        DefaultNamespace.KeepAlive.instance.getBSFS(_basicSfsManager);
    }

    public void getGeneralConfig()
    {
        // The room variable value is cast with as. Any value that is not an SFSObject gives null,
        // and then the whole method does nothing.
        ISFSObject config = Constance.GetRoomVariable(sfs, Constance.GENERAL_CONFIG).Value as SFSObject;
        if (config != null)
        {
            string json = config.ToJson();
            if (!string.IsNullOrEmpty(json))
            {

                GeneralConfig generalConfig = ObjUtils.objFromJson<GeneralConfig>(json);
                if (generalConfig.matchFilterCfg.filterGenderObjs!=null)
                {
                    if (generalConfig.matchFilterCfg.filterGenderObjs.Count>0)
                    {
                        for (int i=0; i < generalConfig.matchFilterCfg.filterGenderObjs.Count; i++)
                        {
                            // Only index 0 is acted on. With three filter entries, the first
                            // entry's type and title become the stored filter and the other two
                            // are ignored. This overwrites any filter the player saved earlier
                            // through FilterScript.
                            if (i==0)
                            {
                                if (generalConfig.matchFilterCfg.filterGenderObjs[i]!=null)
                                {
                                    PlayerPrefs.SetInt(Constance.TYPE_FILTER, generalConfig.matchFilterCfg.filterGenderObjs[i].type);
                                    PlayerPrefs.SetString(Constance.TITLE_FILTER, generalConfig.matchFilterCfg.filterGenderObjs[i].title);
                                }
                               
                            }
                           
                        }
                    }
                }


                // Store configs go to ForceUpdate along with this object as its listener, but only
                // when at least one config exists.
                if (generalConfig.storeConfigs != null && generalConfig.storeConfigs.Count > 0)
                {
                    Debug.Log(generalConfig.storeConfigs[0].name);
                    forceUpdate.setData(generalConfig.storeConfigs, this);
                }


                // The keep-alive interval from the config is stored for other components to read
                // from PlayerPrefs.
                PlayerPrefs.SetFloat(Constance.TIME_KEEP_ALIVE, generalConfig.keepAliveTime);

            }
        }
    }

    private void OnUserEnterRoom(BaseEvent evt)
    {

        Debug.Log("Evt enter room: " + evt.ToString());
    }

 
  void Start()
    {


        btnPlay.onClick.AddListener(() => {
           
            // The defaults 0 (All) and "all" apply only when the keys were never written. The type
            // is either FilterScript's saved dropdown index or the first type from the general
            // config.
            int filterType = 0; //ALL
            string countryCode = "all";
            filterType = PlayerPrefs.GetInt(Constance.TYPE_FILTER, 0);
            countryCode = PlayerPrefs.GetString(Constance.TITLE_FILTER,"all");

            REQ_CreateMatching request = new REQ_CreateMatching(filterType, countryCode);
            // The request is scoped to the lobby room. The matching view opens immediately,
            // without waiting for a server reply.
            sfs.Send(new Sfs2X.Requests.ExtensionRequest(Constance.CMD_CREATE_MATCH_GOLD_MINER, ObjUtils.getSFSObjFromObject(request), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
            matching.showNoOpponent(false);
            matching.showMatching(true);
        });

        btnRank.onClick.AddListener(() =>
        {
            // Hides the ad banner before leaving the home screen for the Rank scene.
            GoogleMobileAdsScript.instance.showBanner(false);
            Constance.LoadSceneAsyn("Rank");
        });

        btnSetting.onClick.AddListener(() =>
        {
            setting.ShowDialog(true);
        });
        btnFilter.onClick.AddListener(() =>
        {
            filter.ShowFilter(true);
        });
        avaId = PlayerPrefs.GetString(Constance.AVATAR_ID);
        // The profile is built from the avatar id saved in PlayerPrefs plus the profile data read
        // from the connection.
        profile.setProfile(avaId, Constance.getProfile(sfs),sfs);
        initBanner();

        store.initItemData();
        package.initItemData();
    }

    public void initBanner()
    {
      
        RoomVariable config = Constance.GetRoomVariable(sfs, Constance.LOBBY_BANNER);
        // The banner is optional. A missing LOBBY_BANNER variable returns early, and an empty Data
        // list skips InitBanner too.
        if (config == null)
            return;
        RESP_Banner banner = ObjUtils.objFromJson<RESP_Banner>(config.GetSFSObjectValue().ToJson());

        if (banner.Data.Count > 0)
        {
            BannerScript.InitBanner(banner.Data, Constance.getProfile(sfs), webview);
            Debug.LogWarning("Init Banner 1");
        }

    }


    void OnConnectionRetry(BaseEvent e)
    {

    }

    void onConnectionResume(BaseEvent e)
    {
        // Hides the reconnect UI once the connection has resumed.
        reconnect.hideAll();
    }


    void OnUserVariableUpdate(BaseEvent evt)
    {

        // Names of the user variables that changed in this update; each matching name triggers its
        // own refresh.
        List<string> changedVars = (List<string>)evt.Params["changedVars"];

        //Show variables update
        if (changedVars.Count > 0)
        {
            for (int i = 0; i < changedVars.Count; i++)
            {
                // A statistics or wallet change rebuilds the profile from the connection's current
                // data.
                if (changedVars[i].Equals(Constance.VAR_USER_GAME_STATISTIC)||changedVars[i].Equals(Constance.USER_WALLET))
                {
                    profile.setProfile(avaId, Constance.getProfile(sfs),sfs);

                }

                if (changedVars[i].Equals(Constance.USER_CHEST_ITEM))
                {

                    // Chest items are reloaded only when the changed user is the local player.
                    if (((User)evt.Params["user"]).IsItMe)
                    {
                        package.initItemData();
                    }
                }
            }
        }
    }

    void OnRoomVariableUpdate(BaseEvent evt)
    {

    }

    void OnUserJoinRoom(BaseEvent evt)
    {

    }

    /// <summary>
    /// Reuses the shared response dialog to report that a wallet value is too low, using the
    /// single-button optB layout. Listeners are removed before adding, so repeated calls do not
    /// stack handlers on buttons that the quit prompt also rebinds.
    /// </summary>
    public void showEnoughtCount()
    {

        contentRespond.text = Constance.MESS_WALLET_VALUE_NOT_ENOUGH;
        optA.SetActive(false);
        optB.SetActive(true);
        btnCloseRespond.onClick.RemoveAllListeners();
        btnCloseRespond.onClick.AddListener(() =>
        {
            responseDialogAnimator.Play(Constance.HIDE_DIALOG);
        });

        btnOk.onClick.RemoveAllListeners();
        btnOk.onClick.AddListener(() =>
        {
            responseDialogAnimator.Play(Constance.HIDE_DIALOG);
        });

        btnOkRespond.onClick.RemoveAllListeners();
        btnOkRespond.onClick.AddListener(() =>
        {
            responseDialogAnimator.Play(Constance.HIDE_DIALOG);
        });
        responseDialogAnimator.Play(Constance.SHOW_DIALOG);
    }


    void Update()
    {
        checkSound();

        // Example: at 60 fps each frame removes about 0.017 s. The label rounds with f0, so 9.6
        // seconds left shows as 10.
        if (inviteMatch.activeSelf)
        {
            if (isProcess)
            {
                if (timeOutInvite > 0)
                {
                    timeOutInvite -= Time.deltaTime;
                    tvTimeout.text = "Automatic declined after: " + timeOutInvite.ToString("f0") + " s.";
                }
                else
                {
                    // isProcess is cleared before sending so later frames cannot resend. The timer
                    // goes back to 10 for the next invite.
                    isProcess = false;
                    sfs.Send(new Sfs2X.Requests.ExtensionRequest(Constance.CMD_INVITEE_RESULT, ObjUtils.getSFSObjFromObject(inviteTemp), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
                    inviteMatchAnim.Play(Constance.HIDE_DIALOG);
                    timeOutInvite = 10;
                }
            }
        }
        if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape first closes the store's loading overlay, then either shows a quit prompt
                // or navigates home.
                if (store.Loading.activeSelf)
                {
                    store.Loading.SetActive(false);
                }
            // At position 2, a two-button confirm is shown and only QUIT calls Application.Quit.
            // All three buttons get fresh listeners each time, so no earlier handler fires.
            if (NavigateBehaviourScript.instance.position==2)
            {
                contentRespond.text = "Are you sure you want to quit?";
                optA.SetActive(true);
                optB.SetActive(false);
                LeftText.text = "CANCEL";
                RightText.text = "QUIT";
                btnCancelRespond.onClick.RemoveAllListeners();
                btnCancelRespond.onClick.AddListener(() =>
                {
                    responseDialogAnimator.Play(Constance.HIDE_DIALOG);
                });
                btnCloseRespond.onClick.RemoveAllListeners();
                btnCloseRespond.onClick.AddListener(() =>
                {
                    responseDialogAnimator.Play(Constance.HIDE_DIALOG);
                });
                btnOkRespond.onClick.RemoveAllListeners();
                btnOkRespond.onClick.AddListener(() =>
                {
                    responseDialogAnimator.Play(Constance.HIDE_DIALOG);
                    Application.Quit();
                });
                responseDialogAnimator.Play(Constance.SHOW_DIALOG);
            }
            else
            {
                NavigateBehaviourScript.instance.GoToHome();
            }
            }
    }

    public void onCancelButtonClick()
    {
        // Sends an empty SFSObject to the lobby room's cancel command.
        sfs.Send(new ExtensionRequest(Constance.CMD_CANCEL_MATCH_GOLD_MINER, new SFSObject(), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
    }

    public void onRetryButtonClick()
    {
        // Retry always uses filter type 0 and "all", not the PlayerPrefs values that Play uses.
        REQ_CreateMatching request = new REQ_CreateMatching(0, "all");
        sfs.Send(new Sfs2X.Requests.ExtensionRequest(Constance.CMD_CREATE_MATCH_GOLD_MINER, ObjUtils.getSFSObjFromObject(request), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        matching.showNoOpponent(false);
        matching.showMatching(true);
    }
    bool soundFXOn;
    bool musicOn;
    public AudioSource backSound, clickSound;

    /// <summary>
    /// Runs every frame from Update, so a changed preference applies on the next frame. A missing
    /// key counts as on (default 1), and any positive value counts as on.
    /// </summary>
    void checkSound()
    {
        if (PlayerPrefs.GetInt(Constance.SOUND_FX, 1) > 0)
        {
            soundFXOn = true;
        }
        else
        {
            soundFXOn = false;
        }
        if (PlayerPrefs.GetInt(Constance.MUSIC, 1) > 0)
        {
            musicOn = true;
        }
        else
        {
            musicOn = false;
        }
        backSound.mute = !musicOn;
        clickSound.mute = !soundFXOn;
    }


    public void hideProfile()
    {
        profile.showDetailProfile(false);
    }

    public void sendLogout()
    {
        // The logout request is sent before the manager's disconnected call.
        sfs.Send(new LogoutRequest());
        _basicSfsManager.disconnected();
    }

    public void doNotRequireUpdate()
    {
      
    }

    /// <summary>
    /// Reports idle as true when the app pauses and false when it resumes. Nothing is sent unless
    /// the manager's isOk returns true.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        REQ_UpdatUserState req = new REQ_UpdatUserState();
        if (pauseStatus)
        {
            Debug.Log("Pause State True");
            req.idle = true;
          
        }
        else
        {
            Debug.Log("Pause State False");
            req.idle = false;
        }

        if (_basicSfsManager.isOk())
        {
            sfs.Send(new ExtensionRequest(Constance.CMD_UPDATE_STATE, ObjUtils.getSFSObjFromObject(req), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        }
      

    }
}
