/*
 * Plays the intro sound while loading saved settings, checking the license, and fetching version
 * numbers, then moves to the next scene. Start fires the InitializeGame coroutine, which sets the
 * static allchecks flag only when its work is done. Update waits for the sound to stop, for
 * allchecks, and for LanguageManager.allDone before loading Settings, About or the chosen game
 * scene. After about 15 scaled seconds, Update loads a scene whether or not those checks have
 * finished. OnGUI draws a status message and, for the Web store, a download button when the
 * published major version differs from the local one.
 */
using System;
using System.Collections;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class PlayIntroSound : MonoBehaviour {
	private const uint SteamAppIdPlaceholder = 0;
	/// <summary>
	/// Set once InitializeGame has finished. Update reads it to decide when to leave this scene.
	/// </summary>
	[System.NonSerialized]
	public static bool allchecks;
	[System.NonSerialized]
	public static bool isMobile;
	[System.NonSerialized]
	public static string mayorversion;
	[System.NonSerialized]
	public static string publishedversion;
	[System.NonSerialized]
	public static string publmayorversion;
	[System.NonSerialized]
	public static string previousversion;
	public AppStore appStore;
	public GUIStyle CustomText;
	public GUISkin skinrest;
	private string messageString;
	private string theresult;
	/// <summary>
	/// Set to false in Start and not read anywhere else in this class.
	/// </summary>
	private bool updating;
	private float upgprogress;
	private bool steamInit;
	public PlayIntroSound() => messageString = string.Empty;
	[System.NonSerialized]
	public static string gameNameKEY = "Island";
	[System.NonSerialized]
	public static string gameNameURL = "IslandRacer";
	[System.NonSerialized]
	public static string gameNameZIP = "Island Racer";
	[System.NonSerialized]
	public static string gameversion = "4.3.0.0";
	[System.NonSerialized]
	public static string thecode = string.Empty;
	[System.NonSerialized]
	public static string theemail = string.Empty;
	/// <summary>
	/// GUIAbout.unibill is true only for stores whose enum value lies strictly between zero and
	/// Preview. It also hides the key-code prompt in InitializeGame.
	/// </summary>
	public virtual void Awake() {
		if (appStore > 0 && appStore < AppStore.Preview)
			GUIAbout.unibill = true;
		else
			GUIAbout.unibill = false;
		GUIAbout.appStore = appStore;
	}
	public virtual void Start() {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) isMobile = true;
		if (isMobile)  GUISettingss.showControls = true;  else GUISettingss.showControls = false;
		updating = false;
		allchecks = false;
		GUISettingss.gamePad = InputManager.SetPad();
		StartCoroutine(InitializeGame());
	}
	/// <summary>
	/// The coroutine runs every step in order and yields for network requests and waits. The
	/// Unlocked and Steam stores return early, so they skip the email key checks and the Web
	/// version fetch.
	/// </summary>
	public virtual IEnumerator InitializeGame() {
		if (!GetComponent<AudioSource>().isPlaying) GetComponent<AudioSource>().Play();
		gameversion = "4.3.0.0";
		publishedversion = gameversion;
		mayorversion = "12";
		publmayorversion = mayorversion;
		GUIAbout.coincharged = false;
		theemail = string.Empty;
		thecode = string.Empty;
		// selectionGame picks both the island and the track. Example: game 5 with countercourse on
		// gives selectIsland 5/2 = 2 by integer division, so the rounding has no effect. It gives
		// selectTrack 5 % 2 * 2 + 1 = 3.
		GUISettingss.selectionGame = PlayerPrefs.GetInt("Game", 3);
		GUISettingss.selectionMode = PlayerPrefs.GetInt("Mode", 0);
		// Mode 2 is never restored from prefs and falls back to mode 1.
		if (GUISettingss.selectionMode == 2) GUISettingss.selectionMode = 1;
		GUISettingss.selectCar = PlayerPrefs.GetInt("Car", 1);
		// Out-of-range saved car indexes fall back to car 1, so the Car array must hold at least
		// two entries.
		if (GUISettingss.selectCar < 0) GUISettingss.selectCar = 1;
		if (GUISettingss.selectCar >= GUISettingss.Car.Length) GUISettingss.selectCar = 1;
		GUIQuabetix.username = PlayerPrefs.GetString("Username", "Username");
		GUIQuabetix.password = PlayerPrefs.GetString("Password", string.Empty);
		if (GUISettingss.selectionGame < 2) GUISettingss.showsettings = true; else GUISettingss.showsettings = false;
		GUISettingss.music = PlayerPrefs.GetInt("Music", 1) == 1;
		GUISettingss.newisland = PlayerPrefs.GetInt("Randomizer", 1) == 1;
		GUISettingss.showOverlay = PlayerPrefs.GetInt("ShowInstructions", 1) == 1;
		GUISettingss.countercourse = PlayerPrefs.GetInt("CounterCourse", 0) == 1;
		GUISettingss.proracer = PlayerPrefs.GetInt("ProRacer", 0) == 1;
		GUISettingss.noshadows = PlayerPrefs.GetInt("FasterRender", 0) == 1;
		GUISettingss.volumeFX = PlayerPrefs.GetFloat("VolumeFX", 1f);
		GUISettingss.manualGear = PlayerPrefs.GetInt("ManualGear", 0) == 1;
		GUISettingss.selectIsland = Mathf.RoundToInt(GUISettingss.selectionGame / 2);
		int courseOffset;
		if (GUISettingss.countercourse) courseOffset = 1; else courseOffset = 0;
		GUISettingss.selectTrack = GUISettingss.selectionGame % 2 * 2 + courseOffset;
		// The run count is raised and saved on every launch before the start event is logged.
		Analytiks.runs = PlayerPrefs.GetInt("Runs", 0);
		Analytiks.runs++;
		PlayerPrefs.SetInt("Runs", Analytiks.runs);
		Analytiks.totalsessions = PlayerPrefs.GetInt("TotalSessions", 0);
		StartCoroutine(Analytiks.LogEvent("Start Game"));
		// The default language goes through three steps. TresDm starts at index 5. A system
		// language found among the first 12 langNames replaces it. Any saved Language pref
		// overrides both.
		int defaultLanguage = 0;
		if (appStore == AppStore.TresDm) defaultLanguage = 5;
		string systemLanguage = Application.systemLanguage.ToString();
		for (int i = 0; i < 12; i++) if (LanguageManager.langNames[i] == systemLanguage) defaultLanguage = i;
		GUISettingss.defaultLanguage = PlayerPrefs.GetInt("Language", defaultLanguage);
		string defaultVersions = "Arabic,0\nChinese,0\nEnglish,0\nFrench,0\nGerman,0\nHindi,0\nItalian,0\nJapanese,0\nKorean,0\nPortuguese,0\nRussian,0\nSpanish,0";
		GUISettingss.langsVersions = PlayerPrefs.GetString("LangVersions", defaultVersions);
		// A stored list shorter than 50 characters is treated as damaged and replaced by the
		// built-in list of twelve languages, each at version 0.
		if (GUISettingss.langsVersions.Length < 50) GUISettingss.langsVersions = defaultVersions;
		if (GUISettingss.langsVersions == null) GUISettingss.langsVersions = defaultVersions;
		if (appStore == AppStore.Unlocked) {
			GUIAbout.unlocked = true;
			allchecks = true;
			yield break;
		}
		if (appStore == AppStore.Steam) {
			// Two frames pass after SteamAPI.Init before the subscription is queried.
			steamInit = SteamAPI.Init();
			yield return null;
			yield return null;
			if (steamInit) {
				Debug.Log("Steam API Initialized");
				AppId_t appId = new AppId_t(SteamAppIdPlaceholder);
				GUIAbout.unlocked = SteamApps.BIsSubscribedApp(appId);
			} else {
				Debug.Log("Steam API not Initialized");
				GUIAbout.unlocked = false;
			}
			allchecks = true;
			yield break;
		}
		theemail = PlayerPrefs.GetString("Email", string.Empty);
		thecode = PlayerPrefs.GetString("KeyCode", string.Empty);
		// The wait scales with Time.timeScale, so it lasts one second at normal speed.
		yield return new WaitForSeconds(1 * Time.timeScale);
		// Emails of six characters or fewer skip every key check and leave the game locked.
		// Otherwise the code tries three key kinds in this order: a Subscription code, a
		// PayPerPlay code, then the per-game key built from gameNameKEY.
		if (theemail.Length > 6) {
			string mykeycode = GUIAbout.generatePassword(theemail, "Subscription");
			WWW www = null;
			string[] parts = null;
			string expiration = null;
			string status = null;
			string[] macs = null;
			// On mobile the list holds one null entry, so only the device identifier can match the
			// server's answer.
			if (isMobile) macs = new string[1]; else macs = MacFinder.GetMacAddress();
			if (mykeycode == thecode) {
				WWWForm form = new WWWForm();
				form.AddField("id", "null");
				form.AddField("Key", thecode);
				www = new WWW(GUIAbout.thesaddress, form);
				yield return www;
				// The server reply is split on '>' after every "<br" is removed. Example:
				// "a>ID<br>E<br>VALID" becomes "a>ID>E>VALID". That gives parts[1] "ID", the
				// registered machine; parts[2] "E", the expiration; and parts[3] "VALID", the
				// status.
				if (!string.IsNullOrEmpty(www.error)) theresult = "Error"; else {
					theresult = www.text;
					if (theresult != null && theresult != string.Empty) {
						theresult = theresult.Replace("<br", string.Empty);
						parts = theresult.Split(">"[0]);
						theresult = parts[1];
						expiration = parts[2];
						status = parts[3];
					}
				}
				// A second request is sent after two scaled seconds, but only when the first left
				// theresult null. An empty reply counts as "not registered" and is not retried.
				if (theresult == null) {
					www = new WWW(GUIAbout.thesaddress, form);
					yield return new WaitForSeconds(2 * Time.timeScale);
					yield return www;
					if (!string.IsNullOrEmpty(www.error)) theresult = "Error"; else {
						theresult = www.text;
						if (theresult != null && theresult != string.Empty) {
							theresult = theresult.Replace("<br", string.Empty);
							parts = theresult.Split(">"[0]);
							theresult = parts[1];
							expiration = parts[2];
							status = parts[3];
						}
					}
				}
				if (theresult == string.Empty) messageString = LanguageManager.GetText("IntroNotRegistered");
				if (theresult == "Error") messageString = LanguageManager.GetText("IntroValidate");
				// The subscription applies only when the registered machine, upper-cased, is one
				// of this computer's MAC addresses or equals the device identifier. Only the VALID
				// status unlocks the game and records the expiration.
				if (Containss(macs, theresult.ToUpper()) || theresult == (SystemInfo.deviceUniqueIdentifier)) { if (status == "EXPIRED") messageString = LanguageManager.GetText("IntroExpired"); }
				if (Containss(macs, theresult.ToUpper()) || theresult == (SystemInfo.deviceUniqueIdentifier)) { if (status == "VALID") { GUIAbout.unlocked = true; GUIAbout.expiration = expiration; } }
				// A non-empty reply naming some other machine shows the other-computer message.
				// "Unassigned", empty and "Error" replies do not show it.
				if (theresult != null && theresult != "Error" && !Containss(macs, theresult.ToUpper()) && theresult != (SystemInfo.deviceUniqueIdentifier) && theresult != string.Empty && theresult != "Unassigned") messageString = LanguageManager.GetText("IntroComputer");
				Debug.Log("Subscription Unlocked: " + (GUIAbout.unlocked));
			} else {
				// Koins are cleared first, so a failed or mismatched pay-per-play check leaves
				// zero coins.
				GUIAbout.koins = 0;
				string othercode = GUIAbout.generatePassword(theemail, "PayPerPlay");
				int converted = 0;
				if (othercode == thecode) {
					WWWForm form = new WWWForm();
					form.AddField("id", "null");
					form.AddField("Key", thecode);
					www = new WWW(GUIAbout.thepaddress, form);
					yield return www;
					string[] coinParts;
					if (!string.IsNullOrEmpty(www.error)) theresult = "Error"; else {
						theresult = www.text;
						if (theresult != null && theresult != string.Empty) {
							theresult = theresult.Replace("<br", string.Empty);
							coinParts = theresult.Split(">"[0]);
							theresult = coinParts[1];
							converted = UnityScript.Lang.UnityBuiltins.parseInt(coinParts[2]);
						}
					}
					if (theresult == null) {
						www = new WWW(GUIAbout.thepaddress, form);
						yield return new WaitForSeconds(2 * Time.timeScale);
						yield return www;
						if (!string.IsNullOrEmpty(www.error)) theresult = "Error"; else {
							theresult = www.text;
							if (theresult != null && theresult != string.Empty) {
								theresult = theresult.Replace("<br", string.Empty);
								coinParts = theresult.Split(">"[0]);
								theresult = coinParts[1];
								converted = UnityScript.Lang.UnityBuiltins.parseInt(coinParts[2]);
							}
						}
					}
					if (theresult == string.Empty) messageString = LanguageManager.GetText("IntroNotRegistered");
					if (theresult == "Error") messageString = LanguageManager.GetText("IntroCoinsValidate");
					// A matching machine receives the coin count from the reply's third field. A
					// count below 1 is reported as finished and stored as zero.
					if (Containss(macs, theresult.ToUpper()) || theresult == (SystemInfo.deviceUniqueIdentifier)) { GUIAbout.koins = converted; if (converted < 1) { messageString = LanguageManager.GetText("IntroCoinsFinished"); GUIAbout.koins = 0; } }
					if (theresult != null && theresult != "Error" && !Containss(macs, theresult.ToUpper()) && theresult != (SystemInfo.deviceUniqueIdentifier) && theresult != string.Empty && theresult != "Unassigned") messageString = LanguageManager.GetText("IntroComputer");
					Debug.Log("Koins Unlocked: " + (GUIAbout.koins));
				} else {
					othercode = GUIAbout.generatePassword(theemail, gameNameKEY);
					if (othercode != thecode)
					{
						GUIAbout.unlocked = false;
						if (!GUIAbout.unibill)messageString = LanguageManager.GetText("IntroEmailKeyCode");
					} else {
						// The dashboard player unlocks on a matching key without contacting the
						// server.
						if (Application.platform == RuntimePlatform.OSXDashboardPlayer) {
							GUIAbout.unlocked = true;
						} else {
							WWWForm pform = new WWWForm();
							pform.AddField("id", "null");
							pform.AddField("Game", gameNameZIP);
							pform.AddField("Key", thecode);
							www = new WWW(GUIAbout.themaddress, pform);
							yield return www;
							// The reply is used unsplit and compared as a whole against the
							// machine identifiers.
							if (!string.IsNullOrEmpty(www.error)) theresult = "Error"; else theresult = www.text;
							if (theresult == null) {
								www = new WWW(GUIAbout.themaddress, pform);
								yield return new WaitForSeconds(2 * Time.timeScale);
								yield return www;
								if (!string.IsNullOrEmpty(www.error)) theresult = "Error"; else theresult = www.text;
							}
							if (theresult == string.Empty) {
								messageString = LanguageManager.GetText("IntroNotRegistered");
								GUIAbout.unlocked = false;
							}
							// A failed request leaves the game unlocked once the key has matched
							// locally.
							if (theresult == "Error") GUIAbout.unlocked = true;
							if (Containss(macs, theresult.ToUpper()) || theresult == (SystemInfo.deviceUniqueIdentifier)) GUIAbout.unlocked = true;
							if (theresult != null && theresult != "Error" && !Containss(macs, theresult.ToUpper()) && theresult != (SystemInfo.deviceUniqueIdentifier) && theresult != string.Empty && theresult != "Unassigned") {
								messageString = LanguageManager.GetText("IntroComputer");
								GUIAbout.unlocked = false;
							}
						}
					}
				}
			}
		} else {
			GUIAbout.unlocked = false;
		}
		// If a fetch fails, the local values set at the start of InitializeGame stay in place.
		// Equal major versions then hide the download button in OnGUI.
		if (appStore == AppStore.Web) {
			WWW versionWww = new WWW("http://www.game-site.example/" + gameNameURL + "/downloads/version.txt");
			yield return versionWww;
			if (string.IsNullOrEmpty(versionWww.error)) publishedversion = versionWww.text;
			versionWww = new WWW("http://www.game-site.example/" + gameNameURL + "/downloads/mayorversion.txt");
			yield return versionWww;
			if (string.IsNullOrEmpty(versionWww.error)) publmayorversion = versionWww.text;
		}
		allchecks = true;
	}
	public virtual void OnGUI() {
		float xwidth = Screen.width;
		float yheight = Screen.height;
		// Screens narrower than widthLimit are drawn in a virtual space widthLimit wide and scaled
		// down uniformly. Example: with a widthLimit of 1000 on an 800x600 screen, the scale is
		// 0.8 and the layout space is 1000x750.
		if (Screen.width < GUISettingss.widthLimit) {
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.AngleAxis(0, new Vector3(0, 1, 0)), new Vector3(1f * Screen.width / GUISettingss.widthLimit, 1f * Screen.width / GUISettingss.widthLimit, 1));
			xwidth = GUISettingss.widthLimit;
			yheight = GUISettingss.widthLimit * Screen.height / Screen.width;
		}
		GUI.skin = skinrest;
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(xwidth / 2 - 200, yheight - 180, 400, 50), messageString);
		if (appStore == AppStore.Web && publmayorversion != mayorversion) {
			if (GUI.Button(new Rect(xwidth / 2 - 130, yheight - 80, 260, 60), LanguageManager.GetText("Download New Version"))) {
				if (Application.platform == RuntimePlatform.OSXPlayer) Application.OpenURL("http://www.game-site.example/" + gameNameURL + "/downloads/MacOSX/" + gameNameURL + ".zip");
				if (Application.platform == RuntimePlatform.WindowsPlayer) Application.OpenURL("http://www.game-site.example/" + gameNameURL + "/downloads/Windows/" + gameNameURL + ".zip");
				if (Application.platform == RuntimePlatform.LinuxPlayer) Boo.Lang.Builtins.shell("xdg-open", "http://www.game-site.example/" + gameNameURL + "/downloads/Linux/" + gameNameURL + ".zip");
			}
		}
		// The label style belongs to the shared skin, so its alignment is reset after drawing.
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
	}
	/// <summary>
	/// Replace the static email or key code with a string passed in from outside.
	/// </summary>
	public virtual void _EmailCallback(string pref_string) => theemail = pref_string;
	public virtual void _KeyCodeCallback(string pref_string) => thecode = pref_string;
	/// <summary>
	/// Destroy takes effect at the end of the frame, so the scene loads below still run in this
	/// call. TresDm builds that are not unlocked go to About, not the game.
	/// </summary>
	public virtual void Update() {
		if (!GetComponent<AudioSource>().isPlaying && allchecks && LanguageManager.allDone) {
			Destroy(gameObject);
			if (GUISettingss.showsettings) SceneManager.LoadScene("Settings");
			if (appStore == AppStore.TresDm && !GUIAbout.unlocked) SceneManager.LoadScene("About"); else if (!GUISettingss.showsettings) SceneManager.LoadScene(GUISettingss.Game[GUISettingss.selectionGame]);
		}
		// Time.time counts seconds since launch. Past the scaled limit, the per-game key is
		// checked locally one last time, and a scene loads even if allchecks is still false.
		if (Time.time > (15 * Time.timeScale)) {
			if (!GUIAbout.unlocked && theemail.Length > 6) {
				string mycode = GUIAbout.generatePassword(theemail, gameNameKEY);
				if (mycode == thecode) GUIAbout.unlocked = true;
			}
			if (appStore == AppStore.TresDm && !GUIAbout.unlocked) Application.LoadLevel("About"); else SceneManager.LoadScene(GUISettingss.Game[GUISettingss.selectionGame]);
		}
	}
	/// <summary>
	/// Scans the whole array without stopping early and returns true if any element equals palabra.
	/// Null elements never match a non-null string.
	/// </summary>
	public virtual bool Containss(string[] arreglo, string palabra) {
		bool esta = false;
		for (int x = 0; x < arreglo.Length; x++) if (arreglo[x] == palabra) esta = true;
		return esta;
	}
}
