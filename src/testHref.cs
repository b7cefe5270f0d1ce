/*
 * Logs each link name clicked in this object's TextPic, adding the listener on enable and removing
 * it on disable.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

public class testHref :MonoBehaviour {

    public TextPic textPic;
    void Awake()
    {
       textPic = GetComponent<TextPic>();
    }
    void OnEnable()
    {
        textPic.onHrefClick.AddListener(OnHrefClick);
    }

    void OnDisable()
    {
        textPic.onHrefClick.RemoveListener(OnHrefClick);
    }

    void OnHrefClick(string hrefName)
    {
        Debug.Log("Click on the " + hrefName);
    }
	
}
