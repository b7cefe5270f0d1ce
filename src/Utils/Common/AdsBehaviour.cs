/*
 * Fetches a remote ad configuration at startup, saves the ad unit keys and screen flags in
 * PlayerPrefs, and then starts AdMob initialization. Start takes the current Unix time in seconds
 * and an MD5 checksum of the bundle id plus that time. When the device is reachable,
 * getConfiguration sends both values in headers with a blocking request. validateData reads the
 * response envelope, and only a result code of 0 with a positive data.state passes the nested
 * config on to configAds. The field ms is shared, so the request_time header carries the same
 * value that was hashed.
 */
using System;
using UnityEngine;
using Utils.Common;
using System.Net;
using System.IO;
using DefaultNamespace;
using WebSocketSharp;

namespace Utils.Common
{
    public class AdsBehaviour : MonoBehaviour
    {

        /// <summary>
        /// Unix time in whole seconds. It is set in Start and must be set before getConfiguration
        /// reads it for the request_time header.
        /// </summary>
        private int ms;
        /// <summary>
        /// Awake fills this only while it is still null, whereas getInstance always replaces it
        /// with the component on the object it is given.
        /// </summary>
        public static AdsBehaviour _adsBehaviour;
        /// <summary>
        /// The field is serialized, so a value set in the inspector replaces this default.
        /// </summary>
        [SerializeField] string api = "http://ads.example/api/v1/ads/";

        HttpWebResponse response;

        void Awake()
        {
            if (_adsBehaviour == null)
            {
                _adsBehaviour = this;
            }

            // This runs even when another instance already holds _adsBehaviour, so every copy
            // survives scene loads.
            DontDestroyOnLoad(this);
        }

        // Use this for initialization
        void Start()
        {
            // The cast to int drops the fractional seconds; for example, 1700000000.7 seconds
            // becomes 1700000000.
            ms = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
            Debug.Log("Milliseconds since the alleged birth of christ: " + ms);
            // The hash input is the bundle id followed directly by the decimal seconds, the same
            // number that is sent as request_time.
            string checksum = Constance.ConvertStringtoMD5(Constance.BundleId + ms);

            // When reachability reports NotReachable, no request is made, and nothing in this
            // class tries again later.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Error. Check internet connection!");
            }
            else
            {
                getConfiguration(checksum);
            }
        }

        /// <summary>
        /// Returns the component on the given object and adds one if there is none. In both cases
        /// the static field is overwritten with the result.
        /// </summary>
        public static AdsBehaviour getInstance(GameObject gameObject)
        {
            if (gameObject.GetComponent<AdsBehaviour>() == null)
            {
                _adsBehaviour = gameObject.AddComponent<AdsBehaviour>();
            }
            else
            {
                _adsBehaviour = gameObject.GetComponent<AdsBehaviour>();
            }
            return _adsBehaviour;
        }

