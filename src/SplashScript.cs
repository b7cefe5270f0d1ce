/*
 * Starts the game from a splash screen. Awake reads a stored test flag, and Start either goes
 * straight to the "Authent Scene" or, when the flag is 1, shows a test panel. The panel fills a
 * dropdown with four server choices and shows an address field only for the last choice. On
 * connect it stores the choice, and any custom address, in PlayerPrefs before loading the same
 * scene. The dropdown starts at the last stored choice.
 */
using System.Collections.Generic;
using DefaultNamespace;
using Sfs2X;
using ToastPlugin;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;
using Debug = UnityEngine.Debug;
using WebSocketSharp;

public class SplashScript : MonoBehaviour
{
    [SerializeField]
    private KeepAlive _keepAlive;

    private BasicSFSManager _basicSfsManager;
    private SmartFox _fox;
    private DeviceInfo _deviceInfo;
    private LoadingBarScript loading;
    [SerializeField]
    private LocationService _locationService;
    private float _lat;
    private float _lng;
    [SerializeField]
    private Dropdown _dropdownServer;
    [SerializeField] 
    private Button btnConnect;

    [SerializeField] 
    private InputField inputIpAddress;

    /// <summary>
    /// Index 3 is the custom address entry that the listeners below test for.
    /// </summary>
    List<string> server = new List<string>() {"CMC server", "Local Server", "Garrotor", "Custom Address"};
    private int positionSelect;
    

    bool test = true;
    private int test_flag = -1;
    
    private void PopulateList()
    {
        _dropdownServer.AddOptions(server);
        _dropdownServer.onValueChanged.AddListener((arg0 =>
        {
            positionSelect = arg0;
            Debug.Log("Select Server: "+ server[positionSelect]);
            if (arg0==3)
            {
                inputIpAddress.gameObject.SetActive(true);
            }
            else
            {
                inputIpAddress.gameObject.SetActive(false);
            }
        }));
        btnConnect.onClick.AddListener(() =>
        {
             
             if (positionSelect==3)
             {
                 // An empty field stops here with a toast, so no key is stored and no scene loads.
                 if (string.IsNullOrEmpty(inputIpAddress.text))
                 {
                     ToastHelper.ShowToast("IP Address must not null!",false);
                     return;
                 }
                 PlayerPrefs.SetString(Constance.IP_ADDRESS,inputIpAddress.text);
                 PlayerPrefs.SetInt(Constance.POS_HOST,positionSelect);
                 initConnectionToServer(positionSelect);
             }
             else
             {
                 PlayerPrefs.SetInt(Constance.POS_HOST,positionSelect);
                 initConnectionToServer(positionSelect);
             }
            
        });
        // Setting value after the listener is added fires onValueChanged only when the value
        // differs, which updates positionSelect and the field; a stored 0 leaves positionSelect at
        // its default 0.
        _dropdownServer.value = PlayerPrefs.GetInt(Constance.POS_HOST, 0);
    }

    public void initConnectionToServer(int positionInList)
    {
        Constance.LoadSceneAsyn("Authent Scene");
    }
    private void Awake()
    {
        Application.targetFrameRate = 60;
        // Reading the flag in Awake means it is known before Start picks a path; a missing key
        // gives 0, the normal path.
        test_flag = PlayerPrefs.GetInt(Constance.TEST_FLAG, 0);
    }

    // Start is called before the first frame update
    void Start()
    {
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        _deviceInfo = Constance.GetDeviceInfo();
        Debug.Log("Begin init");
        if (test_flag == 1)
        {
            // testObject is a public field assigned in the scene; both branches need it set.
            testObject.SetActive(true);
            PopulateList();
        }
        else
        {
            testObject.SetActive(false);
            initConnectionToServer(0);
        }
    }


    // Update is called once per frame
    void Update()
    {

    }

    public GameObject testObject;
}
