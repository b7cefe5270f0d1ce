// Stand-in for the mobile ads plug-in: records what the game asks for and shows no ads.
using UnityEngine;

public class GoogleMobileAdsScript : MonoBehaviour
{
    static GoogleMobileAdsScript current;
    public bool? admob, banner;
    public int interstitials;

    public static GoogleMobileAdsScript instance
    {
        get
        {
            if (!current)
            {
                GameObject go = new GameObject("GoogleMobileAds");
                DontDestroyOnLoad(go);
                current = go.AddComponent<GoogleMobileAdsScript>();
            }
            return current;
        }
    }

    public void initAdmob(bool value) { admob = value; }

    public void showBanner(bool show) { banner = show; }

    public void showInterstitial() { interstitials++; }
}
