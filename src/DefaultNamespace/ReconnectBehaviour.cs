/*
 * Picks one of three answers on construction: with no network, onNoInternet a frame later; with a
 * client already logged in, the lost-connection flag is cleared and joinLobbyRoom called;
 * otherwise connect runs the full login chain with the listener's callbacks. The object keeps no
 * state.
 */
using System.Collections;
using UnityEngine;

namespace DefaultNamespace
{
    public class ReconnectBehaviour
    {
        public ReconnectBehaviour(GameObject gameObject, ConnectServerListener listener)
        {
            BasicSFSManager manager = BasicSFSManager.getInstance(gameObject);
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                manager.StartCoroutine(noInternet(listener));
            }
            else if (manager.isOk())
            {
                manager.setIsProcess(false);
                listener.joinLobbyRoom();
            }
            else
            {
                manager.connect(listener.OnConnectSuccess, listener.OnLoginAgain, listener.OnError);
            }
        }

        // answers on the next frame, as a connection attempt would, after the caller has shown its loading
        private IEnumerator noInternet(ConnectServerListener listener)
        {
            yield return null;
            listener.onNoInternet();
        }
    }
}
