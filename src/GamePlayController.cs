/*
 * Runs one two-player match scene on the client. Start spawns both players with their cosmetics,
 * fills in names and avatars, and subscribes to SmartFox events. Update pumps those events and
 * polls taps on the local support slots. Server extension responses and room-variable updates
 * drive the round: a map-done response builds the map through renderMap, which starts the Ready/Go
 * intro and reports back. Room state updates drive the timer and the end of round, and result
 * responses open the win, loss or tie panel. Each player has two support slots, and the order in
 * which those slots are reused lives in QueueSupportItem's local and remote queues, which
 * getVitriItemPlayer1/2 and onSupportButtonClick share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using DefaultNamespace;
using Model;
using Model.Package;
using Model.RESP;
using Newtonsoft.Json;
using UnityEngine.UI;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using TMPro;
using Utils.Common;

/// <summary>
/// Meant as a single scene object. Start publishes it through the static Instance, so Instance
/// stays null until Start has run.
/// </summary>
public class GamePlayController : MonoBehaviour
{
    /// <summary>
    /// SmartFox client taken from BasicSFSManager in Start. checkRoom fetches it again before each
    /// object message is sent.
    /// </summary>
    private SmartFox sfs;
    /// <summary>
    /// Every map and support item spawned by renderMap or the show-support response is appended
    /// here. ResetGame and ResetMap destroy those objects by walking MapItems' children, not this
    /// list.
    /// </summary>
    private List<GameObject> _item = new List<GameObject>();
    /// <summary>
    /// Spawn points set in Start to x = -2 and x = 2 at the same height, so the two players stand
    /// mirrored about the centre.
    /// </summary>
    private Vector2 _posPlayer1, _posPlayer2;
    public GameObject _localPlayer, _remotePlayer;
    /// <summary>
    /// Map items keyed by server item id, used to find the object a bot consumed. renderMap and
    /// ResetGame clear it, and adding an id that is already present makes Add throw.
    /// </summary>
    public Dictionary<int, GameObject> listItem = new Dictionary<int, GameObject>();
    public static GamePlayController Instance;
    /// <summary>
    /// Prefab names under Resources/Prefabs. _BoomPrefabName is the blast shown at the local player
    /// when it throws a bomb, and _BoomPrefab2Name is the blast shown when a bot bombs the local
    /// player.
    /// </summary>
    private string _boomName = "support_bomb", _BoomPrefabName = "Boom", _BoomPrefab2Name = "Boom2";
    /// <summary>
    /// ShootButtonClick refuses to shoot while this is true, and onConnectionResume clears it.
    /// </summary>
    private bool _isDisconnected;
    [SerializeField] private GameObject MapItems;
    private BasicSFSManager basicSFSManager;
    /// <summary>
    /// Per-user match data keyed by SmartFox user name. It is replaced as a whole each time the
    /// match user data room variable is parsed.
    /// </summary>
    public Dictionary<string, PlayerEntity> PlayerDatas=new Dictionary<string, PlayerEntity>();
    private int _currCountdownValue;
    private int _time;
    /// <summary>
    /// True until the first map-done response. That response then renders the map without calling
    /// ResetGame first.
    /// </summary>
    private bool isFirstGame=true;
    public GameObject ReadyText,
        GoText,
        ShootButton,
        WinPanel,
        LostPanel,
        TiePanel,
        ResultMatchPanel,
        BackZone,
        BgEndMatch,
        panelDisconnect;

    /// <summary>
    /// Two support slots per player, found by name in Start. Each slot is meant to hold one support
    /// item as its first child.
    /// </summary>
    private GameObject Player2SP1, Player2SP2, Player1SP1, Player1SP2;

    public GameObject background;
    
    /// <summary>
    /// Last round result parsed from the result response. It is read only while filling the end
    /// panels.
    /// </summary>
    private GameResultEntity gameResultEntity;
    public Image Player1Avatar,
        Player2Avatar,
        P1Avatar2,
        P2Avatar2,
        WINLOSTIMAGE,
        MatchStateP1,
        MatchStateP2;


    public Text Player1NameText,
        Player2NameText,
        Player1Point,
        Player2Point,
        P1Name2Txt,
        P2Name2Txt,
        addScorePlayer1,
        addScorePlayer2,
        PointEndWin,
        PointEndLost,
        PointEndTie,
        Player1Win,
        Player2Win;

    public TMP_Text PointWinTxt, GoldWinTxt, PointLostTxt, GoldLostTxt, PointTieTxt, GoldTieTxt;
    
    /// <summary>
    /// Ready marks over each player, shown by the replay invitation response and hidden by
    /// ResetGame.
    /// </summary>
    public GameObject ReadyPlayer1, ReadyPlayer2;
    public Text TimeDown;
    public TMP_Text TimeCountDown;
    public Button PlayAgain, BackHome;
    public Text PlayAgainText;
    /// <summary>
    /// Instance of the current Map_{id} prefab. Its children are the anchor points that items are
    /// placed on, indexed by item position.
    /// </summary>
    private GameObject mapGenerated;
    public GameObject 
        CarState1,
        Carstate2,
        waitingPanel;

    private UserProfile Player1Profile, Player2Profile;
    private GameObject x_prefab;
    private AudioSource audioSource;
    public AudioClip backgroundmusic;
    /// <summary>
    /// Set once the local player asks for a replay, so the ready request goes out only once per
    /// round. ResetGame clears it.
    /// </summary>
    private bool _isReadyAgain;
    private Room thisRoom;
    public bool isEndgame;
    private User Player1User;
    private User Player2User;
    private List<User> listUser;
    /// <summary>
    /// Body animators cached at spawn, driven through setAnimLocalPlayer and setAnimRemotePlayer.
    /// </summary>
    private Animator _localBodyAnim;
    private Animator _remoteBodyAnim;
    public ReconnectBehaviourScript reconnect;
    /// <summary>
    /// 0 while a round runs. The first state 7 update sets it to 1 so the end-of-round display runs
    /// once, and a state 3 update sets it back to 0.
    /// </summary>
    private int checkEndGame;

    /// <summary>
    /// Gets the shared manager here so that it is already set when Start asks it for the client.
    /// </summary>
    void Awake()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        basicSFSManager = BasicSFSManager.getInstance(gameObject);
    }

    // Use this for initialization
    void Start()
    {
        // Other scripts can reach this controller through Instance once this line has run.
        Instance = this;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        audioSource = GetComponent<AudioSource>();
        // Volume follows the saved MUSIC setting: 1 plays at full volume and 0 mutes. A missing
        // key or any other value leaves the AudioSource volume as configured on the component.
        if (PlayerPrefs.HasKey(Constance.MUSIC))
        {
            int muteMusic = PlayerPrefs.GetInt(Constance.MUSIC);
            if (muteMusic == 1)
            {
                audioSource.volume = 1;
                Debug.Log(PlayerPrefs.GetInt(Constance.MUSIC));
            }
            else if (muteMusic == 0)
            {
                audioSource.volume = 0;
            }
        }
        // Cross icon shown for one second over a slot when a tap on a support item is refused.
        x_prefab = Resources.Load("Prefabs/stop") as GameObject;
        _posPlayer1 = new Vector2(-2f, 3.3f);
        _posPlayer2 = new Vector2(2f, 3.3f);
        Player2SP1 = GameObject.Find("Player2SP1");
        Player2SP2 = GameObject.Find("Player2SP2");
        Player1SP1 = GameObject.Find("Player1SP1");
        Player1SP2 = GameObject.Find("Player1SP2");

        // Get SmartFox client instance
        sfs = basicSFSManager.getSFS();
        // Room captured at start. QuitButtonClick checks that the client still knows this room
        // before it leaves.
        thisRoom = sfs.LastJoinedRoom;

        // Setup SFS event handlers
        sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);
        sfs.AddEventListener(SFSEvent.ROOM_VARIABLES_UPDATE, OnRoomVariablesUpdate);
        sfs.AddEventListener(SFSEvent.USER_ENTER_ROOM, OnUserEnterRoom);
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnUserExitRoom);
        sfs.AddEventListener(SFSEvent.CONNECTION_RETRY, OnConnectionRetry);
        sfs.AddEventListener(SFSEvent.CONNECTION_RESUME, onConnectionResume);
        sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
        sfs.AddEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessage);
        // USER_EXIT_ROOM now has two handlers. OnUserExitRoom is empty, so all leaving behaviour
        // is in OnLeaveRoom.
        sfs.AddEventListener(SFSEvent.USER_EXIT_ROOM, OnLeaveRoom);
        Player1User = sfs.MySelf;
        // The local user becomes player 1, and the first other user left in the list becomes
        // player 2. If no other user is in the room, listUser[0] throws and the setup below never
        // runs.
        listUser = sfs.LastJoinedRoom.UserList;
        listUser.Remove(Player1User);
        Player2User = listUser[0];
        reconnect.setSFS(basicSFSManager);
        // Both spawns read each user's chest item variable, so Player1User and Player2User must
        // already be set.
        SpawnLocalPlayer();
        SpawnRemotePlayer();


        // Each nickname goes to both the in-round label and the result-panel label.
        Player1Profile = Constance.getProfile(sfs);
        Player2Profile = Constance.GetUserProfiles(Player2User);

        Player1NameText.text = Player1Profile.nickname.ToString();
        Player2NameText.text = Player2Profile.nickname.ToString();

        P1Name2Txt.text = Player1Profile.nickname.ToString();
        P2Name2Txt.text = Player2Profile.nickname.ToString();

        // A null avatar URL falls back to the bundled default sprite. Otherwise each of the two
        // images loads from the URL in its own coroutine.
        if (Player1Profile.avatarUrl == null)
        {
            Player1Avatar.sprite = Resources.Load<Sprite>("Sprites/AvaDefault");
            P1Avatar2.sprite = Resources.Load<Sprite>("Sprites/AvaDefault");
        }
        else
        {
            StartCoroutine(WidgetUtils.LoadImageUrl(Player1Avatar, Player1Profile.avatarUrl));
            StartCoroutine(WidgetUtils.LoadImageUrl(P1Avatar2, Player1Profile.avatarUrl));
        }

        if (Player2Profile.avatarUrl == null)
        {
            Player2Avatar.sprite = Resources.Load<Sprite>("Sprites/AvaDefault");
            P2Avatar2.sprite = Resources.Load<Sprite>("Sprites/AvaDefault");
        }
        else
        {
            StartCoroutine(WidgetUtils.LoadImageUrl(Player2Avatar, Player2Profile.avatarUrl));
            StartCoroutine(WidgetUtils.LoadImageUrl(P2Avatar2, Player2Profile.avatarUrl));
        }
        // If the room is already in state 2 when the scene starts, the client sends the ready
        // command at once with an empty payload.
        if (getMatchState(sfs.LastJoinedRoom).getRoomState() == 2)
        {
            SFSObject objOut = new SFSObject();
            sfs.Send(new ExtensionRequest(Constance.CMD_USER_READY, objOut, sfs.LastJoinedRoom));
        }
    }
    /// <summary>
    /// Handles USER_EXIT_ROOM. If the leaving user is the local one, the Home scene loads; if it is
    /// the opponent, the replay button is greyed out, disabled and relabelled.
    /// </summary>
    private void OnLeaveRoom(BaseEvent evt)
    {
        if (((User)evt.Params["user"]).IsItMe)
        {
            Constance.LoadSceneAsyn("Home");
        }
        else
        {
            PlayAgainText.text = "OPPONENT QUITTED!";
            PlayAgain.GetComponent<Image>().color = Color.gray;
            PlayAgain.GetComponent<Button>().interactable = false;
        }
        Debug.Log("Evt: " + evt);
    }

    private void OnConnectionRetry(BaseEvent e)
    {
    }

    /// <summary>
    /// Lets ShootButtonClick shoot again after the connection resumes.
    /// </summary>
    private void onConnectionResume(BaseEvent e)
    {
        _isDisconnected = false;
    }

    private void OnConnectionLost(BaseEvent e)
    {
        Debug.Log("Can not connect to server");
    }

    /// <summary>
    /// Room variables drive most of the round. A change to the match user data refreshes scores and
    /// car badges. A change to the match state updates the timer or, in state 7, shows the
    /// end-of-round result. Both blocks can run in the same update.
    /// </summary>
    private void OnRoomVariablesUpdate(BaseEvent e)
    {
        // Any room variable update hides the reconnect overlay.
        reconnect.hideAll();
        List<string> changedVars = (List<string>)e.Params["changedVars"];
        Room room = (Room)e.Params["room"];
        var currUserName = sfs.MySelf.Name;

        if (changedVars.Contains(Constance.MATCH_USER_DATA))
        {
            // The SFSObject is turned into JSON and parsed into PlayerEntity entries keyed by user
            // name. If either player's entry is missing, the dictionary lookups below throw
            // KeyNotFoundException.
            string playerstr = ((SFSObject)room.GetVariable(Constance.MATCH_USER_DATA).Value).ToJson();
            PlayerDatas = JsonConvert.DeserializeObject<Dictionary<string, PlayerEntity>>(playerstr);
            var player1carstate = _localPlayer.transform.Find("PlayerSkin/Car_State").gameObject;
            var player2carstate = _remotePlayer.transform.Find("PlayerSkin/Car_State").gameObject;
            // Car badge by total points: 51 to 99 gives G1, 100 to 199 gives G2, and 200 or more
            // gives G3. For example, 120 fails the first test and passes the second, so G2 is
            // chosen. A total of 50 or less leaves the sprite as it was, which after ResetGame is
            // none.
            if (PlayerDatas[Player1User.Name].totalPoint > 50 && PlayerDatas[Player1User.Name].totalPoint < 100)
            {
                player1carstate.GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Sprites/Car/G1");
            }
            else if (PlayerDatas[Player1User.Name].totalPoint >= 100 && PlayerDatas[Player1User.Name].totalPoint < 200)
            {
                player1carstate.GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Sprites/Car/G2");
            }
            else if (PlayerDatas[Player1User.Name].totalPoint >= 200)
            {
                player1carstate.GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Sprites/Car/G3");
            }
            
            // Same thresholds for the opponent's car badge.
            if (PlayerDatas[Player2User.Name].totalPoint > 50 && PlayerDatas[Player2User.Name].totalPoint < 100)
            {
                player2carstate.GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Sprites/Car/G1");
            }
            else if (PlayerDatas[Player2User.Name].totalPoint >= 100 && PlayerDatas[Player2User.Name].totalPoint < 200)
            {
                player2carstate.GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Sprites/Car/G2"); 
            }             
            else if (PlayerDatas[Player2User.Name].totalPoint >= 200)
            {
                player2carstate.GetComponent<SpriteRenderer>().sprite =
                    Resources.Load<Sprite>("Sprites/Car/G3");
            }
            // The score labels are the text that Theft checks and that the end panels copy.
            Player1Point.text = PlayerDatas[Player1User.Name].totalPoint.ToString();
            Player2Point.text = PlayerDatas[Player2User.Name].totalPoint.ToString();
        }



        if (changedVars.Contains(Constance.MATCH_STATE))
        {
            var roomdatastr = ((SFSObject)room.GetVariable(Constance.MATCH_STATE).Value).ToJson();

            var matchdata = ObjUtils.objFromJson<GoldMinerState>(roomdatastr);

            // State 3 is the running round. It clears the end-of-round guard, hides the result
            // panel and updates both timer labels from the server's countdown.
            if (matchdata.getRoomState() == 3)
            {
                checkEndGame = 0;
                ResultMatchPanel.SetActive(false);
                if (TimeDown.text != null && TimeDown != null)
                {
                    TimeDown.text = matchdata.getTimeCountDown().ToString();
                    TimeCountDown.text = matchdata.getTimeCountDown().ToString();
                    // The timer turns red at 10 seconds or less. The countdown sound plays only on
                    // an update whose value is exactly 10, so if the server skips 10 the sound
                    // does not play.
                    if (matchdata.getTimeCountDown() <= 10)
                    {
                        TimeDown.GetComponent<Text>().color = Color.red;
                    }
                    else
                    {
                        TimeDown.GetComponent<Text>().color = Color.white;
                    }
                    if (matchdata.getTimeCountDown() == 10)
                    {
                        SoundController.instance.playTimeCountDown();
                    }
                }
            }

            // State 7 ends the round. Only the first such update per round does the work, because
            // of checkEndGame.
            if (matchdata.getRoomState() == 7)
            {
                Debug.Log("game state = 7");

                // A missing ResultMatchPanel, or a repeat state 7 update, only logs.
                if (ResultMatchPanel != null && checkEndGame==0)
                {
                    checkEndGame = 1;
                    isEndgame = true;
                    // EndGame stops and hides both players before the result panel is filled.
                    EndGame();
                    ResultMatchPanel.SetActive(true);
                    // Match user data is read again from the room variable here, rather than taken
                    // from PlayerDatas, so the panel uses the room's current values.
                    string pdstr = ((SFSObject)room.GetVariable(Constance.MATCH_USER_DATA).Value).ToJson();
                    PlayerDatas = JsonConvert.DeserializeObject<Dictionary<string, PlayerEntity>>(pdstr);
                    Player1Win.text = PlayerDatas[Player1User.Name].matchScore.ToString();
                    Player2Win.text = PlayerDatas[Player2User.Name].matchScore.ToString();
                    // The higher matchScore wins. For example, 2 against 1 gives player 1 the win
                    // sprite and player 2 the lost one, and equal scores give both the tie sprite.
                    if (PlayerDatas[Player1User.Name].matchScore > PlayerDatas[Player2User.Name].matchScore)
                    {
                        MatchStateP1.sprite = Resources.Load<Sprite>("Sprites/MatchStateWin");
                        MatchStateP2.sprite = Resources.Load<Sprite>("Sprites/MatchStateLost");
                    }
                    else if (PlayerDatas[Player1User.Name].matchScore < PlayerDatas[Player2User.Name].matchScore)
                    {
                        MatchStateP1.sprite = Resources.Load<Sprite>("Sprites/MatchStateLost");
                        MatchStateP2.sprite = Resources.Load<Sprite>("Sprites/MatchStateWin");
                    }
                    else
                    {
                        MatchStateP1.sprite = Resources.Load<Sprite>("Sprites/MatchStateTie");
                        MatchStateP2.sprite = Resources.Load<Sprite>("Sprites/MatchStateTie");
                    }

                    // lastRoundResult 1 picks the win image, 2 the lost image, and any other value
                    // the tie image.
                    if (PlayerDatas[Player1User.Name].lastRoundResult == 1)
                    {
                        WINLOSTIMAGE.sprite = Resources.Load<Sprite>("Sprites/MatchResulWin");
                    }
                    else if (PlayerDatas[Player1User.Name].lastRoundResult == 2)
                    {
                        WINLOSTIMAGE.sprite = Resources.Load<Sprite>("Sprites/MatchResultLost");
                    }
                    else
                    {
                        WINLOSTIMAGE.sprite = Resources.Load<Sprite>("Sprites/MatchResultTie");
                    }

                    // Map item objects are destroyed now. listItem keeps its entries until
                    // ResetGame or renderMap clears it.
                    ResetMap();
                }
                else
                {
                    Debug.Log("Null");
                }

               
            }
        }
    }

    /// <summary>
    /// Parses the room's match state variable from its JSON form into a GoldMinerState. Start uses
    /// it to read the room state on entry.
    /// </summary>
    public GoldMinerState getMatchState(Room room)
    {
        return ObjUtils.objFromJson<GoldMinerState>(
            ((SFSObject)room.GetVariable(Constance.MATCH_STATE).Value).ToJson());
    }
    
    /// <summary>
    /// Builds the local player. It starts from the default hat, car and anchor, lets each chest
    /// item whose state is 1 replace the matching part, and then spawns the player prefab at the
    /// left spawn point with those parts.
    /// </summary>
    private void SpawnLocalPlayer()
    {
        RESP_PackageData baghien =
            ObjUtils.objFromJson<RESP_PackageData>(
                ((SFSObject)Player1User.GetVariable(Constance.USER_CHEST_ITEM).Value).ToJson());

        Debug.Log(((SFSObject)sfs.RoomManager.GetRoomByName(Constance.LOBBY_ROOM).GetVariable(Constance.ITEM_DATA).Value).ToJson());
        Debug.Log(baghien);
        
        Sprite _playerHat = Resources.Load<Sprite>("Sprites/Hat/Hat_default");
        Sprite _playerCar = Resources.Load<Sprite>("Sprites/Car/Car_default");
        GameObject _anchorDown = Resources.Load("Prefabs/Anchor/Anchor_default_new_down") as GameObject;
        GameObject _anchorUp = Resources.Load("Prefabs/Anchor/Anchor_default_new_up") as GameObject;
        
        // Wear thresholds in percent: 60 and up uses the _new art, 30 up to 60 the _medium art,
        // and below 30 the _old art.
        float NEW = 60;
        float OLD = 30;
        
        foreach (var item in baghien.data)
        {
            if (item.state == 1)
            {
                // Remaining use in percent. For example, maxUse 10 and usedCount 3 give 7 / 10 *
                // 100 = 70, which picks _new, while usedCount 8 gives 20, which picks _old. The
                // float cast keeps the division fractional, so 7 / 10 is 0.7 and not 0 for integer
                // counts.
                float temp = (((float)item.maxUse - item.usedCount) / item.maxUse) * 100;
                Debug.Log("ITEM: " + temp);
                // Going by the resource paths, itemDefineId 1 is the hat, 2 the anchor pair and 3
                // the car. Several items of one kind overwrite each other in list order, so the
                // last one wins.
                switch (item.itemDefineId)
                {
                    case 1:
                        // With maxUse 0 and usedCount 0 the percentage is NaN, every comparison
                        // fails, and the part chosen so far stays.
                        if (temp >= NEW)
                        {
                            // A variant is used only if its resource loads. Otherwise the part
                            // chosen so far stays.
                            if (Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_new"))
                            {
                                _playerHat = Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_new");
                            }
                        }
                        else if (OLD <= temp && temp < NEW)
                        {
                            if (Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_medium"))
                            {
                                _playerHat = Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_medium");
                            }
                        }
                        else if (temp < OLD)
                        {
                            if (Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_old"))
                            {
                                _playerHat = Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_old");
                            }
                        }

                        break;
                    case 2:
                        if (temp >= NEW)
                        {
                            // Both anchor halves must exist before the pair is replaced, so a down
                            // prefab is never paired with the up prefab of a different item.
                            if (Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_down")
                                && Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_up"))
                            {
                                _anchorDown = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_down") as GameObject;
                                _anchorUp =Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_up")as GameObject;
                            }
                        }
                        else if (OLD <= temp && temp < NEW)
                        {
                            if (Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_down")
                                && Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_up"))
                            {
                                _anchorDown = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_down") as GameObject;
                                _anchorUp =  Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_up")as GameObject;
                            }
                        }
                        else if (temp < OLD)
                        {
                            if ( Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_down") &&
                                 Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_up"))
                            {
                                _anchorDown = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_down")as GameObject;
                                _anchorUp = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_up")as GameObject;
                            }
                        }

                        break;
                    case 3:
                        // Cars have no wear variants, so any car item uses Car_{itemId} whatever
                        // its durability.
                        if (Resources.Load<Sprite>($"Sprites/Car/Car_{item.itemId}"))
                        {
                            _playerCar = Resources.Load<Sprite>($"Sprites/Car/Car_{item.itemId}");
                        }

                        break;
                }
            }
        }
        // The player prefab must contain PlayerSkin/Body, PlayerSkin/Car, PlayerSkin/Hat,
        // PlayerSkin/Car_State and Pod/Anchor. If a path is missing, Find returns null and the
        // .gameObject access throws.
        var prefab = Resources.Load("Prefabs/Player") as GameObject;
        var body = Resources.Load("Prefabs/Body");
        _localPlayer = Instantiate(prefab, _posPlayer1, Quaternion.identity);
        var bd = _localPlayer.transform.Find("PlayerSkin/Body").gameObject;
        _localBodyAnim = bd.GetComponent<Animator>();
        _localPlayer.GetComponentInChildren<PodController>().enabled = true;
        Vector2 anchorUpPos = new Vector2(0, 0);
        // Anchor halves are created at the origin, parented under Pod/Anchor and then set to local
        // (0,0), so they sit on the anchor point wherever the pod is.
        GameObject anc1 = Instantiate(_anchorDown, anchorUpPos, Quaternion.identity);
        GameObject anc2 = Instantiate(_anchorUp, anchorUpPos, Quaternion.identity);
        var anchr = _localPlayer.transform.Find("Pod/Anchor").gameObject;
        anc1.transform.parent = anchr.transform;
        anc2.transform.parent = anchr.transform;
        anc1.transform.localPosition = anchorUpPos;
        anc2.transform.localPosition = anchorUpPos;
        // The local pod gets setMine(true) and the remote pod setMine(false). Apart from this, the
        // two spawns differ only in chest source, position, tag and the remote flip.
        _localPlayer.GetComponentInChildren<PodController>().setMine(true);
        _localPlayer.transform.Find("PlayerSkin/Car").gameObject.GetComponent<SpriteRenderer>().sprite = _playerCar;
        _localPlayer.transform.Find("PlayerSkin/Hat").gameObject.GetComponent<SpriteRenderer>().sprite = _playerHat;
        _localPlayer.tag = "Player1";
    }

    /// <summary>
    /// Same cosmetic selection as SpawnLocalPlayer, but read from Player2User's chest item
    /// variable. The result spawns at the right spawn point and is mirrored.
    /// </summary>
    private void SpawnRemotePlayer()
    {
        RESP_PackageData baghien =
            ObjUtils.objFromJson<RESP_PackageData>(
                ((SFSObject)Player2User.GetVariable(Constance.USER_CHEST_ITEM).Value).ToJson());
        Debug.Log(baghien);
        
        Sprite _playerHat = Resources.Load<Sprite>("Sprites/Hat/Hat_default");
        Sprite _playerCar = Resources.Load<Sprite>("Sprites/Car/Car_default");
        GameObject _anchorDown = Resources.Load("Prefabs/Anchor/Anchor_default_new_down") as GameObject;
        GameObject _anchorUp = Resources.Load("Prefabs/Anchor/Anchor_default_new_up") as GameObject;
        
        float NEW = 60;
        float OLD = 30;
        
        foreach (var item in baghien.data)
        {
            if (item.state == 1)
            {
                Debug.Log("USERMAX: " + item.maxUse + " USED: " + item.usedCount);
                // Same wear percentage as for the local player. For example, maxUse 4 and
                // usedCount 2 give 50, which falls in the medium band.
                float temp = (((float)item.maxUse - item.usedCount) / item.maxUse) * 100;
                Debug.Log(temp);
                switch (item.itemDefineId)
                {
                    case 1:
                    {
                        if (temp >= NEW)
                        {
                            if (Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_new"))
                            {
                                _playerHat = Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_new");
                            }
                        }
                        else if (OLD <= temp && temp < NEW)
                        {
                            if (Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_medium"))
                            {
                                _playerHat = Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_medium");
                            }
                        }
                        else if (temp < OLD)
                        {
                            if (Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_old"))
                            {
                                _playerHat = Resources.Load<Sprite>($"Sprites/Hat/Hat_{item.itemId}_old");
                            }
                        }

                        break;
                    }
                    case 2:
                    {
                        if (temp >= NEW)
                        {
                            if (Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_down")
                                && Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_up"))
                            {
                            _anchorDown = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_down") as GameObject;
                            _anchorUp =Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_new_up")as GameObject;
                            }
                            Debug.Log("new");
                        }
                        else if (OLD <= temp && temp < NEW)
                        {
                            if (Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_down")
                                && Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_up"))
                            {
                            _anchorDown = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_down") as GameObject;
                            _anchorUp =  Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_medium_up")as GameObject;
                            }
                            Debug.Log("medium");
                        }
                        else if (temp < OLD)
                        {
                            Debug.Log(item.itemId);
                            if ( Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_down") &&
                                 Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_up"))
                            {
                                
                                Debug.Log("co item");
                            _anchorDown = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_down")as GameObject;
                            _anchorUp = Resources.Load($"Prefabs/Anchor/Anchor_{item.itemId}_old_up")as GameObject;
                            }
                            Debug.Log("old");
                        }

                        break;
                    }
                    case 3:
                    {
                        if (Resources.Load<Sprite>($"Sprites/Car/Car_{item.itemId}"))
                        {
                            _playerCar = Resources.Load<Sprite>($"Sprites/Car/Car_{item.itemId}");
                        }

                        break;
                    }
                }
            }
        }
        
        var prefab = Resources.Load("Prefabs/Player") as GameObject;
        _remotePlayer = Instantiate(prefab, _posPlayer2, Quaternion.identity);
        var bd = _remotePlayer.transform.Find("PlayerSkin/Body").gameObject;
        _remoteBodyAnim = bd.GetComponent<Animator>();
        _remotePlayer.GetComponentInChildren<PodController>().enabled = true;
        GameObject anc1 = Instantiate(_anchorDown, new Vector2(0, 0), Quaternion.identity);
        GameObject anc2 = Instantiate(_anchorUp, new Vector2(0, 0), Quaternion.identity);
        var anchr = _remotePlayer.transform.Find("Pod/Anchor").gameObject;
        anc1.transform.parent = anchr.transform;
        anc2.transform.parent = anchr.transform;
        anc1.transform.localPosition = new Vector2(0, 0);
        anc2.transform.localPosition = new Vector2(0, 0);
        _remotePlayer.GetComponentInChildren<PodController>().setMine(false);
        _remotePlayer.transform.Find("PlayerSkin/Car").gameObject.GetComponent<SpriteRenderer>().sprite = _playerCar;
        _remotePlayer.transform.Find("PlayerSkin/Hat").gameObject.GetComponent<SpriteRenderer>().sprite = _playerHat;
        // Negating the x scale mirrors the whole remote player, children included. For example, a
        // scale of (1, 1, 1) becomes (-1, 1, 1).
        var current = _remotePlayer.transform.localScale;
        current = new Vector3(current.x * -1, current.y, current.z);
        _remotePlayer.transform.localScale = current;
        _remotePlayer.tag = "Player2";
    }

    /// <summary>
    /// Dispatches server extension responses by command name. The payload is the params SFSObject,
    /// usually turned into JSON and parsed into a model type. Commands not listed fall through and
    /// are ignored.
    /// </summary>
    private void OnExtensionResponse(BaseEvent e)
    {
        string cmd = (string)e.Params["cmd"];
        ISFSObject dataObj = (ISFSObject)e.Params["params"];
       
        switch (cmd)
        {
            case "INIT_PLAYER":
                break;
            case Constance.CMD_USER_READY:
                Debug.Log("CMD_USER_READY= " + dataObj.ToJson());
                break;
            case Constance.CMD_GOLDMINER_RENDER_MAP_DONE:
                var rendmap = dataObj.ToJson();
                Debug.Log("CMD_RENMAP_DONE");
                var message=ObjUtils.objFromJson<model.BaseModel.BaseResult>(rendmap);
                var code = message.Code;
                break;
            // Round result for the local player. It stops the music, hides the shoot button, shows
            // the end background and picks a panel by roundResult: 1 for win, 2 for loss, anything
            // else for tie.
            case Constance.CMD_GOLDMINER_GAME_REUSLT:
                audioSource.Stop();
                string results = dataObj.ToJson();
                gameResultEntity = ObjUtils.objFromJson<GameResultEntity>(results);
                ShootButton.active = false;
                BgEndMatch.SetActive(true);
                
                // The interstitial ad is shown when showAds is 0.
                if (gameResultEntity.showAds == 0)
                {
                    initADS();
                }
                if (gameResultEntity.roundResult == 1)
                {
                    // The confetti effect is destroyed 4 seconds after it appears.
                    GameObject confettiEffect = Instantiate(Resources.Load("Prefabs/Effect/ConfettiBlastRainbow") as GameObject, new Vector2(0, 0), Quaternion.identity);
                    Destroy(confettiEffect, 4);
                    SoundController.instance.playNoticeWin();
                    WinPanel.SetActive(true);
                    // The end panels copy the on-screen score text rather than a value from the
                    // result payload.
                    PointEndWin.text = "POINT: " + Player1Point.text;
                    // Reward labels are filled only when the value is not null. The win panel
                    // prefixes a plus sign, while the loss and tie panels show the bare value.
                    if (gameResultEntity.pointReward != null)
                    {
                        PointWinTxt.text = "+" + gameResultEntity.pointReward;
                    }
                    if (gameResultEntity.goldReward != null)
                    {
                        GoldWinTxt.text = "+" + gameResultEntity.goldReward;
                    }
                }
                else if (gameResultEntity.roundResult == 2)
                {
                    LostPanel.active = true;
                    SoundController.instance.playNoticeLost();
                    PointEndLost.text = "POINT: " + Player1Point.text;
                    if (gameResultEntity.pointReward != null)
                    {
                        PointLostTxt.text = gameResultEntity.pointReward.ToString();
                    }
                    if (gameResultEntity.goldReward != null)
                    {
                        GoldLostTxt.text = "" + gameResultEntity.goldReward;
                    }
                }
                else
                {
                    TiePanel.SetActive(true);
                    PointEndTie.text = "POINT: " + Player1Point.text;
                    if (gameResultEntity.pointReward != null)
                    {
                        PointTieTxt.text = "" + gameResultEntity.pointReward;
                    }
                    if (gameResultEntity.goldReward != null)
                    {
                        GoldTieTxt.text = "" + gameResultEntity.goldReward;
                    }
                }

                break;
            // Replay invitation. If the local player has not asked yet, the opponent's ready mark
            // shows and the button reads JOIN NOW; if it has, the local ready mark shows while
            // waiting for the opponent.
            case Constance.CMD_USER_INVITE_REPLAY:
                if (!_isReadyAgain)
                {
                    SoundController.instance.playOkeClip();
                    ReadyPlayer2.SetActive(true);
                    PlayAgainText.text = "JOIN NOW!";
                    PlayAgain.GetComponent<Image>().color = Color.green;
                }
                else
                {
                    PlayAgainText.text = "WAITING OPPONENT!";
                    PlayAgain.GetComponent<Image>().color = Color.green;
                    ReadyPlayer1.SetActive(true);
                }

                break;
            // A support item appears on the map. Its prefab is chosen by item name, its ItemScript
            // data is copied from the payload, and it is placed on the map anchor whose child
            // index equals the item position.
            case Constance.CMD_GOLDMINER_SHOW_SUPPORT:
                var itemstr = dataObj.ToJson();
                Item item1 = JsonUtility.FromJson<Item>(itemstr);
                var item =
                    Instantiate(Resources.Load("Prefabs/" + item1.getName()) as GameObject, new Vector2(0, 0),
                             Quaternion.identity);
                item.GetComponent<ItemScript>().itemInfor.setId(item1.getId());
                item.GetComponent<ItemScript>().itemInfor.setSub_type(item1.getSub_type());
                item.GetComponent<ItemScript>().itemInfor.setName(item1.getName());
                item.GetComponent<ItemScript>().itemInfor.setPoint(item1.getPoint());
                item.GetComponent<ItemScript>().itemInfor.setType(item1.getType());
                item.GetComponent<ItemScript>().itemInfor.setPosition(item1.getPosition());
                item.GetComponent<ItemScript>().itemInfor.setMass(item1.getMass());
                item.GetComponent<ItemScript>().itemInfor.setKey(item1.getKey());
                Vector2 pos;
                // The user whose name begins the room name sees the map as laid out, and the other
                // user sees it mirrored on x. For example, an anchor at (3, -1) places the item at
                // (-3, -1) for the second user.
                if (checkChuPhong(Player1User, sfs.LastJoinedRoom))
                {
                    pos = mapGenerated.transform.GetChild(item1.getPosition()).transform.position;
                }
                else
                {
                    pos.x = mapGenerated.transform.GetChild(item1.getPosition()).transform.position.x * -1;
                    pos.y = mapGenerated.transform.GetChild(item1.getPosition()).transform.position.y;
                    
                }
                item.transform.position = pos;
                _item.Add(item);
                item.transform.parent = MapItems.transform;
                // A repeated item id makes Dictionary.Add throw. The exception is logged, and the
                // object stays in the scene and in _item without a listItem entry.
                try
                {
                    listItem.Add(item1.getId(), item);
                }
                catch (Exception)
                {
                    Debug.Log("add loi");
                }

                break;
            // Points or a support item for one player. Result type 0 shows the added score over
            // that player, and types 1, 2 and 3 put a pull, theft or bomb item into one of that
            // player's two slots.
            case Constance.CMD_GOLDMINER_EARN_POINT:
                PlayerPulledObjectResult ob = ObjUtils.objFromJson<PlayerPulledObjectResult>(dataObj.ToJson());
                SoundController.instance.playAddScoreClip();
                if (ob.getResultType() == 0)
                {
                    if (ob.getUserName().Equals(Player1User.Name))
                    {
                        DisplayScore(ob.getPointAdd(), 1);
                    }
                    else
                    {
                        DisplayScore(ob.getPointAdd(), 2);
                    }
                }
                else
                {
                    Debug.Log(ob);
                    if (ob.getUserName().Equals(Player1User.Name))
                    {
                        // getVitriItemPlayer1 chooses the slot and records it in the local queue
                        // before the item object exists. The object is then parented into that
                        // slot.
                        var vt = getVitriItemPlayer1();
                        if (ob.getResultType() == 1)
                        {
                            GameObject x2Object = Instantiate(Resources.Load("Prefabs/support_pull") as GameObject, new Vector2(0, 0),
                                     Quaternion.identity);
                            // With its collider removed, the item cannot be what a tap hits.
                            // onSupportButtonClick looks for the slot tagged Player1SP and reads
                            // the slot's first child instead.
                            Destroy(x2Object.GetComponent<Collider2D>());
                            x2Object.GetComponent<ItemScript>().itemInfor.setId(ob.getItemId());
                            x2Object.GetComponent<ItemScript>().itemInfor.setKey(ob.getItemKey());
                            x2Object.tag = "Pull";
                            if (vt == 0)
                            {
                                x2Object.transform.parent = Player1SP1.transform;
                            }
                            else if (vt == 1)
                            {
                                x2Object.transform.parent = Player1SP2.transform;
                            }

                            x2Object.transform.localPosition = new Vector2(0, 0);
                        }else if (ob.getResultType() == 2)
                        {
                            GameObject theftObject = Instantiate(Resources.Load("Prefabs/support_theft") as GameObject, new Vector2(0, 0),
                                     Quaternion.identity);
                            Destroy(theftObject.GetComponent<Collider2D>());
                            theftObject.GetComponent<ItemScript>().itemInfor.setId(ob.getItemId());
                            theftObject.GetComponent<ItemScript>().itemInfor.setKey(ob.getItemKey());
                            theftObject.tag = "Theft";
                            if (vt == 0)
                            {
                                theftObject.transform.parent = Player1SP1.transform;
                            }
                            else if (vt == 1)
                            {
                                theftObject.transform.parent = Player1SP2.transform;
                            }

                            // The theft item sits at z = 5 inside its slot, while pull and bomb
                            // items sit at z = 0.
                            theftObject.transform.localPosition = new Vector3(0, 0,5);
                            
                        }else if (ob.getResultType() == 3)
                        {
                            GameObject bombObject = Instantiate(Resources.Load("Prefabs/support_bomb") as GameObject, new Vector2(0, 0),
                                     Quaternion.identity);
                            Destroy(bombObject.GetComponent<Collider2D>());
                            bombObject.GetComponent<ItemScript>().itemInfor.setId(ob.getItemId());
                            bombObject.GetComponent<ItemScript>().itemInfor.setKey(ob.getItemKey());
                            bombObject.tag = "Boom";
                            if (vt == 0)
                            {
                                bombObject.transform.parent = Player1SP1.transform;
                            }
                            else if (vt == 1)
                            {
                                bombObject.transform.parent = Player1SP2.transform;
                            }

                            bombObject.transform.localPosition = new Vector2(0, 0);
                        }
                    }
                    else
                    {
                        // Opponent items go to Player2SP1 or Player2SP2 through the remote queue
                        // and keep their colliders.
                        var vt1 = getVitriItemPlayer2();

                        if (ob.getResultType() == 1)
                        {
                            GameObject x2Object1 = Instantiate(Resources.Load("Prefabs/support_pull") as GameObject, new Vector2(0, 0),
                                     Quaternion.identity);
                            x2Object1.GetComponent<ItemScript>().itemInfor.setId(ob.getItemId());
                            x2Object1.GetComponent<ItemScript>().itemInfor.setKey(ob.getItemKey());
                            x2Object1.tag = "Pull";
                            if (vt1 == 0)
                            {
                                x2Object1.transform.parent = Player2SP1.transform;
                            }
                            else if (vt1 == 1)
                            {
                                x2Object1.transform.parent = Player2SP2.transform;
                            }

                            x2Object1.transform.localPosition = new Vector2(0, 0);
                        }else if (ob.getResultType() == 2)
                        {
                            GameObject theftObject1 = Instantiate(Resources.Load("Prefabs/support_theft") as GameObject, new Vector2(0, 0),
                                     Quaternion.identity);
                            theftObject1.GetComponent<ItemScript>().itemInfor.setId(ob.getItemId());
                            theftObject1.GetComponent<ItemScript>().itemInfor.setKey(ob.getItemKey());
                            theftObject1.tag = "Theft";
                            if (vt1 == 0)
                            {
                                theftObject1.transform.parent = Player2SP1.transform;
                            }
                            else if (vt1 == 1)
                            {
                                theftObject1.transform.parent = Player2SP2.transform;
                            }

                            theftObject1.transform.localPosition = new Vector2(0, 0);
                        }else if (ob.getResultType() == 3)
                        {
                            GameObject bombObject1 = Instantiate(Resources.Load("Prefabs/support_bomb") as GameObject, new Vector2(0, 0),
                                     Quaternion.identity);
                            bombObject1.GetComponent<ItemScript>().itemInfor.setId(ob.getItemId());
                            bombObject1.GetComponent<ItemScript>().itemInfor.setKey(ob.getItemKey());
                            bombObject1.tag = "Boom";
                            if (vt1 == 0)
                            {
                                bombObject1.transform.parent = Player2SP1.transform;
                            }
                            else if (vt1 == 1)
                            {
                                bombObject1.transform.parent = Player2SP2.transform;
                            }

                            bombObject1.transform.localPosition = new Vector2(0, 0);
                        }
                    }
                }

                break;
            // The generated map is ready. The waiting panel closes, and every map after the first
            // is preceded by ResetGame, which clears the previous round.
            case Constance.CMD_GOLDMINER_GEN_MAP_DONE:
                Debug.Log("CMD_GOLDMINER_GEN_MAP_DONE");
                waitingPanel.SetActive(false);
                if (isFirstGame)
                {
                    isFirstGame = false;
                    renderMap(sfs.LastJoinedRoom);
                }
                else
                {
                    ResetGame();
                    renderMap(sfs.LastJoinedRoom);
                }
                break;
            // Bot turn: the remote pod is switched to bot mode and fires as if its shoot button
            // had been pressed.
            case Constance.CMD_BOT_PULL:
                _remotePlayer.GetComponentInChildren<PodController>().setIsBot();
                _remotePlayer.GetComponentInChildren<PodController>().ShootButtonClick();
                break;
            // The bot uses a support item. The client applies the effect, reports the use back
            // with botAction set, and destroys the item object found by id in listItem, which
            // throws if that id is absent.
            case Constance.CMD_BOT_USE_SUPPORT:
                var str = dataObj.ToJson();
                Item itemAction = ObjUtils.objFromJson<Item>(str);
                Debug.Log(itemAction.getSub_type());
                // Sub type 1 gives the remote pod double speed through OnX2Speed. Sub type 2 has
                // no visible effect here beyond the report and the removal.
                if (itemAction.getSub_type() == 1)
                {
                    _remotePlayer.GetComponentInChildren<PodController>().OnX2Speed();
                    Item send=new Item();
                    send.setKey(itemAction.getKey());
                    send.setBotAction(true);
                    SFSObject objOut3 = SFSObject.NewFromJsonData(JsonUtility.ToJson(send));
                    sfs.Send(new ExtensionRequest(Constance.CMD_GOLDMINER_ACTION_USE_SUPPORT, objOut3, sfs.LastJoinedRoom));
                    Destroy(listItem[itemAction.getId()].gameObject);
                    
                }else if (itemAction.getSub_type() == 2)
                {
                    Item send=new Item();
                    send.setKey(itemAction.getKey());
                    send.setBotAction(true);
                    SFSObject objOut3 = SFSObject.NewFromJsonData(JsonUtility.ToJson(send));
                    sfs.Send(new ExtensionRequest(Constance.CMD_GOLDMINER_ACTION_USE_SUPPORT, objOut3, sfs.LastJoinedRoom));
                    Destroy(listItem[itemAction.getId()].gameObject);
                }
                else if (itemAction.getSub_type() == 3)
                {
                    // Sub type 3 bombs the local player. While the local pod reports isRotation as
                    // true, the whole response is dropped: nothing is sent and the item object
                    // stays.
                    if (_localPlayer.GetComponentInChildren<PodController>().isRotation())
                    {
                        return;
                    }
                    Item send=new Item();
                    send.setKey(itemAction.getKey());
                    send.setBotAction(true);
                    SFSObject objOut3 = SFSObject.NewFromJsonData(JsonUtility.ToJson(send));
                    sfs.Send(new ExtensionRequest(Constance.CMD_GOLDMINER_ACTION_USE_SUPPORT, objOut3, sfs.LastJoinedRoom));
                    // The blast shows at the local player for 0.3 seconds, then
                    // _InstantiateBoomBang2, called by name through Invoke, plays the bang there.
                    // The local pod's rob is destroyed and the pod is reset.
                    Destroy(Instantiate(Resources.Load("Prefabs/" + _BoomPrefab2Name) as GameObject,
                        _localPlayer.transform.position, Quaternion.identity), 0.3f);
                    Invoke("_InstantiateBoomBang2", 0.3f);
                    _localPlayer.GetComponentInChildren<PodController>().destroyRob();
                    _localPlayer.GetComponentInChildren<PodController>().OnResetPod();
                    Destroy(listItem[itemAction.getId()].gameObject);
                }
                break;
        }
    }

    private void OnUserEnterRoom(BaseEvent e)
    {
    }

    private void OnUserExitRoom(BaseEvent e)
    {
    }

    /// <summary>
    /// Drops the client's connection at once, without the leave-room path in QuitButtonClick.
    /// </summary>
    public void OnKillConnectButtonClick()
    {
        sfs.KillConnection();
    }

    /// <summary>
    /// Every SmartFox handler in this class runs from ProcessEvents here, on the main thread, so
    /// handlers can touch Unity objects. Tap polling for the support slots also runs only once the
    /// client exists.
    /// </summary>
    void Update()
    {
        //Tell SmartFoxServer to dispatch all the pending callbacks
        if (sfs != null)
        {
            sfs.ProcessEvents();
            onSupportButtonClick();
        }

        // Escape, which is also the Android back key, opens the leave confirmation instead of
        // quitting.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BackButtonClick();
        }
    }

    /// <summary>
    /// Disconnects only a connected client, so quitting while offline does nothing here.
    /// </summary>
    private void OnApplicationQuit()
    {
        //Disconnect from the server
        if (sfs != null && sfs.IsConnected)
        {
            sfs.Disconnect();
        }
    }

    /// <summary>
    /// Leaves only if the client still knows the room captured in Start. The leave then arrives as
    /// USER_EXIT_ROOM for the local user, and OnLeaveRoom loads Home.
    /// </summary>
    public void QuitButtonClick()
    {
        if (sfs.RoomManager.ContainsRoom(thisRoom.Id))
        {
            Debug.Log(sfs.LastJoinedRoom);
            sfs.Send(new LeaveRoomRequest(sfs.LastJoinedRoom));
        }
    }

    public void BackButtonClick()
    {
        BackZone.SetActive(true);
    }

    public void CancelButtonClick()
    {
        BackZone.SetActive(false);
    }

    /// <summary>
    /// Forwards the press to the local pod while it exists and no disconnect is flagged.
    /// </summary>
    public void ShootButtonClick()
    {
        if (_localPlayer != null && !_isDisconnected)
        {
            _localPlayer.GetComponentInChildren<PodController>().ShootButtonClick();
        }
    }

    /// <summary>
    /// Polls each frame for a tap on one of the local player's support slots and uses the item in
    /// it. The test is true on a mouse-press frame or on every frame a touch is held, and the ray
    /// starts at Input.mousePosition in both cases.
    /// </summary>
    private void onSupportButtonClick()
    {
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {
            // A zero direction makes the raycast a point test at the tapped world position.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
            if (hit.collider != null)
            {
                // Only slots tagged Player1SP that hold an item respond. The tag of the first
                // child, Boom, Pull or Theft, selects the action.
                if (hit.transform.tag == "Player1SP" && hit.transform.childCount > 0)
                {
                    // ReSharper disable once Unity.UnknownResource
                    var boomObject = Resources.Load("Prefabs/" + _BoomPrefabName) as GameObject;
                    string positionSupport = hit.transform.name;
                    if (hit.transform.GetChild(0).transform.tag == "Boom")
                    {
                        // A bomb is refused, with the cross icon over the slot, when the
                        // opponent's pod reports through checkThrowBoom that it cannot take one.
                        if (!_remotePlayer.GetComponentInChildren<PodController>().checkThrowBoom())
                        {
                            Destroy(Instantiate(x_prefab, hit.transform.position, Quaternion.identity), 1f);
                            return;
                        }
                        
                        // The throw reaches the opponent as an object message carrying the slot
                        // name. No extension request is sent here for a bomb.
                        ISFSObject objOut2 = new SFSObject();
                        objOut2.PutUtfString("THROW_BOOM", positionSupport);
                        sendObjectMessage(objOut2);
                        SoundController.instance.playUseSupportItem();
                        // The slot queue is rebuilt so that the slot just emptied is listed last.
                        // For example, using Player1SP1 leaves [1, 0]. The next item goes into
                        // empty slot 0 and queues another 0, and once both slots are full the next
                        // eviction dequeues 1, the older item in Player1SP2.
                        QueueSupportItem.instance.SupportQueueLocal.Clear();
                        if (positionSupport== "Player1SP1")
                        {
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                        }
                        else
                        {
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                        }
                        // Blast at the local player now and bang at the opponent 0.3 seconds
                        // later. The bang is called by name through Invoke, so the string must
                        // stay in step with the method name.
                        Destroy(Instantiate(boomObject, _localPlayer.transform.position, Quaternion.identity), 0.3f);
                        Invoke("_InstantiateBoomBang", 0.3f);
                        // Destroy takes effect at the end of the frame, so the tag checks below
                        // still see this Boom child and do not match it as Pull or Theft.
                        Destroy(hit.transform.GetChild(0).gameObject);
                        _remotePlayer.GetComponentInChildren<PodController>().destroyRob();
                        _remotePlayer.GetComponentInChildren<PodController>().OnResetPod();
                    }

                    if (hit.transform.GetChild(0).transform.tag == "Pull")
                    {
                        SoundController.instance.playUseSupportItem();
                        var objOut2 = new SFSObject();
                        // Pull is refused while the local pod already reports double speed through
                        // checkIsX2.
                        if (_localPlayer.GetComponentInChildren<PodController>().checkIsX2())
                        {
                            Destroy(Instantiate(x_prefab, hit.transform.position, Quaternion.identity), 1);
                            return;
                        }
                        QueueSupportItem.instance.SupportQueueLocal.Clear();
                        if (positionSupport== "Player1SP1")
                        {
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                        }
                        else
                        {
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                        }
                        objOut2.PutUtfString("X2SPEED", positionSupport);
                        sendObjectMessage(objOut2);
                        Destroy(hit.transform.GetChild(0).gameObject);
                        _localPlayer.GetComponentInChildren<PodController>().OnX2Speed();
                    }

                    if (hit.transform.GetChild(0).transform.tag == "Theft")
                    {
                        SoundController.instance.playUseSupportItem();
                        // Theft is refused while the opponent's shown score is the text "0",
                        // compared as a string.
                        if (Player2Point.text.Equals("0"))
                        {
                            Destroy(Instantiate(x_prefab, hit.transform.position, Quaternion.identity), 1);
                            return;
                        }
                        var objOut2 = new SFSObject();
                        QueueSupportItem.instance.SupportQueueLocal.Clear();
                        if (positionSupport== "Player1SP1")
                        {
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                        }
                        else
                        {
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                        }
                        var temp=hit.transform.GetChild(0).gameObject;
                        // Theft is the only slot action that reports the use to the server
                        // extension, by the item's key, in addition to sending the object message.
                        Item send = new Item();
                        send.setKey(temp.GetComponent<ItemScript>().itemInfor.getKey());
                        SFSObject objOut3 = SFSObject.NewFromJsonData(JsonUtility.ToJson(send));
                        sfs.Send(new ExtensionRequest(Constance.CMD_GOLDMINER_ACTION_USE_SUPPORT, objOut3, sfs.LastJoinedRoom));
                        objOut2.PutUtfString("THEFT_GOLD", positionSupport);
                        sendObjectMessage(objOut2);
                        Debug.Log("da gui "+send.getKey());
                        Destroy(temp);
                    }
                }
            }
        }
    }

    private void OnObjectMessage(BaseEvent e)
    {
    }

    /// <summary>
    /// Bang at the opponent, shown for 0.3 seconds. It is called through Invoke after a local bomb
    /// throw.
    /// </summary>
    private void _InstantiateBoomBang()
    {
        SoundController.instance.playBoomClip();
        Destroy(Instantiate(Resources.Load("Prefabs/Boom_bang") as GameObject, _remotePlayer.transform.position,
            Quaternion.identity), 0.3f);
    }
    
    /// <summary>
    /// Bang at the local player, shown for 0.3 seconds. It is called through Invoke after a bot
    /// bomb.
    /// </summary>
    private void _InstantiateBoomBang2()
    {
        SoundController.instance.playBoomClip();
        Destroy(Instantiate(Resources.Load("Prefabs/Boom_bang") as GameObject, _localPlayer.transform.position,
            Quaternion.identity), 0.3f);
    }
    /// <summary>
    /// Starts the round intro: READY now, GO and the background music one second later, and the
    /// shoot button one second after that. The steps are chained through Invoke by method name.
    /// </summary>
    private void OnReadyText()
    {
        SoundController.instance.playReadyClip();
        ReadyText.SetActive(true);
        Invoke("OnGoText", 1);
    }

    private void OnGoText()
    {
        audioSource.PlayOneShot(backgroundmusic);
        ReadyText.SetActive(false);
        GoText.SetActive(true);
        Invoke("SetEnableShootButton", 1);
        Debug.Log("On go");
    }

    private void SetEnableShootButton()
    {
        GoText.SetActive(false);
        ShootButton.SetActive(true);
    }

    /// <summary>
    /// Counts down once per second and writes each value to TimeDown. A start of 3 shows 2, 1 and 0
    /// over three seconds, and a start of 0 or less ends at once.
    /// </summary>
    public IEnumerator StartCountDown(int time)
    {
        _currCountdownValue = time;
        while (_currCountdownValue > 0)
        {
            yield return new WaitForSeconds(1.0f);
            _currCountdownValue--;
            TimeDown.text = _currCountdownValue.ToString();
        }
    }

    /// <summary>
    /// True when the room's name begins with the user's name. renderMap and the show-support
    /// response use it to decide whether item positions are used as they are or mirrored on x.
    /// </summary>
    public bool checkChuPhong(User user, Room room)
    {
        return room.Name.StartsWith(user.Name);
    }

    /// <summary>
    /// vt 1 shows the gain over player 1, and any other value shows it over player 2. Scores of
    /// zero or less show nothing, and a shown label hides again 0.5 seconds later.
    /// </summary>
    public void DisplayScore(int score, int vt)
    {
        if (vt == 1)
        {
            if (score > 0)
            {
                addScorePlayer1.text = "+" + score;
                addScorePlayer1.color = Color.green;
                addScorePlayer1.enabled = true;
                addScorePlayer1.gameObject.SetActive(true);
                Invoke("disableScore1", 0.5f);
            }
        }
        else
        {
            if (score > 0)
            {
                addScorePlayer2.text = "+" + score;
                addScorePlayer2.color = Color.green;
                addScorePlayer2.enabled = true;
                addScorePlayer2.gameObject.SetActive(true);
                Invoke("disableScore2", 0.5f);
            }
        }
    }

    private void disableScore1()
    {
        addScorePlayer1.enabled = false;
        addScorePlayer1.gameObject.SetActive(false);
    }

    private void disableScore2()
    {
        addScorePlayer2.enabled = false;
        addScorePlayer2.gameObject.SetActive(false);
    }

    /// <summary>
    /// When isTheft is true, player 1 is shown gaining the amount in green and player 2 losing it
    /// in red; when false, the roles are reversed. Both labels hide after 0.5 seconds.
    /// </summary>
    public void displayScoreTheft(int score, bool isTheft)
    {
        if (isTheft)
        {
            addScorePlayer1.text = "+" + score;
            addScorePlayer1.color = Color.green;
            addScorePlayer1.enabled = true;
            addScorePlayer1.gameObject.active = true;
            Invoke("disableScore1", 0.5f);
            addScorePlayer2.text = "-" + score;
            addScorePlayer2.color = Color.red;
            addScorePlayer2.enabled = true;
            addScorePlayer2.gameObject.active = true;
            Invoke("disableScore2", 0.5f);
        }
        else
        {
            addScorePlayer1.text = "-" + score;
            addScorePlayer1.color = Color.red;
            addScorePlayer1.enabled = true;
            addScorePlayer1.gameObject.active = true;
            Invoke("disableScore1", 0.5f);
            addScorePlayer2.text = "+" + score;
            addScorePlayer2.color = Color.green;
            addScorePlayer2.enabled = true;
            addScorePlayer2.gameObject.active = true;
            Invoke("disableScore2", 0.5f);
        }
    }

    /// <summary>
    /// Sends the ready command once per round. Later taps do nothing until ResetGame clears
    /// _isReadyAgain.
    /// </summary>
    public void playAgainButtonClick()
    {
        if (!_isReadyAgain)
        {
            SoundController.instance.playOkeClip();
            SFSObject objOut2 = new SFSObject();
            sfs.Send(new ExtensionRequest(Constance.CMD_USER_READY, objOut2, sfs.LastJoinedRoom));
            _isReadyAgain = true;
            
        }
    }

    /// <summary>
    /// Builds a round's map from the room's map data variable. It clears listItem, swaps in
    /// Map_{id} and its background, and spawns each item on the anchor child indexed by its
    /// position. It then starts the intro and tells the server that rendering is done.
    /// </summary>
    public void renderMap(Room room)
    {
        Debug.Log("Rendmap first");
        listItem.Clear();
        var sfsObject = ((SFSObject)room.GetVariable(Constance.MAP_DATA).Value).ToJson();
        Map map = JsonUtility.FromJson<Map>(sfsObject);
        var items = map.getList();
        var mapPrefab = Resources.Load("Prefabs/Map_" + map.getId()) as GameObject;
        background.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Background/Background_" + map.getId());
        // The previous map object is replaced. Items are then placed using the child indexes of
        // the new map.
        Destroy(mapGenerated);
        mapGenerated = Instantiate(mapPrefab, new Vector2(0, 0), Quaternion.identity);
        foreach (var item in items)
        {
            var itemName = item.getName();
            var itemPosition = item.getPosition();
            // GetChild throws if an item position is not below the map prefab's child count.
            var ob = Instantiate(Resources.Load("Prefabs/" + itemName) as GameObject, new Vector2(0, 0),
                Quaternion.identity);
            ob.GetComponent<ItemScript>().itemInfor.setId(item.getId());
            ob.GetComponent<ItemScript>().itemInfor.setSub_type(item.getSub_type());
            ob.GetComponent<ItemScript>().itemInfor.setName(itemName);
            ob.GetComponent<ItemScript>().itemInfor.setPoint(item.getPoint());
            ob.GetComponent<ItemScript>().itemInfor.setType(item.getType());
            ob.GetComponent<ItemScript>().itemInfor.setPosition(itemPosition);
            ob.GetComponent<ItemScript>().itemInfor.setMass(item.getMass());
            ob.GetComponent<ItemScript>().itemInfor.setKey(item.getKey());
            Vector2 pos;
            if (checkChuPhong(Player1User, room))
            {
                pos = mapGenerated.transform.GetChild(itemPosition).transform.position;
            }
            else
            {
                pos.x = mapGenerated.transform.GetChild(itemPosition).transform.position.x * -1;
                pos.y = mapGenerated.transform.GetChild(itemPosition).transform.position.y;
            }
            
            ob.transform.position = pos;
            _item.Add(ob);
            ob.transform.parent = MapItems.transform;
            // Unlike the show-support response, a duplicate id here is not caught, so the
            // exception ends the loop and the calls after it.
            listItem.Add(item.getId(), ob);
        }

        Debug.Log("-----------------------ResultMatchPanel: " + ResultMatchPanel);

        // The intro starts before the done message is sent, so both begin in the same frame.
        OnReadyText();
        //send done render map
        SFSObject objOut2 = new SFSObject();
        sfs.Send(new ExtensionRequest(Constance.CMD_GOLDMINER_RENDER_MAP_DONE, objOut2, sfs.LastJoinedRoom));
        Debug.Log("Rendmap end");
    }

    /// <summary>
    /// Returns the scene to a fresh round. It reactivates and resets both players, sets the time
    /// scale back to 1, empties all four support slots, and clears badges, scores, panels, ready
    /// marks and map items. The support queues in QueueSupportItem are not touched here.
    /// </summary>
    public void ResetGame()
    {
        ResultMatchPanel.SetActive(false);
        Debug.Log("start Reset GAME");
        
        BgEndMatch.SetActive(false);
        _localPlayer.SetActive(true);
        _remotePlayer.SetActive(true);
        
        _localPlayer.GetComponentInChildren<PodController>().resetGame();
        _remotePlayer.GetComponentInChildren<PodController>().resetGame();
        isEndgame = false;

        Time.timeScale = 1;
        
        foreach (Transform child in Player1SP1.transform)
        {
            Destroy(child.gameObject);
        }
        
        foreach (Transform child in Player1SP2.transform)
        {
            Destroy(child.gameObject);
        }
        
        foreach (Transform child in Player2SP1.transform)
        {
            Destroy(child.gameObject);
        }
        
        foreach (Transform child in Player2SP2.transform)
        {
            Destroy(child.gameObject);
        }
        
        var player1carstate = _localPlayer.transform.Find("PlayerSkin/Car_State").gameObject;
        var player2carstate = _remotePlayer.transform.Find("PlayerSkin/Car_State").gameObject;
        // Allows the next replay request once this round is reset.
        _isReadyAgain = false;
        player1carstate.GetComponent<SpriteRenderer>().sprite = null;
        player2carstate.GetComponent<SpriteRenderer>().sprite = null;
        Player1Point.text = "0";
        Player2Point.text = "0";
        panelDisconnect.SetActive(false);
        ReadyText.SetActive(false);
        GoText.SetActive(false);
        WinPanel.SetActive(false);
        LostPanel.SetActive(false);
        TiePanel.SetActive(false);
        ReadyPlayer1.SetActive(false);
        ReadyPlayer2.SetActive(false);
        PlayAgainText.text = "PLAY AGAIN";
        PlayAgain.GetComponent<Image>().color = Color.white;
        if (listItem.Count > 0)
        {
            listItem.Clear();
            Debug.Log("Danh sach " + listItem.Count);
        }

        if (MapItems.transform.childCount > 0)
        {
            foreach (Transform child in MapItems.transform)
            {
                Destroy(child.gameObject);
            }
        }

    }

   
    /// <summary>
    /// Stops both pods and hides both players at the end of a round. ResetGame shows them again.
    /// </summary>
    public void EndGame()
    {
        Debug.Log("END GAME");
        _localPlayer.GetComponentInChildren<PodController>().resetGame();
        _remotePlayer.GetComponentInChildren<PodController>().resetGame();

        _localPlayer.SetActive(false);
        _remotePlayer.SetActive(false);
    }

    public void createStopIconInsupport()
    {
    }

    /// <summary>
    /// Chooses the slot for a new local support item and records it in the local queue, which holds
    /// slot indexes oldest first. An empty first slot wins, then an empty second slot. With both
    /// full, the oldest slot is dequeued, its item destroyed and the slot queued again as newest.
    /// Any other pair of child counts returns 0 without queuing.
    /// </summary>
    private int getVitriItemPlayer1()
    {
        var vt = 0;
        
        if (Player1SP1.transform.childCount == 0)
        {
            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
            vt = 0;
        }

        if (Player1SP1.transform.childCount == 1 && Player1SP2.transform.childCount == 0)
        {
            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
            vt = 1;
        }

        if (Player1SP1.transform.childCount == 1 && Player1SP2.transform.childCount == 1)
        {
            Debug.Log("full");
            // With both slots full, the dequeued index names the slot to empty. It is queued again
            // right after, so the queue keeps one entry for it.
            var remove = (int)QueueSupportItem.instance.SupportQueueLocal.Dequeue();
            Debug.Log("vt: "+remove);
            if (remove == 0)
            {
                foreach (Transform child in Player1SP1.transform)
                {
                    Destroy(child.gameObject);
                }
                QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                vt = 0;
            }
            else
            {
                foreach (Transform child in Player1SP2.transform)
                {
                    Destroy(child.gameObject);
                }
                QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                vt = 1;
            }
        }
        return vt;
    }
    
    /// <summary>
    /// Same slot choice for the opponent's slots, kept in the remote queue.
    /// </summary>
    private int getVitriItemPlayer2()
    {
        var vt1 = 0;
        if (Player2SP1.transform.childCount == 0)
        {
            QueueSupportItem.instance.SupportQueueRemote.Enqueue(0);
            vt1 = 0;
        }

        if (Player2SP1.transform.childCount == 1 && Player2SP2.transform.childCount == 0)
        {
            QueueSupportItem.instance.SupportQueueRemote.Enqueue(1);
            vt1 = 1;
        }

        if (Player2SP1.transform.childCount == 1 && Player2SP2.transform.childCount == 1)
        {
            var remove = (int)QueueSupportItem.instance.SupportQueueRemote.Dequeue();
            if (remove == 0)
            {
                foreach (Transform child in Player2SP1.transform)
                {
                    Destroy(child.gameObject);
                }
                QueueSupportItem.instance.SupportQueueRemote.Enqueue(0);
                vt1 = 0;
            }
            else
            {
                foreach (Transform child in Player2SP2.transform)
                {
                    Destroy(child.gameObject);
                }
                QueueSupportItem.instance.SupportQueueRemote.Enqueue(1);
                vt1 = 1;
            }
        }
        return vt1;
    }

    /// <summary>
    /// Sets the isIdle parameter on the body animator cached when the local player was spawned.
    /// </summary>
    public void setAnimLocalPlayer(bool state)
    {
        _localBodyAnim.SetBool("isIdle", state);
    }

    public void setAnimRemotePlayer(bool state)
    {
        _remoteBodyAnim.SetBool("isIdle", state);
    }

    /// <summary>
    /// Destroys map item objects only. The map prefab and listItem stay.
    /// </summary>
    public void ResetMap()
    {
        if (MapItems.transform.childCount > 0)
        {
            foreach (Transform child in MapItems.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Shows the interstitial through the shared GoogleMobileAdsScript instance.
    /// </summary>
    public void initADS()
    {
        GoogleMobileAdsScript.instance.showInterstitial();
    }

    /// <summary>
    /// Fetches the manager and client again on each call. Returns false when there is no client, no
    /// last joined room, the last room is the lobby, or the local user is not in that room.
    /// </summary>
    private bool checkRoom()
    {
        if (basicSFSManager == null) basicSFSManager = BasicSFSManager.getInstance(this.gameObject);
        sfs = basicSFSManager.getSFS();
        if (sfs == null) return false;
        Room currentRoom = sfs.LastJoinedRoom;
        if (currentRoom == null || currentRoom.Name == Constance.LOBBY_ROOM ||
            !sfs.MySelf.IsJoinedInRoom(currentRoom))
            return false;
        return true;
    }

    /// <summary>
    /// Sends the object message only when checkRoom passes, and drops a null payload without
    /// sending.
    /// </summary>
    private void sendObjectMessage(ISFSObject objOut)
    {
        if (!checkRoom() || objOut == null)
            return;
        sfs.Send(new ObjectMessageRequest(objOut));
    }
}
