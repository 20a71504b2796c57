/*
 * Draws the settings menu with Unity's immediate-mode GUI on every OnGUI pass and keeps the chosen
 * options in public static fields that other scripts read. On narrow or mobile screens the layout
 * is scaled to a virtual width of widthLimit. The menu holds the island, track, car and color
 * pickers and the mode grids, and then either a start image for modes 0 and 1 or the online login,
 * friends list and invitation panel for mode 2. Online actions run as GUIQuabetix coroutines
 * started on this component, and GUIQuabetix's static strings carry the invitation state from
 * frame to frame. At the end of each pass the language flags can reload text through
 * LanguageManager, and the localized label arrays are rebuilt.
 */
using UnityEngine;

public class GUISettingss :MonoBehaviour {
	
	
	 public Texture2D[] colorsList; //MUST BE ASIGNED IN EDITOR (What colors you want on the car)
	 /// <summary>
	 /// Drawn stretched to 400x400 behind the track map, with the map drawn over its top-left
	 /// corner.
	 /// </summary>
	 public RenderTexture rendTexture;
     public Texture2D[] islandTexture; //MUST BE ASIGNED IN EDITOR (Textures of the maps)
     public Texture2D[] trackTexture; //MUST BE ASIGNED IN EDITOR (Textures of the tracks)
     /// <summary>
     /// raceLeft and raceRight are the two direction arrows over the track map; which one is drawn
     /// depends on the island and countercourse.
     /// </summary>
     public Texture2D raceLeft;
     public Texture2D raceRight;
	
	 public GUISkin quabetixSkin; //Skin for the branding
	 public GUISkin skinImage; //Links don't show mouse over image
     public GUISkin[] skinFlags; //Languages
     public GUISkin skinOnlineList;
     public GUISkin skinOnlineStatus;
     	 
	 public GUIStyle colorStyle; //Style for color buttons
	 public GUIStyle titleStyle; //Style for the title
	 public GUISkin skinrest; //Special elements
	 public GUISkin skintop;
	 public GUISkin skinbottom;
	 public GUISkin skinmiddle;
	
