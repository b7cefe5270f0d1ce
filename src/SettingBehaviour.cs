/*
 * Drives a settings dialog with three on/off switches for music, sound and notifications. On Start
 * it loads those switches from PlayerPrefs into the toggles and labels. Every frame afterwards it
 * copies the toggle states back into the labels and into PlayerPrefs, so a change is stored
 * without a save step. The done button only plays the hide animation. The logout button hides the
 * ad banner, clears every stored preference, tells the home screen to log out and loads the
 * "Authent Scene".
 */
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;

public class SettingBehaviour : MonoBehaviour
{
    [SerializeField]
    RectTransform Root;
    [SerializeField] 
    Button btnDone;
    [SerializeField]
    Button btnLogout;
    [SerializeField]
    Text clientVersion;
    [SerializeField] 
    Text musicText;
    [SerializeField]
    Text soundText;
    [SerializeField]
    Text notifyText;
    [SerializeField] 
    Toggle tgMusic;
    [SerializeField]
    Toggle tgSoundFx;
    [SerializeField]
    Toggle tgNotify;
    [SerializeField] 
    Animator dialogController;

    private bool music;
    private bool soundFx;
    private bool receiveNotify;

    void Start()
    {
        clientVersion.text = string.Format("Version: <color=#F5D203>{0}</color>",Constance.CURRENT_VERSION);
        btnDone.onClick.AddListener(() =>
        {
            ShowDialog(false);
        });
        btnLogout.onClick.AddListener((() =>
        {
            GoogleMobileAdsScript.instance.showBanner(false);
            // DeleteAll clears every key, not just these three switches, so after logout the
            // switches read back as on through the defaults in checkSettings.
            PlayerPrefs.DeleteAll();
            HomeBehaviourScript.instance.sendLogout();
            Constance.LoadSceneAsyn("Authent Scene");
        }));
        // This loads the stored switches into the toggles before the first Update; otherwise
        // Update would write the toggles' scene defaults over the stored values.
        checkSettings();
    }

    /// <summary>
    /// Stores each toggle as 1 or 0 under its key; since Update calls it every frame, it writes
    /// even when nothing changed.
    /// </summary>
    private void saveSetting()
    {
        if (tgMusic.isOn)
        {
            PlayerPrefs.SetInt(Constance.MUSIC,1);
            
        }
        else
        {
            PlayerPrefs.SetInt(Constance.MUSIC,0);
        }

        if (tgSoundFx.isOn)
        {
            PlayerPrefs.SetInt(Constance.SOUND_FX,1);
        }
        else
        {
            PlayerPrefs.SetInt(Constance.SOUND_FX,0);
        }

        if (tgNotify.isOn)
        {
            PlayerPrefs.SetInt(Constance.RECEIVE_NOTIFY,1);
        }
        else
        {
            PlayerPrefs.SetInt(Constance.RECEIVE_NOTIFY,0);
        }
    }

    private void checkSettings()
    {
        // A missing key defaults to 1, so a fresh install or a cleared store shows all three
        // switches on; any positive stored value counts as on.
        int musicPref = PlayerPrefs.GetInt(Constance.MUSIC, 1);
        int soundFxPref = PlayerPrefs.GetInt(Constance.SOUND_FX, 1);
        int notifyPref = PlayerPrefs.GetInt(Constance.RECEIVE_NOTIFY, 1);
        if (musicPref > 0)
        {
            musicText.text = Constance.ON;
            tgMusic.isOn = true;
        }
        else
        {
            musicText.text = Constance.OFF;
            tgMusic.isOn = false;
        }
        if (soundFxPref > 0)
        {
            soundText.text = Constance.ON;
            tgSoundFx.isOn = true;
        }
        else
        {
            soundText.text = Constance.OFF;
            tgSoundFx.isOn = false;
        }
        if (notifyPref > 0)
        {
            notifyText.text = Constance.ON;
            tgNotify.isOn = true;
        }
        else
        {
            notifyText.text = Constance.OFF;
            tgNotify.isOn = false;
        }
        
    }

    /// <summary>
    /// Only refreshes the three labels from the current toggle states and touches no stored values.
    /// </summary>
    void setFlag()
    {
        if (tgMusic.isOn)
        {
            musicText.text = Constance.ON;
        }
        else
        {
            musicText.text = Constance.OFF;
        }

        if (tgSoundFx.isOn)
        {
            soundText.text = Constance.ON;
        }
        else
        {
            soundText.text = Constance.OFF;
        }

        if (tgNotify.isOn)
        {
            notifyText.text = Constance.ON;
        }
        else
        {
            notifyText.text = Constance.OFF;
        }
    }

    /// <summary>
    /// Chooses between the two animator states; hiding changes nothing else, so the toggles keep
    /// their values for the next show.
    /// </summary>
    public void ShowDialog(bool show)
    {
        if (show)
        {
            dialogController.Play(Constance.SHOW_DIALOG);
        }
        else
        {
            dialogController.Play(Constance.HIDE_DIALOG);
        }
    }

    private void Update()
    {
        setFlag();
        saveSetting();
    }
}
