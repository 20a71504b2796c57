/*
 * Drives the game's menu scenes through the test engine: it loads scenes, runs frames or game
 * seconds, clicks screen points or sends named "mouse" commands, then checks the drawn GUI lines
 * and the game's static fields. Because the choices live in statics, both the constructor and
 * Dispose call Defaults, so each test starts from the same state. NoRace swaps a race scene's
 * factory for one with navigation only, so a test can see the race scene become active without
 * building the race. Several tests restart the engine to show that the choices come back from
 * saved prefs.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start and the menus, through the example's scenes and commands.</summary>
public class MenuTests : Play, IDisposable {
	public MenuTests() => Defaults();

	void IDisposable.Dispose() { Defaults(); Dispose(); }

	// The game keeps its choices in statics: each test starts, and leaves, them as a fresh start has them.
	static void Defaults() {
		GUISettingss.defaultLanguage = 0;
		// LoadLanguage is an enumerator; stepping it with MoveNext until it ends runs every step
		// at once, without frames, so the language 0 texts are ready before any test reads them.
		for (IEnumerator e = LanguageManager.LoadLanguage(0); e.MoveNext();) { }
		(GUISettingss.selectIsland, GUISettingss.selectTrack, GUISettingss.selectCar, GUISettingss.selectedColor, GUISettingss.selectionMode) = (1, 2, 1, 8, 0);
		GUISettingss.music = GUISettingss.newisland = GUIQuabetix.server = true;
		GUISettingss.countercourse = GUISettingss.proracer = GUINavegation.loading = GUIQuabetix.loggedin = GUIQuabetix.hidesome = false;
		GUIQuabetix.invited = GUIQuabetix.invitedby = GUIQuabetix.password = "";
		GUINavegation.gamestate = "RESTART";
	}

	/// <summary>
	/// The 0.05 s of game time lets the Settings GUI draw, so Screen() and At() have lines to read.
	/// </summary>
	static void OpenSettings() { Engine.LoadScene("Settings"); Engine.Run(0.05f); }

	/// <summary>
	/// TextWriter.Null throws away the command's output; this reaches controls by name instead of
	/// by screen position.
	/// </summary>
	static void Mouse(string name) => Host.Execute("mouse " + name, TextWriter.Null);

	/// <summary>
	/// Only Scenes.Navigation() is built for that game, so loading it switches the active scene
	/// without a race.
	/// </summary>
	static void NoRace(string game) => Engine.Scenes[game] = () => Scenes.Navigation();

	[Fact]
	public void TheSplashLoadsTheLanguageAndGoesToTheSavedGameAsALockedTrial() {
		NoRace("Tropical Off-Road");
		LanguageManager.allDone = false;
		Engine.LoadScene("Splash");
		Engine.Run(1.5f);
		Assert.True(LanguageManager.allDone && PlayIntroSound.allchecks);
		Assert.Equal("Splash", Engine.ActiveScene); // the intro still plays
		Engine.Run(4f);
		Assert.Equal("Tropical Off-Road", Engine.ActiveScene);
		Assert.False(GUIAbout.unlocked);

		PlayerPrefs.SetInt("Game", 1); // a randomized island: the splash opens Settings
		Engine.LoadScene("Splash");
		// 5.5 s is the 1.5 s plus 4 s the first splash needed to reach the race.
		Engine.Run(5.5f);
		Assert.Equal("Settings", Engine.ActiveScene);
	}

	[Fact]
	public void AWrongKeyLeavesTheCopyLocked() {
		PlayerPrefs.SetString("Email", "player@example.com");
		PlayerPrefs.SetString("KeyCode", "0000-0000-0000-0000-0000");
		Engine.LoadScene("Splash");
		Engine.Run(1.2f);
		Assert.False(GUIAbout.unlocked);
		Assert.Equal(Text(0, "IntroEmailKeyCode"), At(440, 540));
	}

	[Fact]
	public void SettingsControlsChangeTheChoices() {
		NoRace("Mediterranean Off-Road");
		OpenSettings();
		Assert.Contains("DrawTexture [330,270,60,30] \"<raceLeft>\"", Screen());
		Click(100, 250); // Island: Mediterranean, where the arrows are the other way round
		Engine.Frame();
		Assert.Contains("DrawTexture [330,270,60,30] \"<raceRight>\"", Screen());
		Click(100, 330); // Track: off-road counter course
		Click(100, 410); // Car
		Click(900, 500); // volume a quarter along
		Click(1100, 300); // music off
		Click(1100, 450); // New Island: only on the randomized island
		Engine.Frame();
		// "\\n" is a backslash and an n, not a newline: the label joins the island and track names
		// with those two characters.
		Assert.Equal(Text(0, "MedIsland") + "\\n" + Text(0, "TrOff-RoadCou"), At(170, 220));
		Assert.Contains("DrawTexture [180,220,360,360] \"<track5>\"", Screen());
		Assert.Contains("DrawTexture [330,270,60,30] \"<raceLeft>\"", Screen());
		Assert.Equal("map5", GameObject.Find("IslandMap").GetComponent<Renderer>().sharedMaterial.name);
		// The volume is 0.25 from the slider click, and newisland stays true because the New
		// Island click does nothing on this island.
		Assert.Equal((5, true, 2, 0.25f, false, true), (GUISettingss.selectionGame, GUISettingss.countercourse, GUISettingss.selectCar, GUISettingss.volumeFX, GUISettingss.music, GUISettingss.newisland));
		Assert.DoesNotContain(Screen(), l => l.Contains(Text(0, "Pro Racer")));
		Click(930, 310); // Match: Pro Racer appears
		Click(1100, 520);
		Assert.True(GUISettingss.proracer);
		Mouse("CarRight");
		Mouse("OnlineMode");
		// CarRight moves from car 2 to 3; OnlineMode sets mode 2.
		Assert.Equal((3, 2), (GUISettingss.selectCar, GUISettingss.selectionMode));
		Mouse("PracticeMode");
		Click(600, 300); // the island picture starts the race
		Engine.Frame();
		Assert.Equal("Mediterranean Off-Road", Engine.ActiveScene);
	}

	[Fact]
	public void TheShowroomShowsTheChosenCarInItsColour() {
		OpenSettings();
		Showroom showroom = GameObject.Find("Showroom").GetComponent<Showroom>();
		Texture2D touring = showroom.carTextures[1];
		Color original = touring.GetPixel(0, 1023), kept = touring.GetPixel(0, 0); // the mask takes the paint on the upper half
		Assert.NotNull(GameObject.Find("Touring"));
		Assert.Null(GameObject.Find("Muscle"));
		Click(100, 490); // colour 0: red
		Engine.Frame();
		// Only the upper pixel takes the red; the lower pixel, outside the mask, stays as it was.
		Assert.Equal((Color.red, kept), (touring.GetPixel(0, 1023), touring.GetPixel(0, 0)));
		Click(100, 410); // the next car comes with its own colour
		Engine.Frame();
		Assert.NotNull(GameObject.Find("Rally"));
		Assert.Equal(8, GUISettingss.selectedColor);
		Mouse("CarLeft");
		// Back on car 1, the colour reads 0, the red chosen for it earlier.
		Assert.Equal((1, 0), (GUISettingss.selectCar, GUISettingss.selectedColor));
		for (int i = 0; i < 8; i++) Click(100, 490); // on to colour 8: the original paint
		Engine.Frame();
		Assert.Equal(original, touring.GetPixel(0, 1023));
		Click(1100, 300); // music off
		Engine.Frame();
		AudioSource[] sounds = showroom.GetComponentsInChildren<AudioSource>();
		// With music off, every AudioSource under the showroom has volume 0.
		Assert.All(sounds, s => Assert.Equal(0, s.volume));

		Color[] mask = showroom.masks[1].GetPixels(0);
		// Index 1023 * 1024 + 1 is pixel x 1 in row 1023 of the 1024-wide mask, so it matches
		// GetPixel(1, 1023).
		mask[1023 * 1024 + 1] = new Color(0.5f, 0.5f, 0.5f); // half paint, half original
		showroom.masks[1].SetPixels(mask, 0);
		Color half = touring.GetPixel(1, 1023);
		Click(100, 490); // red
		// From colour 8 one click wraps to 0 (red), as at the first click above, and the next
		// gives 1 (blue).
		Click(100, 490); // then blue
		Engine.Frame();
		// A 0.5 mask mixes half of each: with blue (0, 0, 1), r is half.r * 0.5 and b is half.b *
		// 0.5 + 0.5.
		Assert.Equal((half.r * 0.5f, half.b * 0.5f + 0.5f), (touring.GetPixel(1, 1023).r, touring.GetPixel(1, 1023).b));
	}

	[Fact]
	public void EachFlagSwitchesEveryTextOnScreen() {
		OpenSettings();
		string[] keys = { "Island", "Track", "Car", "Color", "Sounds Volume", "SettingsPractice", "SettingsMatch", "SettingsOnline", "Play Music",
			"Faster Render", "Show Instructions", "Manual Gear", "New Island", "Game", "Settings", "Instructions", "About" };
		for (int i = 0; i < 12; i++) {
			// The twelve flags sit 60 apart from x 310, so i = 11 is at 970, and 910 below is flag
			// 10.
			Click(310 + 60 * i, 690);
			Engine.Run(0.05f);
			Assert.Equal(i, GUISettingss.defaultLanguage);
			// The expected texts are every key in language i plus the island and track label,
			// sorted so that draw order does not matter.
			string[] expected = keys.Select(k => Text(i, k)).Append(Text(i, "TropIsland") + "\\n" + Text(i, "TrOff-RoadReg")).OrderBy(t => t).ToArray();
			// Each line's text lies between its first and last quote; sliders, empty texts and
			// texture names in angle brackets are dropped, so equality means every text is shown
			// in that language and none is extra.
			string[] shown = Screen().Where(l => !l.StartsWith("HorizontalSlider")).Select(l => l.Substring(l.IndexOf('"') + 1, l.LastIndexOf('"') - l.IndexOf('"') - 1))
				.Where(t => t != "" && !t.StartsWith("<")).OrderBy(t => t).ToArray();
			Assert.Equal(expected, shown);
		}
		Click(910, 690); // Arabic: the instruction texts are laid out right-aligned
		Engine.Run(0.05f);
		Engine.LoadScene("Instructions");
		Engine.Frame();
		Assert.All(new[] { "HowToPlay", "HowToPlayTitle", "DuringGame", "DuringGameTitle", "PlayingOnline", "PlayingOnlineTitle" },
			n => Assert.Equal((TextAlignment.Right, TextAnchor.UpperRight), (GameObject.Find(n).GetComponent<TextMesh>().alignment, GameObject.Find(n).GetComponent<TextMesh>().anchor)));
		Assert.Equal(Text(10, "DuringGameTitleInst"), GameObject.Find("DuringGameTitle").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void NavigationSwitchesScenesAndTheNextStartRestoresTheSavedChoices() {
		NoRace("Mediterranean Off-Road");
		OpenSettings();
		Click(700, 30);
		Assert.Equal("Instructions", Engine.ActiveScene);
		Click(820, 30);
		Assert.Equal("About", Engine.ActiveScene);
		Click(580, 30);
		Assert.Equal("Settings", Engine.ActiveScene);
		Click(100, 250); // Mediterranean
		Click(100, 330); // off-road counter course
		Click(100, 410); // car 2
		Click(930, 310); // match
		Click(1100, 160); // manual gear
		Click(490, 690); // French
		Click(460, 30); // Game saves and starts the race
		Assert.Equal("Mediterranean Off-Road", Engine.ActiveScene);

		// Reset, RegisterAll and Defaults make a fresh start, so the values read after the splash
		// can only come from the saved prefs.
		Engine.Reset();
		Scenes.RegisterAll();
		Defaults();
		Engine.LoadScene("Splash");
		Engine.Run(0.1f);
		// French at x 490 is flag 3 (310 + 60 * 3); mode 1 is Match, as the radio test below maps
		// y 310 to mode 1.
		Assert.Equal((2, 3, 5, 2, 1, 3, true), (GUISettingss.selectIsland, GUISettingss.selectTrack, GUISettingss.selectionGame,
			GUISettingss.selectCar, GUISettingss.selectionMode, GUISettingss.defaultLanguage, GUISettingss.manualGear));
		Assert.Equal(Text(3, "Island"), LanguageManager.GetText("Island"));
	}

	[Fact]
	public void QuittingSavesThePrefsButNoPassword() {
		OpenSettings();
		GUIQuabetix.password = "secret"; // as typed for a login
		Click(1100, 300); // music off
		Host.Execute("quit", TextWriter.Null);
		Assert.True(Engine.Quitted);
		Engine.Reset();
		// The fallback of 1 makes a missing Music pref fail the check; only the saved 0 passes.
		Assert.Equal(0, PlayerPrefs.GetInt("Music", 1));
		Assert.DoesNotContain("secret", File.ReadAllText(Path.Combine(Home, ".game-prefs")));
	}

	[Fact]
	public void InstructionsArrowsKeysCameraAndLetters() {
		Engine.LoadScene("Instructions");
		GameObject.Find("Main Camera").transform.rotation = Quaternion.Euler(-5, -5, 0); // placed tilted up and turned left
		Engine.Frame();
		// DeltaAngle turns 355 into -5, and rounding removes float noise from the camera's stored
		// angles.
		Assert.Equal((-5f, -5f), (Mathf.Round(Mathf.DeltaAngle(0, InstructionsCameraControl.y)), Mathf.Round(Mathf.DeltaAngle(0, InstructionsCameraControl.x))));
		Transform cylinder = GameObject.Find("Cylinder").transform;
		Mouse("ScrollRight");
		Engine.Run(2.1f);
		Assert.Equal(120f, cylinder.eulerAngles.y, 0.1f);

		GameObject key = GameObject.Find("KeyUp");
		TextMesh description = GameObject.Find("KeyDescription").GetComponent<TextMesh>();
		// SendMessage calls the key's mouse handlers directly, without moving a pointer.
		key.SendMessage("OnMouseEnter");
		Assert.Equal(Text(0, "Accelerate"), description.text);
		key.SendMessage("OnMouseExit");
		Assert.Equal(Text(0, "Keyboard Driving"), description.text);

		Input.SetKey("up", true);
		Input.SetKey("left", true);
		Engine.Run(0.5f);
		Input.SetKey("up", false);
		Input.SetKey("left", false);
		Vector3 view = GameObject.Find("Main Camera").transform.eulerAngles;
		// Half a second of held keys goes past the limits, so both angles stop at 20.
		Assert.Equal((20f, 20f), (Mathf.Round(view.x), Mathf.Round(view.y))); // held past the limits

		Transform letter = GameObject.Find("Letter0").transform;
		Mouse("Letter0");
		Engine.Run(1f);
		Assert.InRange(letter.eulerAngles.y, 100f, 160f); // two degrees a frame, once round
		Engine.Run(2.5f);
		// After 3.5 s the letter is back to 0 degrees within 0.1.
		Assert.Equal(0f, Mathf.DeltaAngle(0, letter.eulerAngles.y), 0.1f);
	}

	[Fact]
	public void ModeGridsActAsOneRadioGroupAndAnOfflineModeRestartsTheGame() {
		OpenSettings();
		GUINavegation.gamestate = "FINISHED"; // as an online game leaves it
		// Each pair is a click height and the mode it selects.
		foreach ((int y, int mode) in new[] { (370, 2), (310, 1), (250, 0) }) {
			Click(930, y);
			Engine.Frame();
			Assert.Equal(mode, GUISettingss.selectionMode);
			// Exactly one grid line at x 870 is marked selected, at y 220 + 60 * mode (mode 1
			// gives 280), so the three grids act as one group.
			Assert.Equal(new[] { 220 + 60 * mode }, Screen().Where(l => l.StartsWith("SelectionGrid [870,") && l.Contains("selected"))
				.Select(l => int.Parse(l.Split(',')[1])));
		}
		// Choosing an offline mode turned the FINISHED state back into RESTART.
		Assert.Equal("RESTART", GUINavegation.gamestate);
	}

	[Fact]
	public void AcceptingAnInvitationTakesIslandAndTrackFromItsGameName() {
		OpenSettings();
		(GUISettingss.selectionMode, GUIQuabetix.loggedin, GUIQuabetix.invitedby) = (2, true, "Trial123");
		(GUIQuabetix.tempgame, GUIQuabetix.tempcountcourse) = ("Mediterranean Off-Road", "True");
		Engine.Frame();
		Click(600, 440); // Yes
		Engine.Frame();
		// The game name "Mediterranean Off-Road" with "True" gives island 2, track 3, game 5 and
		// counter course on, the same values the Settings clicks set in the navigation test.
		Assert.Equal((2, 3, 5, true), (GUISettingss.selectIsland, GUISettingss.selectTrack, GUISettingss.selectionGame, GUISettingss.countercourse));
	}
}