	 /// <summary>
	 /// selectCar steps through this list and wraps after its last entry, so the list length sets
	 /// the range of car indices.
	 /// </summary>
	 [System.NonSerialized]
	 public static string[] Car=new string[]{"Muscle","Touring","Rally","Exotic","All Terrain","Fantasy","Nissan","Zonda"}; //Avaliable cars on the game
	 /// <summary>
	 /// Indexed by selectionGame = selectIsland*2 + selectTrack/2, so the names go island by
	 /// island, on-road before off-road. Invitation names received online are matched against these
	 /// exact strings.
	 /// </summary>
	 [System.NonSerialized]
	 public static string[] Game=new string[]{"Randomized On-Road","Randomized Off-Road","Tropical On-Road","Tropical Off-Road","Mediterranean On-Road","Mediterranean Off-Road"}; //Tracks list for custom
     /// <summary>
     /// GameMode, Island and Track are built once from LanguageManager and rebuilt at the end of
     /// every OnGUI pass, so they follow the current language.
     /// </summary>
     [System.NonSerialized]
     public static string[] GameMode = new string[]{LanguageManager.GetText("SettingsPractice"), LanguageManager.GetText("SettingsMatch"), LanguageManager.GetText("SettingsOnline")}; //Game modes
     [System.NonSerialized]
     public static string[] Island = new string[]{LanguageManager.GetText("RandIsland"), LanguageManager.GetText("TropIsland"), LanguageManager.GetText("MedIsland")};
     /// <summary>
     /// Regular and counter course alternate: indices 1 and 3 set countercourse, and selectTrack/2
     /// gives on-road for 0 and 1 and off-road for 2 and 3.
     /// </summary>
     [System.NonSerialized]
     public static string[] Track = new string[]{LanguageManager.GetText("TrOn-RoadReg"), LanguageManager.GetText("TrOn-RoadCou"), LanguageManager.GetText("TrOff-RoadReg"), LanguageManager.GetText("TrOff-RoadCou")};
    [System.NonSerialized] public static int myturn=1;
    [System.NonSerialized] public static bool newisland=true;
     [System.NonSerialized] public static string player1="Player 1";
     [System.NonSerialized] public static string player2="Player 2";
	/// <summary>
	/// The Color button cycles this through 0..8; it starts at 8.
	/// </summary>
	[System.NonSerialized]
	public static int selectedColor=8;
	[System.NonSerialized]
	public static float volumeFX=1;
	/// <summary>
	/// Virtual layout width in pixels. Screens narrower than this, and all mobile screens, are
	/// scaled so that this width fills the screen.
	/// </summary>
	[System.NonSerialized]
	public static int widthLimit=1280;
    [System.NonSerialized]
    public static bool activateProxyUse;
    [System.NonSerialized]
    public static bool countercourse;
    /// <summary>
    /// Index of the selected flag, 0..11. A change from prevLang starts
    /// LanguageManager.LoadLanguage.
    /// </summary>
    [System.NonSerialized]
     public static int defaultLanguage;
     [System.NonSerialized]
     public static bool disabled;
     [System.NonSerialized]
     public static bool hideoptions;
     [System.NonSerialized]
     public static string langsVersions;
     [System.NonSerialized]
     public static bool lite;
     [System.NonSerialized]
     public static bool music;
     [System.NonSerialized]
     public static bool netbook;
     [System.NonSerialized]
     public static bool noshadows;
     [System.NonSerialized]
     public static bool proracer;
     [System.NonSerialized]
     public static bool proxyUse;
     [System.NonSerialized]
     public static bool sameCar;
     [System.NonSerialized]
    public static bool showControls=true;
    [System.NonSerialized]
    public static bool showOverlay=true;
     [System.NonSerialized]
     public static int selectCar;
     [System.NonSerialized]
     public static int selectionGame;
     [System.NonSerialized]
     public static int selectionLanguage;
     /// <summary>
     /// Values 0, 1 and 2 follow the GameMode entries. Below 2 the start image is shown, and 2
     /// shows the online panel.
     /// </summary>
     [System.NonSerialized]
	 public static int selectionMode;
     [System.NonSerialized]
     public static int selectIsland;
     [System.NonSerialized]
     public static int selectTrack;
     [System.NonSerialized]
     public static bool showsettings;
     [System.NonSerialized]
     public static bool manualGear;
    [System.NonSerialized]
    public static bool gamePad;

     
     /// <summary>
     /// Time.time when the last invitation was sent. The outgoing invitation panel cancels itself
     /// 30 s after this.
     /// </summary>
     private float inviteTime;
     /// <summary>
     /// Time.time of the last click on the selected friend's row, or of the last change of
     /// selection. A click within 0.4 s after it sends an invitation.
     /// </summary>
     private float lastClick;

    float maxheight;
    float maxwidth;
    private int prevGame;
    /// <summary>
    /// Holds the previous frame's defaultLanguage so that a language reload starts only on a
    /// change.
    /// </summary>
    private int prevLang;
    /// <summary>
    /// Holds the previous frame's selectionMode so that a mode change can be detected.
    /// </summary>
    private int prevMode;
    private int settingsGroup;

    private bool isMobile;

    /// <summary>
    /// Treats Android and iOS as mobile, which always turns on GUI scaling. It seeds prevLang so
    /// the first frame does not reload the language.
    /// </summary>
    public void Start(){if (Application.platform==RuntimePlatform.Android||Application.platform==RuntimePlatform.IPhonePlayer) isMobile=true; prevLang=defaultLanguage;}

