/*
 * Runs the pre-race countdown, the top menu bar, online chat and end-of-race prompt, and saves
 * settings for a Unity racing game, with components coordinating through public static fields
 * rather than references. GUICounter polls for CarSpawnPrefab.carcreated, then counts 3, 2, 1, GO
 * one second apart and at GO sets accelcontrol to 1 and brakecontrol to 0; in mode 2 one peer
 * drives the count and mirrors each step by RPC. GUINavegation draws the buttons, loads scenes,
 * posts chat and logout requests to GUIQuabetix.servername, and writes PlayerPrefs. Several static
 * flags (loadgame, gologout, finished, messagenabler, loading) are set in one place and acted on
 * in a later Update or OnGUI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class GUICounter : MonoBehaviour
{
    /// <summary>
    /// Shared with other components: 0 until the countdown reaches GO, then 1. Static values
    /// outlive a scene load, so Start resets it for each race.
    /// </summary>
    [NonSerialized]
    public static float accelcontrol;

    /// <summary>
    /// Starts at 1 and drops to 0 at GO, the opposite of accelcontrol.
    /// </summary>
    [NonSerialized]
    public static float brakecontrol = 1f;

    public Texture countGo;

    public Texture count1;

    public Texture count2;

    public Texture count3;

    public int size;

    public int offset;

    /// <summary>
    /// The texture that OnGUI draws while showCount is true; CountBack and ApplyGlobalCounter
    /// switch it at each step.
    /// </summary>
    private Texture countTexture;

    private float width;

    private float height;

    private float boxWidth;

    private float boxHeight;

    private float boxXCoord;

    private float boxYCoord;

    private bool showCount;

    /// <summary>
    /// Keeps Update from starting CountBack more than once per scene instance; the constructor and
    /// Start set it back to true.
    /// </summary>
    private bool notcounted;

    public GUICounter() => notcounted = true;

    public void Start()
    {
        // Statics are reset here because a previous race may have left accelcontrol at 1 and
        // brakecontrol at 0.
        accelcontrol = 0;
        brakecontrol = 1f;
        notcounted = true;
        showCount = false;
    }

    public void OnGUI()
    {
        float maxwidth = Screen.width;
        float maxheight = Screen.height;
        this.width = Screen.width;
        this.height = Screen.height;
        // On narrow or mobile screens the GUI is scaled so the layout is built as if the screen
        // were widthLimit wide. With widthLimit 960 and a 480x800 screen, the scale is 0.5,
        // maxwidth becomes 960 and maxheight 960*800/480 = 1600.
        if (Screen.width < GUISettingss.widthLimit || PlayIntroSound.isMobile)
        {
            // The same factor is used for x and y so the aspect ratio is kept; a 0 degree rotation
            // leaves orientation unchanged.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0f, new Vector3(0f, 1f, 0f)), new Vector3(1f * Screen.width / GUISettingss.widthLimit, 1f * Screen.width / GUISettingss.widthLimit, 1f));
            maxwidth = GUISettingss.widthLimit;
            maxheight = GUISettingss.widthLimit * Screen.height / Screen.width;
        }
        this.boxWidth = 128f;
        this.boxHeight = 128f;
        this.boxXCoord = maxwidth / 2f - this.boxWidth / 2f;
        // A 128x128 box centred horizontally with its top 235 units above the vertical middle;
        // with maxwidth 960 its left edge is 480 - 64 = 416.
        this.boxYCoord = maxheight / 2f - 235f;
        if (this.showCount) GUI.Box(new Rect(this.boxXCoord, this.boxYCoord, this.boxWidth, this.boxHeight), this.countTexture, string.Empty);
    }

    /// <summary>
    /// In mode 2 only the peer whose GUIQuabetix.server is false drives the countdown: it runs each
    /// step locally and sends the same step to the others by RPC, so every player sees 3, 2, 1, GO
    /// about one second apart. The other peer shows nothing here and waits for the RPCs.
    /// </summary>
    public IEnumerator CountBack()
    {
        if (GUISettingss.selectionMode == 2)
        {
            if (!GUIQuabetix.server)
            {
                // The first wait comes before "3", so GO appears four seconds after the countdown
                // starts.
                yield return new WaitForSeconds(1f);
                // ApplyGlobalCounter is an iterator, so it only runs when started as a coroutine;
                // calling it directly would do nothing.
                StartCoroutine(ApplyGlobalCounter("3"));
                GetComponent<NetworkView>().RPC("ApplyGlobalCounter", RPCMode.Others, new object[] { "3" });
                yield return new WaitForSeconds(1f);
                StartCoroutine(ApplyGlobalCounter("2"));
                GetComponent<NetworkView>().RPC("ApplyGlobalCounter", RPCMode.Others, new object[] { "2" });
                yield return new WaitForSeconds(1f);
                StartCoroutine(ApplyGlobalCounter("1"));
                GetComponent<NetworkView>().RPC("ApplyGlobalCounter", RPCMode.Others, new object[] { "1" });
                yield return new WaitForSeconds(1f);
                StartCoroutine(ApplyGlobalCounter("GO"));
                GetComponent<NetworkView>().RPC("ApplyGlobalCounter", RPCMode.Others, new object[] { "GO" });
                accelcontrol = 1f;
                brakecontrol = 0;
                yield return new WaitForSeconds(1f);
                // ApplyGlobalCounter("GO") clears the same text and hides the box after its own
                // one-second wait.
                GetComponent<GUIText>().text = string.Empty;
            }
        }
        else
        {
            // Outside mode 2 the count is local only: no RPCs and no GUIText, just the texture
            // box.
            this.countTexture = this.count3;
            this.showCount = true;
            yield return new WaitForSeconds(1f);
            this.countTexture = this.count2;
            yield return new WaitForSeconds(1f);
            this.countTexture = this.count1;
            yield return new WaitForSeconds(1f);
            this.countTexture = this.countGo;
            accelcontrol = 1f;
            brakecontrol = 0;
            // Set at GO here; GUINavegation.Start clears it only when the Settings scene loads.
            GUINavegation.sameisland = true;
            yield return new WaitForSeconds(1f);
            this.showCount = false;
        }
    }

    public void Update()
    {
        // Polled every frame until a car exists; clearing notcounted right after starting the
        // coroutine limits it to one countdown.
        if (CarSpawnPrefab.carcreated && this.notcounted)
        {
            StartCoroutine(CountBack());
            this.notcounted = false;
        }
    }

    /// <summary>
    /// Reached locally from CountBack and remotely by RPC. Any string other than the four known
    /// ones leaves the texture unchanged but still shows the box; only "GO" hides it again, one
    /// second later.
    /// </summary>
    [RPC]
    public IEnumerator ApplyGlobalCounter(string str)
    {
        GetComponent<GUIText>().text = str;
        if (str == "3") this.countTexture = this.count3;
        if (str == "2") this.countTexture = this.count2;
        if (str == "1") this.countTexture = this.count1;
        if (str == "GO") this.countTexture = this.countGo;
        this.showCount = true;
        if (str == "GO")
        {
            accelcontrol = 1f;
            brakecontrol = 0;
            yield return new WaitForSeconds(1f);
            GetComponent<GUIText>().text = string.Empty;
            this.showCount = false;
        }
    }

    public void Main()
    {
    }
}

[Serializable]
public class GUIInstructions : MonoBehaviour
{
    public Vector2 scrollViewVector;

    public GUIStyle CustomTextBox;

    public string instructions;

    public GUIInstructions()
    {
        scrollViewVector = Vector2.zero;
    }

    public void OnGUI()
    {
        // Reassigned on every OnGUI call, so any value set on the component beforehand is
        // overwritten before drawing.
        instructions = "ppp Playing Island Racer is easy and fun. Just select your island, select your car and play in one of three different modes: In Practice mode you race against the clock, in Match mode you race against a reckless computer driver, and in Online mode you race against other players via Internet. When the race starts, use your keyboard as follows:\n\nLeft and right arrow keys: Steering left and right\nUp and down arrow keys: Accelerate forward or backwards\nSpacebar: Applies the brakes to stop the car\nLetter C: Toggles between three different cameras\nLetter B: Temporarily changes the view to look back\nLetter T: Top perspective view. To get back on track\nCommand-F: Toggles between fullscreen and normal mode\n\nTo play online, just login and invite an available player, or wait to get invited. When you are logged-in you see a list of connected players along with their connection status, you can either double click an available player or wait until someone invites you to play online. The race starts a few seconds after the invited player accepts the invitation.";
        // Hidden while a scene load is in progress; the 600x400 label is centred by subtracting
        // half its size from the screen middle.
        if (!GUINavegation.loading) GUI.Label(new Rect(Screen.width / 2 - 300, Screen.height / 2 - 200, 600, 400), instructions, CustomTextBox);
    }

    public void Main()
    {
    }
}

[Serializable]
public class GUINavegation : MonoBehaviour
{
    [NonSerialized]
    public static int currentplayer = 1;

    /// <summary>
    /// Plain string states; the values used here are "RESTART", "STARTEDONLINE", "RESTARTONLINE"
    /// and "FINISHED".
    /// </summary>
    [NonSerialized]
    public static string gamestate = "RESTART";

    [NonSerialized]
    public static Vector3[] initposition = new Vector3[22];

    /// <summary>
    /// Gates the play-again prompt; No, Cancel and StopGame clear it, and Start sets it again.
    /// </summary>
    [NonSerialized]
    public static bool messagenabler;

    [NonSerialized]
    public static bool finished;

    [NonSerialized]
    public static string winner;

    [NonSerialized]
    public static string chatLog = string.Empty;

    /// <summary>
    /// Label of the left button, chosen each Update: "New Game" in play scenes and "Game" in About,
    /// Settings and Instructions.
    /// </summary>
    [NonSerialized]
    public static string gamebutton;

    private int scstate;

    [NonSerialized]
    public static bool showchat;

    public Rect chatwindowRect;

    private string myText;

    public GUIStyle chatStyle;

    /// <summary>
    /// Set just before the game scene loads; while true, OnGUI returns before drawing buttons, the
    /// prompt or chat.
    /// </summary>
    [NonSerialized]
    public static bool loading;

    public GameObject loadingImage;

    public GUIText finishtext;

    public GUISkin quabetixSkin;

    public GUISkin skinleft;

    public GUISkin skincenter;

    public GUISkin skinright;

    public GUISkin skinalone;

    [NonSerialized]
    public static bool sameisland;

    /// <summary>
    /// A request flag: setting it makes the next Update load the selected game scene.
    /// </summary>
    [NonSerialized]
    public static bool loadgame;

    private int maxwidth;

    private int maxheight;

    // Set once a quit has been cancelled for the save, so the quit that follows goes through.
    private bool quitsaved;

    /// <summary>
    /// Lets the static StopGame ask for Logout, which Update then starts as a coroutine on an
    /// instance.
    /// </summary>
    [NonSerialized]
    public static bool gologout;

    public int offset;

    public GUINavegation() => myText = string.Empty;

    public void Start()
    {
        StartCoroutine(Analytiks.LogEvent("Load Scene"));
        if (SceneManager.GetActiveScene().name == "Game") {
            // Session counters grow only when the Game scene itself loads, not on menu scenes.
            Analytiks.session++;
            Analytiks.totalsessions++;
        }
        gologout = false;
        loadgame = false;
        chatLog = string.Empty;
        // Centred with the raw screen size, not the scaled layout size used by OnGUI.
        chatwindowRect = new Rect(Screen.width / 2 - 100, Screen.height / 2 - 150, 200, 300);
        messagenabler = true;
        finished = false;
        winner = string.Empty;
        GUIAbout.coincharged = false;
        if (SceneManager.GetActiveScene().name == "Settings") sameisland = false;
        Resources.UnloadUnusedAssets();
    }

    public void Update()
    {
        if (SceneManager.GetActiveScene().name != "About"
            && SceneManager.GetActiveScene().name != "Settings"
            && SceneManager.GetActiveScene().name != "Instructions")
        {
            gamebutton = LanguageManager.GetText("New Game");
            // Enter sends only while the chat is shown, the field is not empty and a play scene is
            // active.
            if (showchat) if (Input.GetKeyDown("return") || Input.GetKeyDown("enter")) if (myText != string.Empty) SendChatMsg();
        }
        else gamebutton = LanguageManager.GetText("Game");

        if (loadgame)
        {
            // The flag is cleared first so the load is requested only once.
            loadgame = false;
            if (finishtext) finishtext.text = string.Empty;
            gamestate = "RESTART";
            loading = true;
            // GUISettingss.Game holds scene names, indexed by the selected island.
            SceneManager.LoadScene(GUISettingss.Game[GUISettingss.selectionGame]);
        }
        if (gologout)
        {
            gologout = false;
            StartCoroutine(Logout());
        }

        // On Android builds for the Samsung store the Back key, read as Escape, logs the quit and
        // then saves and quits through SavePrefs(true).
        if (Application.platform == RuntimePlatform.Android && Input.GetKeyDown(KeyCode.Escape) && GUIAbout.appStore == AppStore.Samsung)
        {
            StartCoroutine(Analytiks.LogEvent("Quit Game"));
            SavePrefs(true);
        }
    }

    public void OnGUI()
    {
        // On the TresDm store nothing is drawn while the game is locked and fewer than one koin is
        // held.
        if (GUIAbout.appStore == AppStore.TresDm && !GUIAbout.unlocked && GUIAbout.koins < 1) return;

        if (Screen.width < GUISettingss.widthLimit || PlayIntroSound.isMobile)
        {
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0f, new Vector3(0f, 1f, 0f)), new Vector3(1f * Screen.width / GUISettingss.widthLimit, 1f * Screen.width / GUISettingss.widthLimit, 1f));
            this.maxwidth = GUISettingss.widthLimit;
            this.maxheight = GUISettingss.widthLimit * Screen.height / Screen.width;
        }
        else
        {
            this.maxwidth = Screen.width;
            this.maxheight = Screen.height;
        }
        // Nothing below is drawn during a scene load, including the chat and the prompt.
        if (loading) return;
        if (GUISettingss.disabled && gamestate == "STARTEDONLINE")
        {
            // Racing online and logged in: the chat stays open (Car ignores its typing keys).
            showchat = true;
            GUI.skin = skinalone;
            if (GUI.Button(new Rect(this.maxwidth / 2 - 60, 0, 120, 60), LanguageManager.GetText("Logout"))) StopGame();
        }
        else
        {
            // In mode 2 the four menu buttons are drawn but cannot be clicked; GUI.enabled is
            // restored after them so later controls still respond.
            if (GUISettingss.selectionMode == 2) GUI.enabled = false;
            GUI.skin = skinleft;
            // The four 120-wide buttons sit at maxwidth/2 - 240, -120, 0 and +120, a 480-wide row
            // centred on the screen.
            if (GUI.Button(new Rect(this.maxwidth / 2 - 240, 0f, 120f, 60f), gamebutton))
            {
                if (finishtext) finishtext.text = string.Empty;
                gamestate = "RESTART";
                loading = true;
                // Leaving Settings for a race saves the preferences without quitting.
                if (SceneManager.GetActiveScene().name == "Settings") SavePrefs(false);
                SceneManager.LoadScene(GUISettingss.Game[GUISettingss.selectionGame]);
            }
            GUI.skin = skincenter;
            // The current scene's button is drawn as a one-cell SelectionGrid with cell 0
            // selected, so it looks pressed and does nothing.
            if (SceneManager.GetActiveScene().name == "Settings")
                GUI.SelectionGrid(new Rect(this.maxwidth / 2 - 120, 0, 120, 60), 0, new string[] { LanguageManager.GetText("Settings") }, 1);
            else
                if (GUI.Button(new Rect(this.maxwidth / 2 - 120, 0, 120, 60), LanguageManager.GetText("Settings")))
            {
                if (finishtext) finishtext.text = string.Empty;
                Destroy(GameObject.Find("ConnectionGUI"));
                SceneManager.LoadScene("Settings");
            }
            if (SceneManager.GetActiveScene().name == "Instructions")
                GUI.SelectionGrid(new Rect(this.maxwidth / 2, 0, 120, 60), 0, new string[] { LanguageManager.GetText("Instructions") }, 1);
            else
                if (GUI.Button(new Rect(this.maxwidth / 2, 0, 120, 60), LanguageManager.GetText("Instructions")))
            {
                if (finishtext) finishtext.text = string.Empty;
                SceneManager.LoadScene("Instructions");
            }
            GUI.skin = skinright;
            if (SceneManager.GetActiveScene().name == "About")
                GUI.SelectionGrid(new Rect(this.maxwidth / 2 + 120, 0, 120, 60), 0, new string[] { "About" }, 1);
            else
                if (GUI.Button(new Rect(this.maxwidth / 2 + 120, 0, 120, 60), LanguageManager.GetText("About")))
            {
                if (finishtext) finishtext.text = string.Empty;
                SceneManager.LoadScene("About");
            }
            if (GUISettingss.selectionMode == 2) GUI.enabled = true;
        }
        GUI.skin = skinalone;
        // Shown after a finished race until answered.
        if (finished && messagenabler)
        {
            GUI.Label(new Rect(this.maxwidth / 2 - 200, this.maxheight / 2 - 50, 400, 300), string.Empty, "box");
            // The peer whose GUIQuabetix.server is false chooses Yes or No. The other peer is set
            // to restart at once and can only cancel.
            if (!GUIQuabetix.server)
            {
                GUI.Label(new Rect(this.maxwidth / 2 - 120, this.maxheight / 2 + 20, 260, 100), GUITimer.playAgainMessage + LanguageManager.GetText("NewRace"));
                if (GUI.Button(new Rect(this.maxwidth / 2 - 70, this.maxheight / 2 + 140, 60, 60), LanguageManager.GetText("Yes"))) {
                    // Clearing finished hides the prompt; restartGame is the flag GUIQuabetix gets
                    // to start the next race.
                    finished = false;
                    GUIQuabetix.restartGame = true;
                    sameisland = true;
                    gamestate = "RESTARTONLINE";
                }
                if (GUI.Button(new Rect(this.maxwidth / 2 + 10, this.maxheight / 2 + 140, 60, 60), LanguageManager.GetText("No")))
                {
                    // finished stays true, but clearing messagenabler hides the prompt; in mode 2
                    // while logged in the session is ended as well.
                    finished = true;
                    messagenabler = false;
                    if (GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin) StopGame();
                }
            }
            else
            {
                GUI.Label(new Rect(this.maxwidth / 2 - 120, this.maxheight / 2 + 20, 260, 100), GUITimer.playAgainMessage + LanguageManager.GetText("WaitForOther"));
                // These are assigned on every frame the prompt is drawn, before any button is
                // pressed.
                sameisland = true;
                gamestate = "RESTARTONLINE";
                if (GUI.Button(new Rect(this.maxwidth / 2 - 60, this.maxheight / 2 + 140, 120, 60), LanguageManager.GetText("Cancel")))
                {
                    finished = true;
                    messagenabler = false;
                    if (GUISettingss.selectionMode == 2 && GUIQuabetix.loggedin) StopGame();
                }
            }
        }
        // GUI.Window returns the rect to use next frame, so it is stored back.
        if (showchat) chatwindowRect = GUI.Window(0, chatwindowRect, ChatWindow, "Chat");
    }

    /// <summary>
    /// The chat window: the log, and the field for the line that Enter sends (see Update).
    /// </summary>
    public void ChatWindow(int windowID)
    {
        // The log fills the window except the bottom 80 units, where the text field sits 50 units
        // above the bottom edge.
        GUI.Label(new Rect(10, 20, chatwindowRect.width - 20, chatwindowRect.height - 80), chatLog, chatStyle);
        myText = GUI.TextField(new Rect(10, chatwindowRect.height - 50, chatwindowRect.width - 20, 40), myText);
    }

    public void SendChatMsg()
    {
        StartCoroutine(SendMsg("Send Message from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent + " :" + myText));
        // The name is padded with eight spaces and cut to eight characters, so "abc" becomes "abc"
        // plus five spaces and "abcdefghij" becomes "abcdefgh".
        chatLog += "\n" + (GUIQuabetix.username + "        ").Substring(0, 8) + ": " + myText;
        // The line is added to the local log and the field cleared before the post finishes.
        myText = string.Empty;
    }

    public IEnumerator SendMsg(string msg)
    {
        WWWForm form = new WWWForm();
        form.AddField("ajx_user", GUIQuabetix.userid);
        form.AddField("ajx_name", GUIQuabetix.status + GUIQuabetix.username);
        form.AddField("ajx_last", GUIQuabetix.lastID);
        form.AddField("ajx_zone", 0);
        form.AddField("rnd", 36843314);
        form.AddField("ajx_line", msg);
        form.AddField("ajx_lbiu", "000");
        form.AddField("ajx_lclr", 0);
        WWW hs_send = new WWW(GUIQuabetix.servername + "aroom.php", form);
        yield return hs_send;
        // A failed post is only printed; there is no retry, and the line already added to chatLog
        // stays.
        if (!string.IsNullOrEmpty(hs_send.error)) print("Error: " + hs_send.error);
    }

    public IEnumerator Logout()
    {
        // Local state is cleared before the request, so the UI returns to logged-out even if the
        // request fails.
        GUISettingss.disabled = false;
        GUIQuabetix.loggedin = false;
        GUISettingss.hideoptions = false;
        // The request passes GUIQuabetix.userid in the name parameter.
        WWW hs_out = new WWW(GUIQuabetix.servername + "logout.php?name=" + GUIQuabetix.userid);
        yield return hs_out;
        if (!string.IsNullOrEmpty(hs_out.error)) print("Error: " + hs_out.error);
    }

    public static void StopGame()
    {
        // StopGame is static, so the stop message runs as a coroutine on GUIQuabetix.instance.
        GUIQuabetix.instance.StartCoroutine(GUIQuabetix.instance.SendMsg("Stop Game from " + GUIQuabetix.username + " to " + GUIQuabetix.opponent));
        messagenabler = false;
        // Logout needs an instance to run, so the next Update starts it.
        gologout = true;
        showchat = false;
        // Mode 0 takes the game out of online play, which also re-enables the menu buttons in
        // OnGUI.
        GUISettingss.selectionMode = 0;
        GUIQuabetix.msgstring = string.Empty;
        GUIQuabetix.hidesome = false;
        GUIQuabetix.invited = string.Empty;
        GUIQuabetix.invitedby = string.Empty;
        GUIQuabetix.opponent = string.Empty;
        Destroy(GameObject.Find("CarRemote"));
        GUISettingss.disabled = false;
        GUIQuabetix.loggedin = false;
        GUISettingss.hideoptions = false;
        gamestate = "FINISHED";
        Network.Disconnect();
    }

    public void OnApplicationQuit()
    {
        // The quit is cancelled first so that SavePrefs(true) can log and save before calling
        // Application.Quit itself, which sends this message again and is let through.
        if (quitsaved) return;
        quitsaved = true;
        Application.CancelQuit();
        StartCoroutine(Analytiks.LogEvent("Quit Game"));
        SavePrefs(true);
    }

    public void SavePrefs(bool quitting)
    {
        // PlayerPrefs has no bool setter, so flags below are stored as 1 for true and 0 for false;
        // key names such as "FasterRender" for noshadows must match whatever reads them.
        PlayerPrefs.SetInt("TotalSessions", Analytiks.totalsessions);
        PlayerPrefs.SetFloat("VolumeFX", GUISettingss.volumeFX);
        PlayerPrefs.SetInt("Game", GUISettingss.selectionGame);
        PlayerPrefs.SetInt("Mode", GUISettingss.selectionMode);
        PlayerPrefs.SetInt("Car", GUISettingss.selectCar);
        PlayerPrefs.SetString("Username", GUIQuabetix.username);
        // The password is never kept on disk; a copy an older version saved is removed.
        PlayerPrefs.DeleteKey("Password");
        PlayerPrefs.SetInt("ShowSettings", !GUISettingss.showsettings ? 0 : 1);
        PlayerPrefs.SetInt("Music", !GUISettingss.music ? 0 : 1);
        PlayerPrefs.SetInt("Randomizer", !GUISettingss.newisland ? 0 : 1);
        PlayerPrefs.SetInt("ShowInstructions", !GUISettingss.showOverlay ? 0 : 1);
        PlayerPrefs.SetInt("CounterCourse", !GUISettingss.countercourse ? 0 : 1);
        PlayerPrefs.SetInt("ProRacer", !GUISettingss.proracer ? 0 : 1);
        PlayerPrefs.SetInt("FasterRender", !GUISettingss.noshadows ? 0 : 1);
        PlayerPrefs.SetInt("Language", GUISettingss.defaultLanguage);
        PlayerPrefs.SetString("LangVersions", GUISettingss.langsVersions);
        PlayerPrefs.SetInt("ManualGear", !GUISettingss.manualGear ? 0 : 1);
        // Save writes to disk before Application.Quit is called below.
        PlayerPrefs.Save();
        if (quitting) Application.Quit();
    }

    public bool Containss(string[] arreglo, string palabra)
    {
        // Scans the whole array without stopping at a match; an empty array returns false and a
        // null array throws NullReferenceException.
        bool result = false;
        for (int i = 0; i < arreglo.Length; i++)
                if (arreglo[i] == palabra) result = true;
        return result;
    }

    public void Main()
    {
    }
}

/// <summary>
/// Declares only an empty Main.
/// </summary>
[Serializable]
public class GUIPosition : MonoBehaviour
{
    public void Main()
    {
    }
}
