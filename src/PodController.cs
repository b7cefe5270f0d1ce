/*
 * Drives a pod that swings back and forth, shoots out along its local down axis and is pulled back
 * to its start point. It works either from local input or by mirroring another player's SmartFox
 * object messages. A three-state machine (ROTATION, SHOOT, REWIND) runs in Update.
 * ShootButtonClick, trigger collisions and incoming messages move it between states, and resetPod
 * or OnResetPod return it to ROTATION at _Origin. When isMine is set, state changes are broadcast
 * as object messages carrying a JSON Pod snapshot, and extension requests report touched and
 * pulled items to the server. Grabbed items are held in _Rob, then either destroyed on return or
 * parked in one of two slot objects per player, with a queue choosing which full slot to replace.
 */
using DefaultNamespace;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils.Common;
using Random = UnityEngine.Random;

public class PodController : MonoBehaviour
{
    /// <summary>
    /// True when this pod is controlled locally. It selects broadcasting or mirroring branches
    /// throughout and sets the swing direction in Update.
    /// </summary>
    private bool isMine;

    /// <summary>
    /// Swing angle in degrees about the z axis, held near ±85 by the reversal in Update. A mirrored
    /// pod stores the negated value it receives.
    /// </summary>
    private float _angle;
    /// <summary>
    /// Mass of the held item, subtracted from _speed while rewinding. For example, speed 7 and mass
    /// 3 give 4 units per second. Cleared to 0 on every reset.
    /// </summary>
    private float _slowDown;
    /// <summary>
    /// Degrees added per frame while rotating, so the swing rate depends on frame rate. The sign
    /// flips at the angle limits.
    /// </summary>
    private float _rotationSpeed = 1.2f;
    /// <summary>
    /// Units per second for both shooting and rewinding. OnX2Speed adds 3, and resetPod restores 7
    /// when a rewind ends.
    /// </summary>
    private float _speed = 7f;
    /// <summary>
    /// Bounds of the play area: once |x| &gt; 11 or |y| &gt; 6.5 during SHOOT, the pod switches to
    /// REWIND.
    /// </summary>
    private float maxX = 11f;
    private float MaxY = 6.5f;
    /// <summary>
    /// Item type codes compared with itemInfor.getType(). Type 2 items are parked in slots on
    /// return, others are destroyed, and type 3 plays the trash sound on contact.
    /// </summary>
    private int _supportType = 2;
    private int _noneTrashType = 1;
    private int _trashType = 3;
    /// <summary>
    /// Sub-type codes that retag a grabbed type-2 item as "Boom", "Pull" or "Theft" when it is
    /// caught.
    /// </summary>
    private int _supportSubTypeBoom = 3;
    private int _supportSubTypePull = 1;
    private int _supportSubTypeTheft = 2;
    /// <summary>
    /// Prefab name under Resources/Prefabs spawned when a THROW_BOOM message arrives.
    /// </summary>
    private string _BoomPrefabName = "Boom2";

    /// <summary>
    /// Start position, captured in Start only when a SmartFox instance exists. Both reset paths
    /// move the pod back here.
    /// </summary>
    private Vector2 _Origin;
    private bool _flagRob = false;

    private bool isDrag = false;

    private SmartFox sfs;

    /// <summary>
    /// Item currently held by the pod. It is set on a trigger hit or an ITEM_TRIGGER message, and
    /// resetPod clears it after destroying or parking the item.
    /// </summary>
    private GameObject _Rob;
    /// <summary>
    /// Included in every Pod snapshot sent out; set to true once this pod grabs an item.
    /// </summary>
    private bool isCollision = false;
    private bool itemTrigger = false;
    public GameObject[] Player1SP;
    public GameObject[] Player2SP;


    /// <summary>
    /// Slot objects found by name in Start, each expected to hold at most one parked item. Player1
    /// slots take this client's support items; Player2 slots take the opponent's.
    /// </summary>
    private GameObject Player2SP1;
    private GameObject Player2SP2;
    private GameObject Player1SP1;
    private GameObject Player1SP2;
    private GameObject itemIsMoving;

    private BasicSFSManager basicSFSManager = null;
    /// <summary>
    /// Effect prefab spawned for 0.2 s at an item's position when it is grabbed.
    /// </summary>
    private GameObject itemCollisionEF_Prefab;
    public float _deltaTime;

    /// <summary>
    /// Starts as ROTATION, the enum's first member.
    /// </summary>
    private PobState pobState;
    /// <summary>
    /// ROTATION swings in place, SHOOT moves outward, REWIND moves back toward _Origin.
    /// </summary>
    public enum PobState
    {
        ROTATION,
        SHOOT,
        REWIND,
    }

    private int vt;

