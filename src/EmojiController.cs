/*
 * Sends and shows emoji reactions between the two players over SmartFoxServer. A button handler
 * broadcasts the emoji name as a public room message and spawns that emoji at the local player's
 * anchor. OnPublicMessage, fed by ProcessEvents in Update, spawns the same emoji at the opponent's
 * anchor when another user sent it. Update also moves both anchors to alternate positions while
 * the game is over, using P1 and P2 saved in Start to switch back. Every spawned emoji faces a
 * random way and is destroyed after timeDestroy seconds.
 */
using UnityEngine;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;

public class EmojiController : MonoBehaviour
{
    public Transform Player1EmojiPos;
    public Transform Player2EmojiPos;
    public Transform Player1EmojiPos2;
    public Transform Player2EmojiPos2;
    /// <summary>
    /// P1 and P2 are overwritten in Start with the inspector values of Player1EmojiPos and
    /// Player2EmojiPos, so they keep the original anchors for restoring.
    /// </summary>
    public Transform P1;
    public Transform P2;

    SmartFox sfs;
    public GameObject emojiSad;
    public GameObject emojiHappy;
    public GameObject emojiCry;
    public GameObject emojiAngry;
    /// <summary>
    /// Lifetime in seconds of every spawned emoji.
    /// </summary>
    float timeDestroy = 2;
    private DefaultNamespace.BasicSFSManager basicSFSManager;

    // Start is called before the first frame update
    void Start()
    {
         // Start must run before any button press, because the handlers send through sfs.
         basicSFSManager = DefaultNamespace.BasicSFSManager.getInstance(this.gameObject);
        sfs = basicSFSManager.getSFS();
        sfs.AddEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        P1 = Player1EmojiPos;
        P2 = Player2EmojiPos;

    }

    void OnDestroy()
    {
        if (sfs != null)
        {
            sfs.RemoveEventListener(SFSEvent.PUBLIC_MESSAGE, OnPublicMessage);
        }
    }

    // Update is called once per frame
    void Update()
    {

        // While the client queues events, OnPublicMessage fires only from this call on the main
        // thread, which lets it instantiate objects.
        if (sfs != null)
        {
            sfs.ProcessEvents();
        }
        // This check runs every frame, so the anchors follow the end-game flag both ways; emojis
        // already on screen stay where they spawned.
        if (GamePlayController.Instance.isEndgame)
        {
            Player1EmojiPos = Player1EmojiPos2;
            Player2EmojiPos = Player2EmojiPos2;
        }
        else
        {
            Player1EmojiPos = P1;
            Player2EmojiPos = P2;

        }

    }
    void OnPublicMessage(BaseEvent e)
    {

        //check if it is me
        User sender = (User)e.Params["sender"];
        string message = (string)e.Params["message"];
        // Own messages are skipped because the click handler already spawned that emoji locally,
        // which avoids showing it twice.
        if (!sender.IsItMe)
        {
            // Only these four exact strings spawn anything; any other public message is ignored.
            switch (message)
            {
                case "Emoji_Sad":
                    GameObject clone;
                    clone = Instantiate(emojiSad, Player2EmojiPos.position, Quaternion.identity);
                    // The int overload of Random.Range excludes its upper bound, so this gives 0
                    // or 1 with equal chance. A 0 keeps the identity facing, and a 1 turns the
                    // clone to point left.
                    if (Random.Range(0, 2) == 0)
                    {
                        clone.transform.right = new Vector3(1, 0, 0);
                    }
                    else
                    {
                        clone.transform.right = new Vector3(-1, 0, 0);
                    }
                    Destroy(clone, timeDestroy);
                    break;
                case "Emoji_Angry":
                    GameObject clone2;
                    clone2 = Instantiate(emojiAngry, Player2EmojiPos.position, Quaternion.identity);
                    if (Random.Range(0, 2) == 0)
                    {
                        clone2.transform.right = new Vector3(1, 0, 0);
                    }
                    else
                    {
                        clone2.transform.right = new Vector3(-1, 0, 0);
                    }
                    Destroy(clone2, timeDestroy);
                    break;
                case "Emoji_Happy":
                    GameObject clone3;
                    clone3 = Instantiate(emojiHappy, Player2EmojiPos.position, Quaternion.identity);
                    if (Random.Range(0, 2) == 0)
                    {
                        clone3.transform.right = new Vector3(1, 0, 0);
                    }
                    else
                    {
                        clone3.transform.right = new Vector3(-1, 0, 0);
                    }
                    Destroy(clone3, timeDestroy);
                    break;
                case "Emoji_Cry":
                    GameObject clone4;
                    clone4 = Instantiate(emojiCry, Player2EmojiPos.position, Quaternion.identity);
                    if (Random.Range(0, 2) == 0)
                    {
                        clone4.transform.right = new Vector3(1, 0, 0);
                    }
                    else
                    {
                        clone4.transform.right = new Vector3(-1, 0, 0);
                    }
                    Destroy(clone4, timeDestroy);
                    break;

            }
        }
    }
    public void OnSadButtonClick()
    {
        // The message text must match a case in OnPublicMessage exactly, or the opponent sees
        // nothing.
        sfs.Send(new PublicMessageRequest("Emoji_Sad"));
        GameObject clone;
        clone = Instantiate(emojiSad, Player1EmojiPos.position, Quaternion.identity);
        if (Random.Range(0, 2) == 0)
        {
            clone.transform.right = new Vector3(1, 0, 0);
        }
        else
        {
            clone.transform.right = new Vector3(-1, 0, 0);
        }
        Destroy(clone, timeDestroy);
    }
    public void OnHappyButtonClick()
    {
        sfs.Send(new PublicMessageRequest("Emoji_Happy"));
        GameObject clone;
        clone = Instantiate(emojiHappy, Player1EmojiPos.position, Quaternion.identity);
        if (Random.Range(0, 2) == 0)
        {
            clone.transform.right = new Vector3(1, 0, 0);
        }
        else
        {
            clone.transform.right = new Vector3(-1, 0, 0);
        }
        Destroy(clone, timeDestroy);
    }
    public void OnCryButtonClick()
    {
        sfs.Send(new PublicMessageRequest("Emoji_Cry"));
        GameObject clone;
        clone = Instantiate(emojiCry, Player1EmojiPos.position, Quaternion.identity);
        if (Random.Range(0, 2) == 0)
        {
            clone.transform.right = new Vector3(1, 0, 0);
        }
        else
        {
            clone.transform.right = new Vector3(-1, 0, 0);
        }
        Destroy(clone, timeDestroy);
    }
    public void OnAngryButtonClick()
    {
        // Same pattern as the other buttons: broadcast first, then spawn at Player1EmojiPos, which
        // Update may have switched to the end-game anchor.
        sfs.Send(new PublicMessageRequest("Emoji_Angry"));
        GameObject clone;
        clone = Instantiate(emojiAngry, Player1EmojiPos.position, Quaternion.identity);
        if (Random.Range(0, 2) == 0)
        {
            clone.transform.right = new Vector3(1, 0, 0);
        }
        else
        {
            clone.transform.right = new Vector3(-1, 0, 0);
        }
        Destroy(clone, timeDestroy);
    }
}
