using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Survives scene loads, reloads levels on all peers, and drops the connection when Settings
/// becomes active again.
/// </summary>
[Serializable]
//requires a network view because RPCs must exist on an object
[RequireComponent(typeof(NetworkView))]
public class NetworkLevelLoad : MonoBehaviour
{
    int lastLevelPrefix = 0;
    public string[] supportedNetworkLevels = {"mylevel"};

    public virtual void Awake()
    {
        GameObject.DontDestroyOnLoad(this);  //keep this through levels
        // SetSendingEnabled(0, ...) in LoadLevel pauses group 0 only, so this view in group 1
        // keeps sending.
        GetComponent<NetworkView>().group = 1;  //set the group of the levelload object to 1
    }

    public virtual void Update()
    {
        if (SceneManager.GetActiveScene().name == "Settings")  //if its the Menu level destory this object.
        {
            // Only a copy that has been renamed in a non-Settings scene is torn down. An instance
            // that has only ever been in Settings stays.
            if (this.gameObject.name == "ConnectedGUI")
            {
                Network.Disconnect();  //if we're still connected disconnect from whatever we were connected
                MasterServer.UnregisterHost();  //if we're registered as a host at the master server shut that down.
                Destroy(this.gameObject);
            }
        }
        else
        {
            this.gameObject.name = "ConnectedGUI";
        }
    }

    [RPC]
    public virtual IEnumerator LoadLevel(string level, int levelPrefix)
    {

        lastLevelPrefix = levelPrefix;

        // Sending and message handling are paused before the load so messages meant for the old
        // level aren't run against the new one.
        Network.SetSendingEnabled(0, false);  //turn off network communications
        Network.isMessageQueueRunning = false;  //stop processing messages
        Network.SetLevelPrefix(levelPrefix);   //set the new level prefix
        SceneManager.LoadScene(level);

        // Waits two frames so the new scene's objects exist before messages resume.
        yield return null;
        yield return null;

        Network.isMessageQueueRunning = true;  //restart message queue processing
        Network.SetSendingEnabled(0, true);  //turn network communication back on

        int i = 0;
        GameObject[] all = (GameObject[])FindObjectsOfType(typeof(GameObject));
        for (; i < all.Length; i++)
        {
            // Every object gets the notice. Objects without a handler are allowed.
            all[i].SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
        }

    }


    public virtual IEnumerator OnDisconnectedFromServer()
    {
        GUINavegation.chatLog = GUINavegation.chatLog + "\nGame terminated by " + GUIQuabetix.opponent + "\nDisconnecting...";
        GUINavegation.showchat = true;

        // The delay leaves the disconnect message on screen for five seconds.
        yield return new WaitForSeconds(5);

        GUIQuabetix.hidesome = false;
        GUINavegation.StopGame();
        // Cleanup and the logout request happen only if the game hasn't already finished.
        // connectedtoserver is cleared in both cases.
        if (GUINavegation.gamestate != "FINISHED")
        {
            GUIQuabetix.errorstring = "Disconnected from Server";
            StartCoroutine(GUIQuabetix.instance.FadeMessage());
            GUIQuabetix.hidesome = false;
            GUIQuabetix.invited = string.Empty;
            GUIQuabetix.invitedby = string.Empty;
            GUIQuabetix.opponent = string.Empty;
            GUISettingss.disabled = false;
            GUIQuabetix.loggedin = false;
            GUISettingss.hideoptions = false;
            GUINavegation.gamestate = "FINISHED";
            Debug.Log("OnDisconnectedFromServer NetworkLevelLoad gamestate " + GUINavegation.gamestate);
            WWW hs_out = new WWW(GUIQuabetix.servername + "logout.php?name=" + GUIQuabetix.userid);
            yield return hs_out;
            if (!string.IsNullOrEmpty(hs_out.error)) Debug.Log("Error: " + hs_out.error);
        }

        GUIQuabetix.connectedtoserver = false;
    }

    public virtual void OnConnectedToServer()
    {
        GUIQuabetix.connectedtoserver = true;
    }

    public virtual void OnPlayerConnected()
    {
        GUIQuabetix.connectedtoserver = true;
    }
}
