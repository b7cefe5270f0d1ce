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
                listener.onNoInternet();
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
    }
}
