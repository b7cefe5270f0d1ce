/*
 * Shows the update dialog when any store config's versionNumber exceeds CURRENT_VERSION_NUMBER,
 * wiring its button to open the app's store page; otherwise tells the listener no update is
 * needed. The first newer config stops the loop, and then the listener is not called.
 */
using System.Collections.Generic;
using DefaultNamespace;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utils.Common;

public class ForceUpdate : MonoBehaviour
{
    [SerializeField] private GameObject dialog;
    [SerializeField] private Button btnUpdate;

    public void setData(List<StoreConfig> storeConfigs, StoreUpdateListener listener)
    {
        foreach (StoreConfig config in storeConfigs)
        {
            if (config.versionNumber > Constance.CURRENT_VERSION_NUMBER)
            {
                // Cleared first so repeated calls leave one listener.
                btnUpdate.onClick.RemoveAllListeners();
                btnUpdate.onClick.AddListener(() => Singleton<AppstoreHandler>.Instance.openAppInStore(Constance.BundleId));
                dialog.SetActive(true);
                return;
            }
        }
        listener.doNotRequireUpdate();
    }
}