        private void getConfiguration(string checksum)
        {
            string app_code = "YOUR_APP_CODE";
            Debug.Log("Device Info: " + ObjUtils.objToJson(Constance.GetDeviceInfo()));
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(api);
            request.PreAuthenticate = true;
            request.Headers.Add("app_code", app_code);
            request.Headers.Add("request_time", ms + "");
            request.Headers.Add("checksum", checksum);
            request.UserAgent = "Android";
            request.Accept = "application/json";

            // GetResponse blocks until the server answers. A WebException, which a non-success
            // HTTP status also raises, leaves response null, so the method ends without touching
            // any settings.
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException)
            {
                response = null;
            }
            if (response != null)
            {
                // The reader is disposed when the enclosing if block ends, after the body has been
                // read and the response closed.
                using var reader = new StreamReader(response.GetResponseStream());
                string data = reader.ReadToEnd();
                response.Close();

                validateData(data);
            }
        }

        /// <summary>
        /// A null envelope or a null result is ignored without logging. Only code 0 goes on to read
        /// data, and every other code just logs.
        /// </summary>
        private void validateData(string json)
        {
            Respond res = ObjUtils.objFromJson<Respond>(json);
            if (res != null)
            {
                if (res.result != null)
                {
                    switch (res.result.code)
                    {
                        case 0:
                            {
                                if (res.data != null)
                                {
                                    // A state of zero or less means ads are off: nothing is saved,
                                    // and AdMob is not initialized.
                                    if (res.data.state > 0)
                                    {
                                        Debug.Log("Ads ----- STATE: ON");

                                        // The config arrives as a JSON string inside data, so it
                                        // is parsed a second time into AdsConfig.
                                        AdsConfig config = ObjUtils.objFromJson<AdsConfig>(res.data.config);
                                        if (config != null)
                                        {
                                            configAds(config);
                                        }
                                    }
                                    else
                                    {
                                        Debug.Log("Ads ----- STATE: OFF");
                                    }
                                }
                                else
                                {
                                    Debug.Log("Ads ----- RESPONDS_DATA: NULL");
                                }
                            }
                            break;
                        case -1:
                            {
                                Debug.Log("Ads ----- SYSTEM_ERROR");
                            }
                            break;
                        case 2:
                            {
                                Debug.Log("Ads ----- AUTHEN_ERRROR");
                            }
                            break;
                        case 4:
                            {
                                Debug.Log("Ads ----- BAD_REQUEST");
                            }
                            break;
                        case 304:
                            {
                                Debug.Log("Ads ----- DATA_NOT_FOUND");
                            }
                            break;
                        case 305:
                            {
                                Debug.Log("Ads ----- DATA_INVALID");
                            }
                            break;
                        case 401:
                            {
                                Debug.Log("Ads ----- DEVICE_NOT_SUPPORT");
                            }
                            break;
                        default:
                            {
                                Debug.Log("Ads ----- UNKNOW ERROR");
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Unit ids 1, 2 and 3 map to the banner, interstitial and rewarded keys; other ids are
        /// ignored. An empty key keeps the value already stored, and a later entry with the same id
        /// overwrites an earlier one.
        /// </summary>
        private void configAds(AdsConfig adsConfig)
        {
            if (!adsConfig.admob_app_id.IsNullOrEmpty())
            {
                PlayerPrefs.SetString(Constance.ADMOB_APP_ID, adsConfig.admob_app_id);
            }

            int id = 0;

            var adUnits = adsConfig.ad_unit_id;
            var screens = adsConfig.ad_screen;

            if (adUnits.Count > 0)
            {

                for (int i = 0; i < adUnits.Count; i++)
                {
                    id = adUnits[i].id;
                    switch (id)
                    {
                        case 1:
                            if (!adUnits[i].key.IsNullOrEmpty())
                            {
                                PlayerPrefs.SetString(Constance.BANNER_UNIT, adUnits[i].key);
                            }
                            break;
                        case 2:
                            if (!adUnits[i].key.IsNullOrEmpty())
                            {
                                PlayerPrefs.SetString(Constance.INTERSTITIAL_UNIT, adUnits[i].key);
                            }
                            break;
                        case 3:
                            if (!adUnits[i].key.IsNullOrEmpty())
                            {
                                PlayerPrefs.SetString(Constance.REWARDED_UNIT, adUnits[i].key);
                            }
                            break;
                    }
                }
            }

            if (screens.Count > 0)
            {

                for (int i = 0; i < screens.Count; i++)
                {
                    // Only screen_id 1 is read, and entries for any other screen are skipped.
                    id = screens[i].screen_id;
                    if (id == 1)
                    {
                        if (screens[i].ads != null)
                        {
                            if (screens[i].ads.Count > 0)
                            {
                                for (int j = 0; j < screens[i].ads.Count; j++)
                                {
                                    id = screens[i].ads[j].ad_unit_id;
                                    switch (id)
                                    {
                                        case 1:
                                            // Each flag stores the ad_unit_id itself, so the
                                            // banner, interstitial and rewarded flags are saved as
                                            // 1, 2 and 3. An ad type missing from the list leaves
                                            // its earlier stored flag unchanged.
                                            PlayerPrefs.SetInt(Constance.BANNER_FLAG, screens[i].ads[j].ad_unit_id);
                                            break;
                                        case 2:
                                            PlayerPrefs.SetInt(Constance.INTERSTITIAL_FLAG, screens[i].ads[j].ad_unit_id);
                                            break;
                                        case 3:
                                            PlayerPrefs.SetInt(Constance.REWARDED_FLAG, screens[i].ads[j].ad_unit_id);
                                            break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // This is reached only on the state > 0 path, after every PlayerPrefs write above.
            GoogleMobileAdsScript.instance.initAdmob(true);
        }

        /// <summary>
        /// Passes false to showBanner on the shared GoogleMobileAdsScript instance.
        /// </summary>
        public void hideBanner()
        {
            GoogleMobileAdsScript.instance.showBanner(false);
        }

    }
}