    /// <summary>
    /// Set by OnX2Speed and cleared when a rewind reaches the origin; reported by checkIsX2.
    /// </summary>
    private bool isX2 = false;
    /// <summary>
    /// Set by setIsBot. Lets a pod that is not isMine grab items itself and report them to the
    /// server with the bot flag.
    /// </summary>
    private bool isBot = false;
    /// <summary>
    /// Latch so the swing direction flips once per excursion past ±85. Without it, the speed sign
    /// would flip every frame the angle stayed out of range, jittering at the edge.
    /// </summary>
    private bool needReverse;

    /// <summary>
    /// Runs before Start, so sfs is already known when Start decides between loading Login and
    /// registering listeners.
    /// </summary>
    void Awake()
    {
        //get basicSFSManager object
        basicSFSManager = BasicSFSManager.getInstance(this.gameObject);
        //get SFS instance from Controller-Room-Name
        sfs = basicSFSManager.getSFS();
    }

    void Start()
    {
        //load itemCollisionEF_Prefab effect from Resources folder
        itemCollisionEF_Prefab = Resources.Load("Prefabs/ItemCollisionEF") as GameObject;
        //Load Sap xep mang
        Player1SP = GameObject.FindGameObjectsWithTag("Player1SP");
        Player2SP = GameObject.FindGameObjectsWithTag("Player2SP");
        Player2SP1 = GameObject.Find("Player2SP1");
        Player2SP2 = GameObject.Find("Player2SP2");
        Player1SP1 = GameObject.Find("Player1SP1");
        Player1SP2 = GameObject.Find("Player1SP2");

        // Without a connection, control returns to the Login scene and no listeners or origin are
        // set up.
        if (sfs == null)
        {
            SceneManager.LoadScene("Login");
        }
        else
        {
            //start listeners
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            // These handlers fire when Update calls ProcessEvents, on the main thread.
            sfs.AddEventListener(SFSEvent.OBJECT_MESSAGE, OnObjectMessage);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnExtensionResponse);

            //Get current canon position
            _Origin = this.transform.position;
        }
    }

    /// <summary>
    /// Handles the thief result from the server extension. Comparing the stealer's name with this
    /// user's name decides whether the points are shown as gained or lost.
    /// </summary>
    private void OnExtensionResponse(BaseEvent e)
    {

        string cmd = (string)e.Params["cmd"];
        Sfs2X.Entities.Data.ISFSObject params_object = (Sfs2X.Entities.Data.ISFSObject)e.Params["params"];

        if (cmd == "CMD_GOLDMINER_THIEF")
        {
            // The SFS params are converted to JSON and then into a PlayerThief object.
            string jsonData = params_object.ToJson();
            PlayerThief user = ObjUtils.objFromJson<PlayerThief>(jsonData);

            if (user.getPlayerStole().Equals(sfs.MySelf.Name))
            {
                UnityEngine.Debug.Log("Ban da trom dc:  " + user.getStolenPoint());

                GamePlayController.Instance.displayScoreTheft(user.getStolenPoint(),true);
            }
            else
            {
                UnityEngine.Debug.Log("Ban da bi trom:  " + user.getStolenPoint());
                GamePlayController.Instance.displayScoreTheft(user.getStolenPoint(), false);
            }
                UnityEngine.Debug.Log(jsonData);
        }
    }

    /// <summary>
    /// Registered for CONNECTION_LOST in Start but currently takes no action.
    /// </summary>
    public void OnConnectionLost(BaseEvent e)
    {

    }




    /// <summary>
    ///  Thiet lap quyen dieu khien cannon la cua minh
    /// </summary>
    /// <param name="ismine">true: quyen dieu khien, false : bo quyen dieu khien</param>
    public void setMine(bool ismine)
    {
        // Must be set before play, since it decides rotation direction, broadcasting and which
        // slots are used.
        isMine = ismine;
    }

    /// <summary>
    /// Su kien ban Pinball
    /// </summary>
    public void ShootButtonClick()
    {

        // Acts only in ROTATION, so clicks while the pod is out are ignored.
        if (pobState == PobState.ROTATION)
        {

            // The final angle is synced before the state change, and the POD_SHOOT message below
            // repeats the same snapshot.
            sendPodPosition();
            SoundController.instance.playShootClip();
            pobState = PobState.SHOOT;
            if (isMine)
            {
                Sfs2X.Entities.Data.ISFSObject podShoot = new Sfs2X.Entities.Data.SFSObject();

                // The receiver checks only for the presence of this key; the value 1 is not read.
                podShoot.PutInt("POD_SHOOT", 1);

                Pod pod = new Pod(this.transform.position.x, this.transform.position.y, _angle, isCollision);

                podShoot.PutUtfString("POD_DATA", JsonUtility.ToJson(pod));
                sendObjectMessage(podShoot);
            }
        }
    }


    void Update()
    {
        if (this.sfs != null)
        {
            // Queued network events are dispatched first, so messages received this frame can
            // change pobState before the switch runs.
            this.sfs.ProcessEvents();
        }

        switch (pobState)
        {
            case PobState.ROTATION:
                {
                    // While swinging, any child beyond the first three is removed; only index 3
                    // per frame, since Destroy is deferred to the end of the frame.
                    if (this.transform.childCount > 3)
                    {
                        Destroy(this.transform.GetChild(3).gameObject);
                    }

                    if (isMine)
                    {
                        GamePlayController.Instance.setAnimLocalPlayer(true);
                    }
                    else
                    {
                        GamePlayController.Instance.setAnimRemotePlayer(true);
                    }

                    // The Space key enters SHOOT directly, without the sync, sound or POD_SHOOT
                    // message sent by ShootButtonClick.
                    if (Input.GetKeyDown(KeyCode.Space))
                    {
                        pobState = PobState.SHOOT;
                    }




                    // The remote pod turns the opposite way because its angle is the mirror of the
                    // sender's.
                    if (!isMine)
                    {
                        _angle -= _rotationSpeed;
                    }
                    else
                    {
                        _angle += _rotationSpeed;
                    }

                    // Example: speed 1.2 and angle 84.0 give 85.2, so speed becomes -1.2 and the
                    // position is synced so the remote copy realigns at the turn.
                    if ((_angle > 85 || _angle < -85))
                    {
                        if (!needReverse)
                        {
                            _rotationSpeed *= -1f;
                            sendPodPosition();
                            needReverse = true;
                        }
                    }
                    else
                    { needReverse = false; }


                    this.transform.rotation = Quaternion.AngleAxis(_angle, Vector3.forward);

                    break;
                }

            case PobState.SHOOT:
                {
                    if (isMine)
                    {
                        GamePlayController.Instance.setAnimLocalPlayer(false);
                    }
                    else
                    {
                        GamePlayController.Instance.setAnimRemotePlayer(false);
                    }


                    // Translate uses local space, so "down" follows the current rotation and the
                    // pod travels along its aim.
                    this.transform.Translate(Vector3.down * _speed * Time.deltaTime);


                    if (Mathf.Abs(this.transform.position.x) > maxX || Mathf.Abs(this.transform.position.y) > MaxY)
                    {
                        pobState = PobState.REWIND;
                    }

                    break;
                }
            case PobState.REWIND:
                {
                    if (isMine)
                    {
                        GamePlayController.Instance.setAnimLocalPlayer(false);
                    }
                    else
                    {
                        GamePlayController.Instance.setAnimRemotePlayer(false);
                    }

                    //Neo len ve Pod
                    this.transform.Translate(Vector3.up * (_speed - _slowDown) * Time.deltaTime);

                    // Checked every rewind frame; it only acts once the origin is reached.
                    resetPod();
                    break;
                }
        }

    }

    void FixedUpdate()
    {
    }

    /// <summary>
    /// Silently drops the message when not in a valid game room or when there is nothing to send.
    /// </summary>
    private void sendObjectMessage(ISFSObject objOut)
    {
        if (!checkRoom() || objOut == null)
        {
            return;
        }

        sfs.Send(new ObjectMessageRequest(objOut));

    }


    /// <summary>
    /// Only the local pod broadcasts. The message carries just POD_DATA, which the receiver applies
    /// as a mirrored position and angle.
    /// </summary>
    public void sendPodPosition()
    {
        if (isMine)
        {
            Sfs2X.Entities.Data.ISFSObject cannonRotationObject = new Sfs2X.Entities.Data.SFSObject();

            Pod pod = new Pod(this.transform.position.x, this.transform.position.y, _angle, isCollision);

            cannonRotationObject.PutUtfString("POD_DATA", JsonUtility.ToJson(pod));
            sendObjectMessage(cannonRotationObject);
        }
    }

    /// <summary>
    /// Each key is tested independently, so one message can run several branches. Messages with
    /// RESETPOD, POD_SHOOT or ITEM_TRIGGER also carry POD_DATA, so the first branch runs for them
    /// too.
    /// </summary>
    public void OnObjectMessage(BaseEvent e)
    {
        Sfs2X.Entities.Data.ISFSObject message = (Sfs2X.Entities.Data.ISFSObject)e.Params["message"];

        if (!isMine && message != null)
        {

            if (message.ContainsKey("POD_DATA"))
            {
                Pod anotherPos = JsonUtility.FromJson<Pod>(message.GetUtfString("POD_DATA"));
                // Mirroring across the vertical axis: a sender at x 3 and angle 40 appears at x -3
                // and angle -40.
                this.transform.position = new Vector2((anotherPos.x * -1), anotherPos.y);
                _angle = anotherPos.angle * -1;
                this.transform.rotation = Quaternion.AngleAxis(_angle, Vector3.forward);
            }

            if (message.ContainsKey("REVERSE_OBJECT") && _Rob != null)
            {
                _Rob.transform.parent = this.transform;
                // Returns the remote player's pod, found through GamePlayController, to ROTATION.
                GamePlayController.Instance._remotePlayer.GetComponentInChildren<PodController>().OnResetPod();
            }


            if (message.ContainsKey("REVERSE"))
            {
                Pod anotherPos = JsonUtility.FromJson<Pod>(message.GetUtfString("POD_DATA"));
                this.transform.position = new Vector2((anotherPos.x * -1), anotherPos.y);
                _angle = anotherPos.angle * -1;
                // Flips this copy's swing direction to follow the sender's reversal.
                _rotationSpeed *= -1;
                this.transform.rotation = Quaternion.AngleAxis(_angle, Vector3.forward);
            }

            if (message.ContainsKey("RESETPOD"))
            {
                // SHOOT is set only briefly: OnResetPod below puts the pod back in ROTATION and
                // sends nothing, because this pod is not isMine.
                pobState = PodController.PobState.SHOOT;

                Pod anotherPos = JsonUtility.FromJson<Pod>(message.GetUtfString("POD_DATA"));
                this.transform.position = new Vector2((anotherPos.x * -1), anotherPos.y);
                _angle = anotherPos.angle * -1;

                OnResetPod();
            }

            if (message.ContainsKey("POD_SHOOT"))
            {
                //Ban pod
                pobState = PodController.PobState.SHOOT;

                Pod anotherPos = JsonUtility.FromJson<Pod>(message.GetUtfString("POD_DATA"));
                this.transform.position = new Vector2((anotherPos.x * -1), anotherPos.y);

                _angle = anotherPos.angle * -1;
                this.transform.rotation = Quaternion.AngleAxis(_angle, Vector3.forward);
            }

            // Replays the opponent's grab: the pod is realigned and set to rewind even if the item
            // id is no longer in listItem.
            if (message.ContainsKey("ITEM_TRIGGER"))
            {
                int id = message.GetInt("ITEM_TRIGGER");



                Pod podCollision = JsonUtility.FromJson<Pod>(message.GetUtfString("POD_DATA"));
                this.transform.position = new Vector2((podCollision.x * -1), podCollision.y);
                _angle = podCollision.angle * -1;
                this.transform.rotation = Quaternion.AngleAxis(_angle, Vector3.forward);



                pobState = PobState.REWIND;

                if (GamePlayController.Instance.listItem.ContainsKey(id))
                {
                    //anim anchor
                    this.transform.GetComponentsInChildren<Anchor>()[0].setAnim(true);
                    this.transform.GetComponentsInChildren<Anchor>()[1].setAnim(true);

                    

                    _Rob = GamePlayController.Instance.listItem[id].gameObject;

                    GameObject ItemIsMoving = Instantiate(itemCollisionEF_Prefab, _Rob.transform.position, Quaternion.identity);
                    Destroy(ItemIsMoving, 0.2f);

                    _slowDown = GamePlayController.Instance.listItem[id].GetComponent<ItemScript>().itemInfor.mass;
                    _Rob.transform.parent = this.transform;

                    // Removing the collider stops the held item from triggering further contacts.
                    Destroy(_Rob.GetComponent<BoxCollider2D>());
                   
                    // Child 0 is the grab point, where held items are placed.
                    _Rob.transform.position = this.transform.GetChild(0).position;

                }

            }

            // When the opponent's item is destroyed while this copy is rewinding, the pod returns
            // at once instead of finishing the pull.
            if (message.ContainsKey("DESTROY_ITEM"))
            {
                int id = message.GetInt("DESTROY_ITEM");
                if (GamePlayController.Instance.listItem.ContainsKey(id))
                {
                    Destroy(GamePlayController.Instance.listItem[id].gameObject);
                    if (pobState == PobState.REWIND)
                        OnResetPod();
                }

            }

            if (message.ContainsKey("X2SPEED"))
            {
                OnX2Speed();
                this.transform.GetComponentInChildren<enableX2Speed>().enableX2(true);

                // The value names the sender's slot. "Player1SP1" clears Player2SP1 here; any
                // other value clears Player2SP2.
                if (message.GetUtfString("X2SPEED") == "Player1SP1")
                {
                    if (Player2SP1.transform.childCount > 0)
                    {
                        foreach (Transform child in Player2SP1.transform)
                        {
                            Destroy(child.gameObject);
                        }
                    }

                }
                else
                {
                    if (Player2SP2.transform.childCount > 0)
                    {
                        foreach (Transform child in Player2SP2.transform)
                        {
                            Destroy(child.gameObject);
                        }
                    }
                }
            }


            // Same slot mapping as X2SPEED: the mirrored Player2 slot named by the value is
            // emptied.
            if (message.ContainsKey("THEFT_GOLD"))
            {
                if (message.GetUtfString("THEFT_GOLD") == "Player1SP1")
                {
                    if (Player2SP1.transform.childCount > 0)
                    {
                        foreach (Transform child in Player2SP1.transform)
                        {
                            Destroy(child.gameObject);
                        }
                    }

                }
                else
                {
                    if (Player2SP2.transform.childCount > 0)
                    {
                        foreach (Transform child in Player2SP2.transform)
                        {
                            Destroy(child.gameObject);
                        }
                    }
                }
            }

        }
        else if (message.ContainsKey("THROW_BOOM"))
        {
            GameObject boom = Resources.Load("Prefabs/" + _BoomPrefabName) as GameObject;
            string sttSP1 = message.GetUtfString("THROW_BOOM");



            GameObject _boom = Instantiate(boom, this.transform.position, Quaternion.identity);
            Destroy(_boom, 0.3f);
            OnResetPod();
            // Invoked by method name after the 0.3 s effect ends, so renaming _InstantiateBoomBang
            // breaks this call without a compile error.
            Invoke("_InstantiateBoomBang", 0.3f);


            if (this.transform.childCount > 0)
            {
                if (_Rob != null)
                {
                    Destroy(_Rob);
                }
            }

            // Uses the same slot mapping as the X2SPEED and THEFT_GOLD branches.
            if (sttSP1 == "Player1SP1")
            {
                if (Player2SP1.transform.childCount > 0)
                {
                    foreach (Transform child in Player2SP1.transform)
                    {
                        Destroy(child.gameObject);
                    }
                }

            }
            else
            {
                if (Player2SP2.transform.childCount > 0)
                {
                    foreach (Transform child in Player2SP2.transform)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }



        }
    }

    /// <summary>
    /// Reset Pod theo cap do tat lo
    /// </summary>
    public void OnResetPod()
    {
        this.transform.GetComponentsInChildren<Anchor>()[0].setAnim(false);
        this.transform.GetComponentsInChildren<Anchor>()[1].setAnim(false);
        //reset vi tri ban
        this.transform.position = _Origin;

        _slowDown = 0;

        //Quay bi
        pobState = PobState.ROTATION;

        isDrag = false;
        itemTrigger = false;


        if (isMine)
        {
            Sfs2X.Entities.Data.ISFSObject resetPod = new Sfs2X.Entities.Data.SFSObject();

            resetPod.PutInt("RESETPOD", 1);

            Pod pod = new Pod(this.transform.position.x, this.transform.position.y, _angle, isCollision);

            resetPod.PutUtfString("POD_DATA", JsonUtility.ToJson(pod));
            sendObjectMessage(resetPod);
        }
    }

    /// <summary>
    /// Placed at the parent's position, so the pod must have a parent transform when the Invoke
    /// fires.
    /// </summary>
    private void _InstantiateBoomBang()
    {
        SoundController.instance.playBoomClip();
        GameObject boom_bang = Resources.Load("Prefabs/Boom_bang") as GameObject;
        Vector2 vt_boom = new Vector2(this.transform.parent.position.x, this.transform.parent.position.y);
        GameObject _boom_bang = Instantiate(boom_bang, vt_boom, Quaternion.identity);
        Destroy(_boom_bang, 0.3f);
    }

    /// <summary>
    /// For the remote copy only. The item is destroyed after 0.2 s and the reset follows at 0.3 s,
    /// so the pod resets after the item is gone.
    /// </summary>
    public void destroyRob()
    {
        if (!isMine)
        {
            if (_Rob != null)
            {
                Destroy(_Rob, 0.2f);
                Invoke("OnResetPod", 0.3f);
            }
        }
    }

    /// <summary>
    /// Thu hoi Pod lai vi tri ban dau
    /// </summary>
    public void resetPod()
    {
        // The origin counts as reached when both floored coordinates match it, or when the pod is
        // above it. For example, origin (0, 3.2) and pod (0.4, 3.9) both floor to (0, 3).
        if ((Mathf.Floor(this.transform.position.x) == Mathf.Floor(_Origin.x) && Mathf.Floor(this.transform.position.y) == Mathf.Floor(_Origin.y)) || (this.transform.position.y > _Origin.y))
        {
            _speed = 0;
            // In this file resetPod is called only from the REWIND case, so _speed ends at 7 and
            // the x2 boost is always cleared here.
            if (pobState == PobState.REWIND)
            {
                isX2 = false;
                _speed = 7f;
                this.transform.GetComponentInChildren<enableX2Speed>().enableX2(false);
            }

            // The local pod reports the pulled item's key to the server before deciding whether to
            // destroy it or park it.
            if (_Rob != null && isMine)
            {


                //Send kich hoat tinh nang cua item
                Item item = new Item();
                item.setKey(_Rob.GetComponent<ItemScript>().itemInfor.getKey());
                string jsonData = JsonUtility.ToJson(item);
                Sfs2X.Entities.Data.ISFSObject sfsObject = Sfs2X.Entities.Data.SFSObject.NewFromJsonData(jsonData);
                sfs.Send(new Sfs2X.Requests.ExtensionRequest("CMD_GOLDMINER_ACTION_PULLED", sfsObject, sfs.LastJoinedRoom));


                // Items that are not type 2 are destroyed, and other clients remove them through a
                // DESTROY_ITEM message.
                if (_Rob.GetComponent<ItemScript>().itemInfor.getType() != _supportType) // Neu khong phai la nhom support item
                {
                    int id;

                    Sfs2X.Entities.Data.ISFSObject destroyItem = new Sfs2X.Entities.Data.SFSObject();
                    id = _Rob.GetComponent<ItemScript>().itemInfor.getId();
                    Destroy(_Rob);

                    //Send DestroyItem
                    destroyItem.PutInt("DESTROY_ITEM", id);
                    if (isMine)
                        sendObjectMessage(destroyItem);
                }
                else
                {
                    // A support item is parked in the first empty slot. When both slots are full,
                    // the queue head names the oldest slot, which is emptied and refilled.
                    // Example: queue [0,1] makes a third item dequeue 0, clear Player1SP1 and
                    // leave the queue as [1,0].
                    Vector2 vt_nui;
                    vt_nui = new Vector2();
                    int instantiateSP = 0;
                    _Rob.transform.parent = null;
                    //Player1SP1/ Player1SP2
                    if (Player1SP1.transform.childCount == 0) //SP1
                    {
                        vt_nui = Player1SP1.transform.position;
                        QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                        instantiateSP = 0;
                    }

                    // Child counts are read before the item is reparented below, so filling
                    // Player1SP1 above does not also satisfy this test.
                    if ((Player1SP1.transform.childCount == 1 && Player1SP2.transform.childCount == 0)) // SP2
                    {
                        vt_nui = Player1SP2.transform.position;
                        QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                        instantiateSP = 1;
                    }

                    if (Player1SP1.transform.childCount == 1 && Player1SP2.transform.childCount == 1)
                    {

                        if ((int)QueueSupportItem.instance.SupportQueueLocal.Dequeue() == 0)
                        {
                            foreach (Transform child in Player1SP1.transform)
                            {
                                Destroy(child.gameObject);

                                //Send DestroyItem
                                Sfs2X.Entities.Data.ISFSObject delItemSP = new Sfs2X.Entities.Data.SFSObject();

                                // The child can still be read after Destroy because Destroy takes
                                // effect at the end of the frame.
                                delItemSP.PutInt("DESTROY_ITEM", child.GetComponent<ItemScript>().itemInfor.getId());
                                if (isMine)
                                    sendObjectMessage(delItemSP);
                            }

                            vt_nui = Player1SP1.transform.position;
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(0);
                            instantiateSP = 0;
                        }
                        else
                        {
                            foreach (Transform child in Player1SP2.transform)
                            {
                                Destroy(child.gameObject);

                                //Send DestroyItem
                                Sfs2X.Entities.Data.ISFSObject delItemSP = new Sfs2X.Entities.Data.SFSObject();

                                delItemSP.PutInt("DESTROY_ITEM", child.GetComponent<ItemScript>().itemInfor.getId());
                                if (isMine)
                                    sendObjectMessage(delItemSP);

                            }
                            vt_nui = Player1SP2.transform.position;
                            QueueSupportItem.instance.SupportQueueLocal.Enqueue(1);
                            instantiateSP = 1;
                        }
                    }

                    _Rob.transform.position = vt_nui;
                    if (instantiateSP == 0)
                    {
                        _Rob.transform.parent = Player1SP1.transform;
                    }
                    else
                    {
                        _Rob.transform.parent = Player1SP2.transform;
                    }
                }
            }
            else if (_Rob != null && !isMine)
            {
                if (isBot)
                {
                    Item item = new Item();
                    item.setKey(_Rob.GetComponent<ItemScript>().itemInfor.getKey());
                    item.setBotAction(true);
                    item.setType(_Rob.GetComponent<ItemScript>().itemInfor.getType());
                    string jsonData = JsonUtility.ToJson(item);
                    Sfs2X.Entities.Data.ISFSObject sfsObject = Sfs2X.Entities.Data.SFSObject.NewFromJsonData(jsonData);
                    sfs.Send(new Sfs2X.Requests.ExtensionRequest("CMD_GOLDMINER_ACTION_PULLED", sfsObject, sfs.LastJoinedRoom));
                    UnityEngine.Debug.Log("Da gui : " + item.getKey());
                    UnityEngine.Debug.Log(jsonData);
                }

                if (_Rob.GetComponent<ItemScript>().itemInfor.getType() != _supportType)// Neu khong phai la nhom support item
                    Destroy(_Rob);

                else
                {
                    Vector2 vt_nui;
                    vt_nui = new Vector2();
                    _Rob.transform.parent = null;
                    int instantiateSP = 0;
                    //Player2SP1/ Player2SP2
                    if (Player2SP1.transform.childCount == 0) //SP1
                    {
                        vt_nui = Player2SP1.transform.position;
                        QueueSupportItem.instance.SupportQueueRemote.Enqueue(0);
                        instantiateSP = 0;
                    }

                    if ((Player2SP1.transform.childCount == 1 && Player2SP2.transform.childCount == 0)) // SP2
                    {
                        vt_nui = Player2SP2.transform.position;
                        QueueSupportItem.instance.SupportQueueRemote.Enqueue(1);
                        instantiateSP = 1;
                    }

                    // Uses the same oldest-slot replacement as the local branch, but the removed
                    // items are not announced to other clients.
                    if (Player2SP1.transform.childCount == 1 && Player2SP2.transform.childCount == 1)
                    {
                        if ((int)QueueSupportItem.instance.SupportQueueRemote.Dequeue() == 0)
                        {
                            foreach (Transform child in Player2SP1.transform)
                            {
                                Destroy(child.gameObject);
                            }

                            vt_nui = Player2SP1.transform.position;
                            QueueSupportItem.instance.SupportQueueRemote.Enqueue(0);
                            instantiateSP = 0;
                        }
                        else
                        {
                            foreach (Transform child in Player2SP2.transform)
                            {
                                Destroy(child.gameObject);

                            }

                            vt_nui = Player2SP2.transform.position;
                            QueueSupportItem.instance.SupportQueueRemote.Enqueue(1);
                            instantiateSP = 1;

                        }
                    }




                    _Rob.transform.position = vt_nui;
                    if (instantiateSP == 0)
                    {
                        _Rob.transform.parent = Player2SP1.transform;
                    }
                    else
                    {
                        _Rob.transform.parent = Player2SP2.transform;
                    }
                }
            }


            //anim
            this.transform.GetComponentsInChildren<Anchor>()[0].setAnim(false);
            this.transform.GetComponentsInChildren<Anchor>()[1].setAnim(false);
            //reset vi tri ban
            this.transform.position = _Origin;
            _slowDown = 0;
            _Rob = null;
            //Quay bi
            pobState = PobState.ROTATION;

            isDrag = false;
            itemTrigger = false;
        }
    }



    /// <summary>
    /// Only items hit during SHOOT are grabbed, and only by the local pod or a bot. The remote copy
    /// otherwise learns of grabs through ITEM_TRIGGER.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {

        if (collision.CompareTag("Item"))
        {

            if (pobState == PobState.SHOOT && isMine)
            {
                //Nhac
                if (collision.GetComponent<ItemScript>().itemInfor.getType() == _trashType)
                {
                    SoundController.instance.playtriggerTrashClip();
                }
                else
                {
                    SoundController.instance.playtrigerGoldClip();
                }



                // The item is held from contact onward; resetPod later destroys or parks it.
                _Rob = collision.gameObject;

                //Animation va item
                GameObject ItemIsMoving = Instantiate(itemCollisionEF_Prefab, _Rob.transform.position, Quaternion.identity);
                Destroy(ItemIsMoving, 0.2f);


                //Send server kiem tra item va kiem tra queue item cuar nguoi khac

                Item item = new Item();
                item.setKey(_Rob.GetComponent<ItemScript>().itemInfor.getKey());

                string jsonData = JsonUtility.ToJson(item);
                if (isMine)
                {
                    Sfs2X.Entities.Data.ISFSObject sfsObject = Sfs2X.Entities.Data.SFSObject.NewFromJsonData(jsonData);
                    sfs.Send(new Sfs2X.Requests.ExtensionRequest("CMD_GOLDMINER_ACTION_ANCHOR_TOUCH_OBJECT", sfsObject, sfs.LastJoinedRoom));
                }

                // Destroying the collider right away prevents a second trigger on the same item
                // while it is carried.
                Destroy(_Rob.GetComponent<BoxCollider2D>());

                //anim anchor
                this.transform.GetComponentsInChildren<Anchor>()[0].setAnim(true);
                this.transform.GetComponentsInChildren<Anchor>()[1].setAnim(true);

                // Parenting makes the item follow the pod as it rewinds.
                collision.transform.parent = this.transform;
                _Rob.transform.position = this.transform.GetChild(0).position;

                _slowDown = _Rob.GetComponent<ItemScript>().itemInfor.mass;
                isDrag = true;
                isCollision = true;

                //Chi gui 1 lan
                Sfs2X.Entities.Data.ISFSObject triggerItem = new Sfs2X.Entities.Data.SFSObject();
                int id = _Rob.GetComponent<ItemScript>().itemInfor.getId();
                int sub_type = _Rob.GetComponent<ItemScript>().itemInfor.getSub_type();
                // Type-2 items are retagged by sub-type; unmatched sub-types keep the "Item" tag.
                if (_Rob.GetComponent<ItemScript>().itemInfor.getType() == _supportType)
                {
                    if (sub_type == _supportSubTypeBoom)
                    {
                        _Rob.transform.tag = "Boom";
                    }

                    if (sub_type == _supportSubTypePull)
                    {
                        _Rob.transform.tag = "Pull";
                    }

                    if (sub_type == _supportSubTypeTheft)
                    {
                        _Rob.transform.tag = "Theft";
                    }
                }

                if (isMine)
                {
                    // The item id and pod snapshot let the other client replay this grab in its
                    // ITEM_TRIGGER branch.
                    triggerItem.PutInt("ITEM_TRIGGER", id);

                    Pod pod = new Pod(this.transform.position.x, this.transform.position.y, _angle, isCollision);

                    triggerItem.PutUtfString("POD_DATA", JsonUtility.ToJson(pod));
                    sendObjectMessage(triggerItem);
                }



                // The pod rewinds immediately after any grab.
                pobState = PobState.REWIND;

            }
            else if (pobState == PobState.SHOOT && isBot)
            {
                _Rob = collision.gameObject;

                //Animation va item
                GameObject ItemIsMoving = Instantiate(itemCollisionEF_Prefab, _Rob.transform.position, Quaternion.identity);
                Destroy(ItemIsMoving, 0.2f);

                Item item = new Item();
                item.setKey(_Rob.GetComponent<ItemScript>().itemInfor.getKey());
                item.setBotAction(true);
                string jsonData = JsonUtility.ToJson(item);
                Sfs2X.Entities.Data.ISFSObject sfsObject = Sfs2X.Entities.Data.SFSObject.NewFromJsonData(jsonData);
                sfs.Send(new Sfs2X.Requests.ExtensionRequest("CMD_GOLDMINER_ACTION_ANCHOR_TOUCH_OBJECT", sfsObject, sfs.LastJoinedRoom));


                BoxCollider2D rob;
                rob = _Rob.GetComponent<BoxCollider2D>();
                //anim anchor
                this.transform.GetComponentsInChildren<Anchor>()[0].setAnim(true);
                this.transform.GetComponentsInChildren<Anchor>()[1].setAnim(true);

                collision.transform.parent = this.transform;
                _Rob.transform.position = this.transform.GetChild(0).position;

                _slowDown = _Rob.GetComponent<ItemScript>().itemInfor.mass;
                isDrag = true;
                isCollision = true;

                int sub_type = _Rob.GetComponent<ItemScript>().itemInfor.getSub_type();

                if (_Rob.GetComponent<ItemScript>().itemInfor.getType() == _supportType)
                {
                    if (sub_type == _supportSubTypeBoom)
                    {
                        _Rob.transform.tag = "Boom";
                    }

                    if (sub_type == _supportSubTypePull)
                    {
                        _Rob.transform.tag = "Pull";
                    }

                    if (sub_type == _supportSubTypeTheft)
                    {
                        _Rob.transform.tag = "Theft";
                    }
                }

                Destroy(rob);
                pobState = PobState.REWIND;
            }
        }
    }

    /// <summary>
    /// Each call adds 3, so 7 becomes 10 and repeated calls keep stacking until a rewind restores
    /// 7.
    /// </summary>
    public void OnX2Speed()
    {
        isX2 = true;
        _speed += 3;
        this.transform.GetComponentInChildren<enableX2Speed>().enableX2(true);

        if (!isMine)
        {
            // The remote copy also calls reflact on the effect.
            this.transform.GetComponentInChildren<enableX2Speed>().reflact();
        }
    }
    //Thiet lap lai game
    public void resetGame()
    {
        // Any held item is destroyed before the reset, so OnResetPod does not bring it back to the
        // origin.
        if (_Rob != null)
        {
            Destroy(_Rob);
        }

        OnResetPod();
        _speed = 7f;
        _angle = 0f;

        this.transform.GetComponentInChildren<enableX2Speed>().enableX2(false);
    }

    public void EndGame()
    {
    }

    /// <summary>
    /// True whenever the pod is out (SHOOT or REWIND), false only while swinging.
    /// </summary>
    public bool checkThrowBoom()
    {
        if (pobState == PodController.PobState.ROTATION)
            return false;
        return true;
    }

    public bool checkIsX2()
    {
        if (isX2)
            return true;
        return false;
    }
    public void setIsBot()
    {
        isBot = true;

    }

    public bool isRotation()
    {
        if (pobState.Equals(PodController.PobState.ROTATION))
            return true;
        return false;

    }

    private bool notInRoomOrRoomNotExist()
    {
        return !checkRoom();
    }

    /// <summary>
    /// Re-reads the manager and SmartFox instance on each call. It returns false with no
    /// connection, no joined room, in the lobby room, or when this user is not in the last joined
    /// room.
    /// </summary>
    private bool checkRoom()
    {
        if (basicSFSManager == null)
        {
            basicSFSManager = BasicSFSManager.getInstance(this.gameObject);
        }
        this.sfs = basicSFSManager.getSFS();
        if (sfs == null) return false;

        Room currentRoom = sfs.LastJoinedRoom;
        if (currentRoom == null) return false;

        if (currentRoom.Name == Constance.LOBBY_ROOM || !sfs.MySelf.IsJoinedInRoom(currentRoom)) return false;

        return true;
    }

}
