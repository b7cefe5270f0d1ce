/*
 * Keeps one KeepAlive object across scene loads and, while its manager's client is connected and
 * logged in, sends a KEEP_ALIVE extension request to the lobby room every TIME_KEEP_ALIVE seconds.
 * A duplicate created by a later scene destroys itself in Awake. Nothing is sent until getBSFS
 * hands over a manager, and a period of zero or less, including an unset pref, turns sending off.
 */
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using Utils.Common;

namespace DefaultNamespace
{
    public class KeepAlive : MonoBehaviour
    {
        public static KeepAlive instance;
        private BasicSFSManager _basicSfsManager;
        private float time;

        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = this;
            // DontDestroyOnLoad only keeps root objects, so it is detached first.
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
        }

        public void getBSFS(BasicSFSManager basicSfsManager)
        {
            _basicSfsManager = basicSfsManager;
        }

        void Update()
        {
            // "is null": the client is shared, so a manager whose scene is gone still serves
            if (_basicSfsManager is null || !_basicSfsManager.isOk())
                return;
            float period = PlayerPrefs.GetFloat(Constance.TIME_KEEP_ALIVE);
            // Time counts only while connected; with a period of 2, the request goes once 2
            // seconds have built up and the count restarts at 0.
            time += Time.deltaTime;
            if (period <= 0 || time < period)
                return;
            time = 0;
            SmartFox sfs = _basicSfsManager.getSFS();
            sfs.Send(new ExtensionRequest(Constance.KEEP_ALIVE, new SFSObject(), sfs.GetRoomByName(Constance.LOBBY_ROOM)));
        }
    }
}
