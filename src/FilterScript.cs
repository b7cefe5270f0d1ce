/*
 * Runs the gender filter dialog for matchmaking. Start fills the gender dropdown with All, Male
 * and Female. The OK button hides the dialog and stores the selected index in PlayerPrefs under
 * TYPE_FILTER, which the home Play button reads as its filter type. initNationalList can fill a
 * country dropdown with flag sprites loaded from Resources.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model.RESP;
using Utils.Common;
using UnityEngine.SceneManagement;
using DefaultNamespace;

public class FilterScript : MonoBehaviour
{
    [SerializeField] private Dropdown dropGender;
    [SerializeField] private Button btnOk;
    [SerializeField] private GameObject Root;
    [SerializeField] private Animator dialogFilter;
    public List<string> GenderList = new List<string>();
    public List<string> NationalsList = new List<string>();
    [Tooltip("The drop down box to populate with flags")]
    public Dropdown dropCountry;

    [Tooltip("The flags of the languages that our game supports")]
    public Sprite[] flags;
    /// <summary>
    /// Index of the selected gender option. It is updated on every dropdown change and again when
    /// OK is pressed.
    /// </summary>
    public int tempGender= 0;
    void Start()
    {

        // Both dropdowns are cleared first, so the options added afterwards are the only ones
        // shown.
        dropCountry.ClearOptions();
        dropGender.ClearOptions();
        initListGender();
        btnOk.onClick.AddListener(() => {
            ShowFilter(false);
            tempGender = dropGender.value;
            // The saved value is the option index in the order initListGender adds them: 0 All, 1
            // Male, 2 Female.
            PlayerPrefs.SetInt(Constance.TYPE_FILTER, tempGender);
        });
    }

    public void ShowFilter(bool isShow)
    {
        if (isShow)
        {
            dialogFilter.Play(Constance.SHOW_DIALOG);
            // Returning here keeps the hide animation from playing right after the show animation.
            return;

        }
        dialogFilter.Play(Constance.HIDE_DIALOG);

    }
    public void initListGender()
    {
        GenderList.Add("All");
        GenderList.Add("Male");
        GenderList.Add("Female");
        
        dropGender.AddOptions(GenderList);
        dropGender.onValueChanged.AddListener(delegate {
             tempGender = dropGender.value;
            Debug.Log("Select Gender: " + GenderList[dropGender.value]);

        });
    }

    public void initNationalList()
    {
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        flags = Resources.LoadAll<Sprite>(Constance.NATIONAL_FOLDER);
        foreach (Sprite sprite in flags)
        {
            string fileName = sprite.name.Replace(".png", "");
            // The UNKNOWN sprite becomes the ALL option. Each name goes both into NationalsList
            // and into a dropdown option paired with its flag sprite.
            if (fileName.Equals("UNKNOWN"))
            {
                fileName = "ALL";
            }
            NationalsList.Add(fileName);
            Dropdown.OptionData op = new Dropdown.OptionData(fileName, sprite);
            options.Add(op);
        }
        Debug.Log("National: " + ObjUtils.objToJson(NationalsList));
        dropCountry.AddOptions(options);
    }

    void Update()
    {
        
    }
}
