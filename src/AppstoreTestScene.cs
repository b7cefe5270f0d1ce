/*
 * Handles a test button that opens the app's store page on devices; in the editor it only logs a
 * message.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppstoreTestScene : MonoBehaviour
{
    public string m_appID_IOS = "YOUR_IOS_APP_ID";//fill in your AppID here. IOS only.
    public string m_appID_Android = "YOUR_ANDROID_PACKAGE_NAME";//Android Package name

    public void OnButtonClick(string buttonName)
    {
        // Button names other than ViewApp are ignored.
        if (buttonName == "ViewApp")
        {
            if (!Application.isEditor)
            {
                Singleton<AppstoreHandler>.Instance.openAppInStore(Application.platform == RuntimePlatform.IPhonePlayer ? m_appID_IOS : m_appID_Android);
            } else
            {
                Debug.Log("AppstoreTestScene:: Cannot view app in Editor.");
            }
        }
    }
}
