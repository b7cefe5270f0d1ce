/*
 * Plays game sound effects as one-shots through a single persistent AudioSource. Start sets the
 * volume from the SOUND_FX preference. A copy created by a later scene load passes that volume to
 * the existing instance and destroys itself, so one instance survives across scenes.
 */
using Utils.Common;
using UnityEngine;

public class SoundController : MonoBehaviour
{

    public static SoundController instance;

    /// <summary>
    /// The AudioSource on this GameObject; every play method goes through it.
    /// </summary>
    private AudioSource audioSource;

    public AudioClip boom;
    public AudioClip triggerTrash;
    public AudioClip triggerGold;
    public AudioClip addScore;
    public AudioClip pulledWeightItem;
    public AudioClip letgo;
    public AudioClip noticeWin;
    public AudioClip noticeLost;
    public AudioClip useSupportItem;
    public AudioClip throwAnchor;
    public AudioClip timeCountDown;
    public AudioClip okeClip;
    public AudioClip backgroundClip;
    public AudioClip shootClip;
    void Start()
    {

        audioSource = GetComponent<AudioSource>();
        // Only stored values 1 and 0 change the volume. A missing key or any other value leaves
        // the AudioSource's own volume.
        if (PlayerPrefs.HasKey(Constance.SOUND_FX))
        {
            int sound = PlayerPrefs.GetInt(Constance.SOUND_FX);
            if(sound==1)
            {
                audioSource.volume = 1;
            } else
            if (sound == 0)
            {
                audioSource.volume = 0;
            }
        }
        // A newer copy pushes its freshly read volume onto the surviving instance before
        // destroying itself. This is how a changed preference reaches the persistent player.
        if (instance!=null)
        {
            instance.audioSource.volume = audioSource.volume;
            Destroy(gameObject);
            return;
        }
        instance = this;
        // Keeps the first instance alive across scene loads, so instance stays valid for later
        // scenes.
        DontDestroyOnLoad(gameObject);

    }

    void Update()
    {

    }
    /// <summary>
    /// PlayOneShot lets clips overlap instead of cutting off one another.
    /// </summary>
    public void playBoomClip()
    {
        audioSource.PlayOneShot(boom);
    }

    public void playtriggerTrashClip()
    {
        audioSource.PlayOneShot(triggerTrash);
    }

    public void playtrigerGoldClip()
    {
        audioSource.PlayOneShot(triggerGold);
    }

    public void playAddScoreClip()
    {
        audioSource.PlayOneShot(addScore);
    }

    public void playPulledWeightItem()
    {
        audioSource.PlayOneShot(pulledWeightItem);
    }

    public void playReadyClip()
    {
        audioSource.PlayOneShot(letgo);
    }

    public void playUseSupportItem()
    {
        audioSource.PlayOneShot(useSupportItem);
    }

    public void playNoticeWin()
    {
        audioSource.PlayOneShot(noticeWin);
    }

    public void playNoticeLost()
    {
        audioSource.PlayOneShot(noticeLost);
    }

    public void playThrowAnchor()
    {
        audioSource.PlayOneShot(throwAnchor);
    }

    public void playTimeCountDown()
    {
        audioSource.PlayOneShot(timeCountDown);
    }

    public void playOkeClip()
    {
        audioSource.PlayOneShot(okeClip);
    }

    public void stopBackgroundClip()
    {
    }

    public void playBackgroundClip()
    {
        // The background clip also goes through PlayOneShot, so it plays once and does not loop.
        audioSource.PlayOneShot(backgroundClip);
    }
    public void playShootClip()
    {
        audioSource.PlayOneShot(shootClip);
    }



}
