/*
 * Drives the connection-lost dialog for the server link. Once setSFS registers it as the connect
 * listener, it receives callbacks from BasicSFSManager and switches between a reconnect prompt
 * (option_1), a restart-required message (option_2) and a loading indicator. The connect button
 * starts a ReconnectBehaviour and shows the loading indicator. OnError waits eight seconds and
 * then shows the restart message unless hideAll cleared notResponse in the meantime. setSFS must
 * run before OnConnectSuccess or hideAll, because both use the stored manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DefaultNamespace;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils.Common;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class ReconnectBehaviourScript : MonoBehaviour, ConnectServerListener
{
   public GameObject option_1;
   public GameObject option_2;
   public GameObject Loading;
   public GameObject connectionDialog;
   public Text content;
   public Button btnExit;
   public Button btnConnect;
   public Button btnQuit;
   private BasicSFSManager _sfsManager;
   public void showConnectionLost()
   {
      option_1.SetActive(true);
      option_2.SetActive(false);
      content.text = "Disconnected to server. \n You want to reconnect?";
      connectionDialog.SetActive(true);
   }
   public void showDisconnect()
   {
      option_1.SetActive(false);
      option_2.SetActive(true);
      content.text = "Can not connect to server.\nPlease restart the game!";
      if (!connectionDialog.activeSelf)
      {
         connectionDialog.SetActive(true);
      }
   }
   // Use this for initialization
   void Start()
   {
      btnExit.onClick.AddListener(()=>{
         Application.Quit(0);
      });
      btnQuit.onClick.AddListener(()=>{
         Application.Quit(0);
      });
      btnConnect.onClick.AddListener(()=>{
         // The new ReconnectBehaviour is not kept here; it is given this game object and this
         // script as its callback target.
         new ReconnectBehaviour(this.gameObject, this);
         connectionDialog.SetActive(false);
         if (!Loading.activeSelf)
         {
            Loading.SetActive(true);
         }
      });
   }

   public void OnConnectSuccess()
   {
      // Clears the manager's process flag before switching to the Home scene.
      _sfsManager.setIsProcess(false);
      Loading.SetActive(false);
      connectionDialog.SetActive(false);
      
      Constance.LoadSceneAsyn("Home");
   }
   public void OnLoginAgain()
   {
      ToastPlugin.ToastHelper.ShowToast("There is an error in obtaining user information. Please login again to continue!",false);
      Constance.LoadSceneAsyn("Authent Scene");
   }
   public void joinLobbyRoom()
   {
      Constance.LoadSceneAsyn("Home");
   }
   public void setSFS(BasicSFSManager basicSfsManager)
   {
      _sfsManager = basicSfsManager;
      basicSfsManager.setConnectListener(this);
   }

   public void onNoInternet()
   {
      showConnectionLost();
   }
   /// <summary>
   /// OnError sets this flag and only hideAll clears it; checkShowError reads it after its delay.
   /// </summary>
   bool notResponse = false;
   public void OnError()
   {
      notResponse = true;
      Loading.SetActive(true);
      
      // Each call starts its own coroutine, so repeated errors each run their own eight-second
      // timer.
      StartCoroutine(checkShowError());

   }

   public IEnumerator checkShowError()
   {
      yield return new WaitForSeconds(8f);
      // If hideAll ran during the wait, the flag is false and nothing is shown.
      if (notResponse)
      {
         Loading.SetActive(false);
         showDisconnect();
      }
   }

   public void softDisconnect()
   {
      Loading.SetActive(true);
      // The loading indicator stays on behind the reconnect prompt until hideAll or
      // OnConnectSuccess turns it off.
      showConnectionLost();
   }
   
   int last_time = 0;
   int now_time = 0;

   public void hideAll()
   {
      _sfsManager.setIsProcess(false);
      notResponse = false;
      // Null checks let these steps be skipped when the loading or dialog objects are missing.
      if (Loading != null && Loading.activeSelf)
      {
         Loading.SetActive(false);
      }

      if (connectionDialog != null && connectionDialog.activeSelf)
      {
         connectionDialog.SetActive(false);
      }
   }
}