     public void OnGUI() {
		
        // Every Rect below is placed relative to the centre of maxwidth x maxheight, which is the
        // layout space rather than the real screen once scaling is on.
        maxwidth=Screen.width;
        maxheight=Screen.height;
        if (Screen.width<widthLimit||isMobile){
            // Scales uniformly by Screen.width/widthLimit; the 1.0f factor makes this a float
            // division. A zero-degree rotation changes nothing. Example: a 960-pixel-wide screen
            // with widthLimit 1280 gives a scale of 0.75.
            GUI.matrix=Matrix4x4.TRS (Vector3.zero, Quaternion.AngleAxis (0, new Vector3 (0, 1, 0)), new Vector3 (1.0f*Screen.width/widthLimit, 1.0f*Screen.width/widthLimit, 1));
			maxwidth=widthLimit;
			// Integer arithmetic truncates before the float assignment. Example: 1280*540/960 =
			// 720, so a 960x540 screen is laid out as 1280x720.
			maxheight=widthLimit*Screen.height/Screen.width;
		}
        // Locks every control while hideoptions is set. The check after the New Island toggle undoes
        // this before the version button and the flags.
        if (hideoptions) GUI.enabled=false;

		prevGame=selectionGame;
		GUI.skin=skinrest;
		GUI.DrawTexture(new Rect(maxwidth/2-460,maxheight/2-140,400,400),rendTexture,ScaleMode.StretchToFill,false,0);
		// selectionGame is recomputed further down, so this draw uses last frame's value.
		// trackTexture needs an entry for each of the six games.
		GUI.DrawTexture(new Rect(maxwidth/2-460,maxheight/2-140,360,360),trackTexture[selectionGame],ScaleMode.StretchToFill, true, 0);
        // On island 2 the counter course gets raceLeft; on every other island the regular course
        // gets raceLeft.
        if (selectIsland==2 && countercourse || selectIsland!=2 && !countercourse)
            GUI.DrawTexture(new Rect(maxwidth/2-310,maxheight/2-90,60,30), raceLeft, ScaleMode.StretchToFill, true, 0);
        else GUI.DrawTexture(new Rect(maxwidth/2-310,maxheight/2-90,60,30), raceRight, ScaleMode.StretchToFill, true, 0);

		// Each click moves to the next island and wraps from the last back to 0.
		if (GUI.Button (new Rect(maxwidth/2-600,maxheight/2-140,120,60),LanguageManager.GetText("Island"))) {
            selectIsland++;
            if (selectIsland>Island.Length-1) selectIsland=0;
		}
        if (GUI.Button (new Rect(maxwidth/2-600,maxheight/2-60,120,60),LanguageManager.GetText("Track"))) {
            selectTrack++;
            if (selectTrack>Track.Length-1) selectTrack=0;
		}

        // Example: island 1 with track 3 (off-road counter course) gives 1*2+3/2 = 3, which is
        // "Tropical Off-Road" in Game.
        selectionGame=selectIsland*2+selectTrack/2;
        if (selectTrack==1 || selectTrack==3) countercourse=true; else countercourse=false;
        
        // The alignment is set on the shared skin, so it is put back to UpperLeft at once;
        // otherwise later labels would also be centred.
        GUI.skin.label.alignment=TextAnchor.UpperCenter;
        GUI.Label(new Rect(maxwidth/2-470,maxheight/2-140,400,60),Island[selectIsland]+"\n"+Track[selectTrack]);
        GUI.skin.label.alignment=TextAnchor.UpperLeft;

		if (GUI.Button (new Rect(maxwidth/2-600,maxheight/2+20,120,60),LanguageManager.GetText("Car"))){
			selectCar++;
			if (selectCar>Car.Length-1) selectCar=0;
		}
		if (GUI.Button (new Rect(maxwidth/2-600,maxheight/2+100,120,60),LanguageManager.GetText("Color"))) {
			selectedColor++;
			if (selectedColor>8)selectedColor=0;
		}
        GUI.Label(new Rect(maxwidth/2+230,maxheight/2+80,200,40),LanguageManager.GetText("Sounds Volume")); 
        volumeFX=GUI.HorizontalSlider(new Rect(maxwidth/2+230,maxheight/2+120,120,40),volumeFX, 0.0F, 1.0F);
        // Locks the mode buttons while disabled is set. The check after the grids unlocks them again.
        if (disabled) GUI.enabled=false;

        // The three one-cell grids act as one radio group. Each grid gets selectionMode minus its
        // offset, so only the matching grid shows its cell as selected, and a click returns 0,
        // which the offset turns back into that mode. Example: clicking the middle grid while the
        // mode is 0 passes -1, gets 0 and stores 1.
        GUI.skin=skintop;
		selectionMode=GUI.SelectionGrid(new Rect(maxwidth/2+230,maxheight/2-140,120,60),selectionMode,new string[]{GameMode[0]},1);
		GUI.skin=skinmiddle;
		selectionMode=1+GUI.SelectionGrid(new Rect(maxwidth/2+230,maxheight/2-80,120,60),selectionMode-1,new string[]{GameMode[1]},1);
		GUI.skin=skinbottom;
		selectionMode=2+GUI.SelectionGrid(new Rect(maxwidth/2+230,maxheight/2-20,120,60),selectionMode-2,new string[]{GameMode[2]},1);

        if (disabled) GUI.enabled=true;
		// In modes 0 and 1 the island preview acts as a start button: a click sets
		// GUINavegation.loadgame. islandTexture also needs six entries.
		if (selectionMode<2) {
			GUI.Label(new Rect(maxwidth/2-100,maxheight/2-140,270,180),islandTexture[selectionGame],string.Empty);
			GUI.skin = skinImage;
            if (GUI.Button(new Rect(maxwidth/2-100,maxheight/2-140,270,180),string.Empty)) GUINavegation.loadgame=true;
			}
			else {
			GUI.skin = skinrest;
            GUI.skin.label.alignment=TextAnchor.UpperCenter;
            // Status and error text for the online panel, for example the invitation timeout
            // message.
            GUI.Label (new Rect(maxwidth*0.5f-400,maxheight*0.5f+200,800,200),GUIQuabetix.errorstring);
            GUI.skin.label.alignment=TextAnchor.UpperLeft;

            if (!GUIQuabetix.loggedin) {
                if (disabled) GUI.enabled=false;
				// Without GUIAbout.unlocked the name and password fields are greyed out; the
				// matching check after them turns input back on.
				if (!GUIAbout.unlocked) GUI.enabled=false;
				GUIQuabetix.username=GUI.TextField(new Rect(maxwidth*0.5f-60,maxheight*0.5f-140,200,60),GUIQuabetix.username);
				GUIQuabetix.password=GUI.PasswordField(new Rect(maxwidth*0.5f-60,maxheight*0.5f-60,200,60),GUIQuabetix.password,char.Parse("*"));
                // Draws the word "Password" over the field as a placeholder while it is empty.
                if (GUIQuabetix.password==string.Empty) GUI.Label (new Rect(maxwidth*0.5f-30,maxheight*0.5f-43,200,40),"Password");
				if (!GUIAbout.unlocked) GUI.enabled=true;
                if (disabled) GUI.enabled=false;
                // Until GUIQuabetix.allTests is true the button runs TestAndLogin; after that it
                // runs Login directly. Both run as coroutines on this component.
                if (!GUIQuabetix.allTests) {
                    if (GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f+20,200,60),LanguageManager.GetText("SettingsCheckLogin"))){StartCoroutine(GUIQuabetix.instance.TestAndLogin());}
                }
                else if(GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f+20,200,60),LanguageManager.GetText("SettingsLogin"))){StartCoroutine(GUIQuabetix.instance.Login());}                
                if (disabled) GUI.enabled=true;

                // The Register button appears only when GUIAbout.unlocked is set, and it opens the
                // registration page in the browser.
                if (GUIAbout.unlocked && GUI.Button(new Rect(maxwidth*0.5f-60,maxheight*0.5f+100,200,60),LanguageManager.GetText("SettingsRegister"))) Application.OpenURL ("http://www.racing-studio.example/Forums/Register.html");
			}
			else { // Is Logged in
				// With neither an incoming invitation (invitedby) nor an outgoing one (invited),
				// the friends list is shown; otherwise the invitation dialog is shown.
				if (GUIQuabetix.invitedby==string.Empty && GUIQuabetix.invited==string.Empty){
					GUI.skin = skinImage;
					GUI.Label(new Rect(maxwidth*0.5f-100,maxheight*0.5f-140,300,230),string.Empty);
					GUI.skin=skinrest;
                    // The scroll content is 40 px per friend, the same row height as the grids
                    // inside it.
                    GUIQuabetix.scrollViewVector=GUI.BeginScrollView(new Rect(maxwidth*0.5f-90,maxheight*0.5f-122,271,194),GUIQuabetix.scrollViewVector,new Rect(0,0,255,GUIQuabetix.friendslist.Length*40));
					
					 GUI.skin=skinOnlineStatus;
                     // An invisible button lies over the selected friend's row and is drawn before
                     // the grid. A second click on it within 0.4 s counts as a double click and
                     // sends an invitation.
                     if (GUI.Button(new Rect(10,GUIQuabetix.selectfriend*40,240,40),string.Empty)){
                         if (Time.time-lastClick<0.4f) { // Is doubleclick
                             inviteTime=Time.time;
							 GUIQuabetix.instance.Invite();
                         }
                         lastClick = Time.time;
                     }
					GUI.skin = skinOnlineList;
                    GUIQuabetix.selectfriend=GUI.SelectionGrid(new Rect(0,0,255,GUIQuabetix.friendslist.Length*40),GUIQuabetix.selectfriend,GUIQuabetix.friendslist,1);
                    GUI.skin = skinOnlineStatus;
					// Shows statuslist beside the names. Passing -1 means no cell is marked
					// selected, and the result is thrown away, so this grid is display only.
					GUI.SelectionGrid(new Rect(155,0,100,GUIQuabetix.friendslist.Length*40),-1,GUIQuabetix.statuslist,1);
                    // A click that selects a new row resets lastClick, so a second click on that
                    // row, which now hits the invisible button, completes a double click.
                    if (GUIQuabetix.selectfriend!=GUIQuabetix.prevSelectfriend)lastClick=Time.time;
					GUIQuabetix.prevSelectfriend=GUIQuabetix.selectfriend;

					GUI.EndScrollView();

					GUI.skin=skinrest;
                    // Inviting needs no double click here: it invites the friend currently
                    // selected in the list.
                    if (GUI.Button(new Rect(maxwidth*0.5f-100,maxheight*0.5f+100,145,60),LanguageManager.GetText("SettingsInvite"))) {
                        // inviteTime starts the 30 s timeout checked with Cancel below.
                        inviteTime=Time.time;    						
						GUIQuabetix.instance.Invite();
					}
					if (GUI.Button(new Rect(maxwidth*0.5f+55,maxheight*0.5f+100,145,60),LanguageManager.GetText("SettingsLogout"))) StartCoroutine(GUIQuabetix.instance.Logout());
				}
				else {
					settingsGroup=1;
					GUI.skin = skinImage;
					GUI.Box(new Rect(maxwidth*0.5f-100,maxheight*0.5f-140,300,300),string.Empty);
					GUI.skin=skinrest;
                    GUI.Label(new Rect(maxwidth*0.5f-70,maxheight*0.5f-120,240,200),GUIQuabetix.msgstring);
					// An empty invited means this is an incoming invitation from invitedby.
					// hidesome hides the answer buttons once the player has answered.
					if (GUIQuabetix.invited==string.Empty && !GUIQuabetix.hidesome) {
                        if (GUI.Button(new Rect(maxwidth*0.5f-50,maxheight*0.5f+60,95,60),LanguageManager.GetText("Yes"))) { //Accepted
                            // The reply is built from GUIQuabetix.protocol, the player's own
                            // username and the name of the player who invited.
                            StartCoroutine(GUIQuabetix.instance.SendMsg (GUIQuabetix.protocol+" Invitation accepted from "+GUIQuabetix.username+" to "+GUIQuabetix.invitedby));
                            
                            // This reverses the selectionGame mapping above for the game name received
                            // with the invitation. Example: "Mediterranean Off-Road" is i = 5,
                            // giving island 2 and track 2, or track 3 on a counter course. A name
                            // not found in Game leaves the current choice unchanged.
                            for (int i=0;i<Game.Length;i++) if (GUIQuabetix.tempgame==Game[i]) {
                                selectionGame=i;
                                // i/2 is integer division, so RoundToInt gets a whole number:
                                // games 0-1 give island 0, games 2-3 island 1 and games 4-5 island
                                // 2.
                                selectIsland=Mathf.RoundToInt(i/2);
                                int last;
                                if (GUIQuabetix.tempcountcourse=="true" || GUIQuabetix.tempcountcourse=="True") {countercourse=true;last=1;}
                                else {countercourse=false;last=0;}
                                // (i%2)*2 chooses on-road 0 or off-road 2, and last adds 1 for the
                                // counter course.
                                selectTrack=(i%2)*2+last;
                            }
                            
							GUIQuabetix.opponent=GUIQuabetix.invitedby;
							GUIQuabetix.msgstring=LanguageManager.GetText("ConnectingPleaseWait");
							// Setting invited and hidesome keeps the dialog open with only the
							// connecting message while Gotoplay(2) runs.
							GUIQuabetix.invited=GUIQuabetix.username;
							GUIQuabetix.hidesome=true;
							StartCoroutine(GUIQuabetix.instance.Gotoplay(2));
						}
                        if (GUI.Button(new Rect(maxwidth*0.5f+55,maxheight*0.5f+60,95,60),LanguageManager.GetText("No"))) {
							// Declining clears invitedby; if invited is also empty, the friends
							// list comes back on the next frame.
							StartCoroutine(GUIQuabetix.instance.SendMsg (GUIQuabetix.protocol+" Invitation denied from "+GUIQuabetix.username+" to "+GUIQuabetix.invitedby));
							GUIQuabetix.msgstring=string.Empty;
							GUIQuabetix.invitedby=string.Empty;
						}
						
					}
					else if(!GUIQuabetix.hidesome) {
                        // Fires on Cancel or once 30 s have passed since inviteTime. Clearing
                        // invited and invitedby returns the panel to the friends list.
                        if (GUI.Button(new Rect(maxwidth*0.5f-10,maxheight*0.5f+60,120,60),"Cancel") || Time.time-inviteTime>30){ //Cancel or time out
							StartCoroutine(GUIQuabetix.instance.SendMsg (GUIQuabetix.protocol+" Invitation cancelled from "+GUIQuabetix.username+" to "+GUIQuabetix.invited));
							GUIQuabetix.msgstring=string.Empty;
							GUIQuabetix.invited=string.Empty;
							GUIQuabetix.invitedby=string.Empty;
						}
                        // In the same frame as a timeout cancel, this also shows InvitationTimeOut
                        // and fades it out, but only while proxyUse is false; it then sets
                        // proxyUse.
                        if (Time.time-inviteTime>30 && !proxyUse) {
							proxyUse=true;
							GUIQuabetix.errorstring=LanguageManager.GetText("InvitationTimeOut");
							StartCoroutine (GUIQuabetix.instance.FadeMessage());
						}
					}

				}
			}
		} // End of else
        GUI.skin=skinrest;
        music=GUI.Toggle(new Rect(maxwidth/2+400,maxheight/2-80,300,60),music,LanguageManager.GetText("Play Music"));
        noshadows=GUI.Toggle(new Rect(maxwidth/2+400,maxheight/2-10,300,60),noshadows,LanguageManager.GetText("Faster Render"));
        showOverlay=GUI.Toggle(new Rect(maxwidth/2+400,maxheight/2-150,300,60),showOverlay,LanguageManager.GetText("Show Instructions"));
        manualGear=GUI.Toggle(new Rect(maxwidth/2+400,maxheight/2-220,300,60),manualGear,LanguageManager.GetText("Manual Gear"));
        // The Pro Racer toggle is drawn only in mode 1.
        if (selectionMode!=1) GUI.enabled=false;
		if(selectionMode==1)proracer=GUI.Toggle(new Rect(maxwidth/2+400,maxheight/2+130,300,60),proracer,LanguageManager.GetText("Pro Racer"));
        if (selectionMode!=1) GUI.enabled=true;
        // The New Island toggle accepts input only on island 0; on other islands it stays visible
        // but greyed out.
        if (selectIsland!=0) GUI.enabled=false;
		newisland=GUI.Toggle(new Rect(maxwidth/2+400,maxheight/2+60,300,60),newisland,LanguageManager.GetText("New Island"));
        if (selectIsland!=0) GUI.enabled=true;
        if (hideoptions) GUI.enabled=true;
        
        // Moving to mode 0 or 1 from any other mode sets gamestate to "RESTART"; moving into
        // online mode does not.
        if (selectionMode!=2 && selectionMode!=prevMode) GUINavegation.gamestate="RESTART";
        prevMode=selectionMode;

        GUI.skin = skinrest;
        // Shown when the published major version differs from the local one, but not when
        // GUIAbout.unibill is set or on mobile.
        if (PlayIntroSound.publmayorversion!=PlayIntroSound.mayorversion && !GUIAbout.unibill && !PlayIntroSound.isMobile){
            if (GUI.Button(new Rect(maxwidth/2-120,maxheight-130,240,60),"Download New Version")){
                // Each desktop platform opens its own download archive; Linux passes the link to
                // xdg-open through a shell call instead of Application.OpenURL.
                if (Application.platform==RuntimePlatform.OSXPlayer) Application.OpenURL ("http://www.racing-studio.example/IslandRacer/downloads/MacOSX/IslandRacer.zip");
                if (Application.platform==RuntimePlatform.WindowsPlayer) Application.OpenURL ("http://www.racing-studio.example/IslandRacer/downloads/Windows/IslandRacer.zip");
                if (Application.platform==RuntimePlatform.LinuxPlayer) Boo.Lang.Builtins.shell("xdg-open", "http://www.racing-studio.example/IslandRacer/downloads/Linux/IslandRacer.zip");
            }
        }
        // Input is turned back on here so the language flags accept input no matter which locks
        // were set above.
        GUI.enabled=true;
        GUI.skin = skinFlags[0];
        // The twelve flag grids use the same offset scheme as the mode grids above.
        // skinFlags needs at least twelve skins, and defaultLanguage ends up in 0..11.
        defaultLanguage=GUI.SelectionGrid(new Rect(maxwidth/2-360,maxheight-60,60,60),defaultLanguage,new string[]{string.Empty},1);
        GUI.skin = skinFlags[1];
        defaultLanguage=1+GUI.SelectionGrid(new Rect(maxwidth/2-300,maxheight-60,60,60),defaultLanguage-1,new string[]{string.Empty},1);
        GUI.skin = skinFlags[2];
        defaultLanguage=2+GUI.SelectionGrid(new Rect(maxwidth/2-240,maxheight-60,60,60),defaultLanguage-2,new string[]{string.Empty},1);
        GUI.skin = skinFlags[3];
        defaultLanguage=3+GUI.SelectionGrid(new Rect(maxwidth/2-180,maxheight-60,60,60),defaultLanguage-3,new string[]{string.Empty},1);
        GUI.skin = skinFlags[4];        
        defaultLanguage=4+GUI.SelectionGrid(new Rect(maxwidth/2-120,maxheight-60,60,60),defaultLanguage-4,new string[]{string.Empty},1);
        GUI.skin = skinFlags[5];
        defaultLanguage=5+GUI.SelectionGrid(new Rect(maxwidth/2-60,maxheight-60,60,60),defaultLanguage-5,new string[]{string.Empty},1);     
        GUI.skin = skinFlags[6];
        defaultLanguage=6+GUI.SelectionGrid(new Rect(maxwidth/2-0,maxheight-60,60,60),defaultLanguage-6,new string[]{string.Empty},1);           
        GUI.skin = skinFlags[7];
        defaultLanguage=7+GUI.SelectionGrid(new Rect(maxwidth/2+60,maxheight-60,60,60),defaultLanguage-7,new string[]{string.Empty},1);     
        GUI.skin = skinFlags[8];
        defaultLanguage=8+GUI.SelectionGrid(new Rect(maxwidth/2+120,maxheight-60,60,60),defaultLanguage-8,new string[]{string.Empty},1);            
        GUI.skin = skinFlags[9];
        defaultLanguage=9+GUI.SelectionGrid(new Rect(maxwidth/2+180,maxheight-60,60,60),defaultLanguage-9,new string[]{string.Empty},1);           
        GUI.skin = skinFlags[10];
        defaultLanguage=10+GUI.SelectionGrid(new Rect(maxwidth/2+240,maxheight-60,60,60),defaultLanguage-10,new string[]{string.Empty},1);    
        GUI.skin = skinFlags[11];
        defaultLanguage=11+GUI.SelectionGrid(new Rect(maxwidth/2+300,maxheight-60,60,60),defaultLanguage-11,new string[]{string.Empty},1);                
        // LoadLanguage runs as a coroutine, so the new text may appear a few frames later.
        if (defaultLanguage!=prevLang) StartCoroutine(LanguageManager.LoadLanguage(defaultLanguage));
        prevLang=defaultLanguage;
        selectionLanguage=defaultLanguage;
        // These arrays are rebuilt on every pass, so the labels follow the loaded language once
        // LoadLanguage has finished.
        GameMode = new string[]{LanguageManager.GetText("SettingsPractice"), LanguageManager.GetText("SettingsMatch"), LanguageManager.GetText("SettingsOnline")};
        Island = new string[]{LanguageManager.GetText("RandIsland"), LanguageManager.GetText("TropIsland"), LanguageManager.GetText("MedIsland")};
        Track = new string[]{LanguageManager.GetText("TrOn-RoadReg"), LanguageManager.GetText("TrOn-RoadCou"), LanguageManager.GetText("TrOff-RoadReg"), LanguageManager.GetText("TrOff-RoadCou")};
        }
    }
