/*
 * Declares six parameterless void callbacks that every implementing class must define; none of
 * them passes any data.
 */
using UnityEngine;

namespace DefaultNamespace
{
    public interface ConnectServerListener
    {
        void OnConnectSuccess();

        void OnLoginAgain();

        void onNoInternet();

        void OnError();

        void joinLobbyRoom();

        void softDisconnect();
    }
}
