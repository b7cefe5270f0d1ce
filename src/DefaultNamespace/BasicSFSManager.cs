/*
 * Wraps one static SmartFox client shared by every BasicSFSManager component: Update on any of
 * them pumps its event queue, and connect chains connect, login with the stored session and
 * joining the lobby, reporting through three callbacks. A lost connection reaches the registered
 * listener once, until setIsProcess(false) clears the flag. getInstance reuses a component already
 * on the object. Because client, listener and flag are static, a manager destroyed with its scene
 * leaves them to the next one.
 */
using System;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Requests;
using UnityEngine;
using Utils.Common;

namespace DefaultNamespace
{
    public class BasicSFSManager : MonoBehaviour
    {
        private const int PORT = 9933;
        private static SmartFox sfs = new SmartFox();
        private static ConnectServerListener listener;
        /// <summary>
        /// Set on the first reported loss so later losses are ignored until setIsProcess(false).
        /// </summary>
        private static bool isProcess;

        public static BasicSFSManager getInstance(GameObject gameObject)
        {
            BasicSFSManager manager = gameObject.GetComponent<BasicSFSManager>();
            if (manager == null)
            {
                manager = gameObject.AddComponent<BasicSFSManager>();
            }
            return manager;
        }

        public SmartFox getSFS()
        {
            return sfs;
        }

        void Update()
        {
            // Callbacks registered by connect fire as this pumps the queue, so they need an active
            // manager.
            sfs.ProcessEvents();
        }

        public void reInit()
        {
            // Removes every listener, including ones other screens added, then restores the
            // lost-connection handler, so repeated connects do not stack handlers.
            sfs.RemoveAllEventListeners();
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, onConnectionLost);
        }

        public void setConnectListener(ConnectServerListener connectListener)
        {
            listener = connectListener;
        }

        public void setIsProcess(bool process)
        {
            isProcess = process;
        }

        public bool isOk()
        {
            return sfs.IsConnected && sfs.MySelf != null;
        }

        public void disconnected()
        {
            // our own disconnect is no lost connection
            listener = null;
            // The listener is null by now, so the CONNECTION_LOST this may raise is ignored.
            if (sfs.IsConnected)
            {
                sfs.Disconnect();
            }
        }

        private void onConnectionLost(BaseEvent evt)
        {
            if (isProcess || listener == null)
                return;
            isProcess = true;
            // Unreachable network gives onNoInternet; any other loss gives softDisconnect.
            if (Application.internetReachability == NetworkReachability.NotReachable)
                listener.onNoInternet();
            else
                listener.softDisconnect();
        }

        // connects to the server chosen on the splash panel, logs in with the stored session, joins the lobby
        public void connect(Action onJoined, Action onLoginAgain, Action onError)
        {
            string session = PlayerPrefs.GetString(Constance.USER_SESSION);
            if (string.IsNullOrEmpty(session))
            {
                // Without a stored session only onLoginAgain runs and the connection is left as it
                // is.
                onLoginAgain();
                return;
            }
            reInit();
            sfs.AddEventListener(SFSEvent.CONNECTION, evt =>
            {
                if ((bool)evt.Params["success"])
                    sfs.Send(new LoginRequest(session, "", Constance.ZONE));
                else
                    onError();
            });
            sfs.AddEventListener(SFSEvent.LOGIN, evt => sfs.Send(new JoinRoomRequest(Constance.LOBBY_ROOM)));
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, evt => onLoginAgain());
            sfs.AddEventListener(SFSEvent.ROOM_JOIN_ERROR, evt => onError());
            sfs.AddEventListener(SFSEvent.ROOM_JOIN, evt =>
            {
                // Joins to rooms other than the lobby do not count as success.
                if (((Room)evt.Params["room"]).Name == Constance.LOBBY_ROOM)
                    onJoined();
            });
            // Already connected: no CONNECTION event will come, so login is sent directly.
            if (sfs.IsConnected)
            {
                sfs.Send(new LoginRequest(session, "", Constance.ZONE));
                return;
            }
            // POS_HOST 3 selects the typed IP address; any other value, including 0 when unset,
            // uses URL_HOST.
            string host = PlayerPrefs.GetInt(Constance.POS_HOST) == 3
                ? PlayerPrefs.GetString(Constance.IP_ADDRESS)
                : PlayerPrefs.GetString(Constance.URL_HOST);
            sfs.Connect(host, PORT);
        }
    }
}
