// The scenes the host builds: each builder creates the objects that scene's scripts look up, with
// blank placeholder art (textures, skins, materials, clips with a length).
using System;
using UnityEngine;

public static partial class Scenes {
	/// <summary>
	/// The store handed to the splash's intro.
	/// </summary>
	public static AppStore Store = AppStore.quabetix;

	/// <summary>
	/// Settings is registered here, and RegisterMenus, called next, replaces it with a builder that
	/// also makes the showroom world, so the order of these calls matters.
	/// </summary>
	public static void RegisterAll() {
		Engine.LayerNames[9] = "Car";
		Engine.Scenes["Splash"] = Splash;
		Engine.Scenes["Settings"] = Settings;
		RegisterMenus();
		RegisterIslands();
		RegisterRace();
	}

	// Each group of scenes registers its builders in its own file.
	static partial void RegisterMenus();
	static partial void RegisterIslands();
	static partial void RegisterRace();
	/// <summary>The race's part of a game scene (cars, camera, HUD), added by the race's builders.</summary>
	static partial void AddRace(GameObject spawn);

	// Placeholder art.
	public static Texture2D Tex(string name, int size = 4) => new Texture2D(size, size) { name = name };
	public static GUISkin Skin(string name) => new GUISkin { name = name };
	public static AudioClip Clip(string name, float length) => new AudioClip(name, length);

	/// <summary>
	/// The position is set after parenting, so it is relative to the parent, or a world position
	/// when there is none.
	/// </summary>
	public static GameObject Make(string name, Transform parent = null, Vector3 position = default) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	/// <summary>
	/// The setter runs right after the component is added, before the caller gets it back.
	/// </summary>
	public static T Add<T>(GameObject go, Action<T> set = null) where T : Component {
		T c = go.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	/// <summary>
	/// Names run from name0 to name(count-1), so Texs("win", 12) gives win0 to win11.
	/// </summary>
	public static Texture2D[] Texs(string name, int count) {
		Texture2D[] list = new Texture2D[count];
		for (int i = 0; i < count; i++) list[i] = Tex(name + i);
		return list;
	}

	public static GUISkin[] Skins(string name, int count) {
		GUISkin[] list = new GUISkin[count];
		for (int i = 0; i < count; i++) list[i] = Skin(name + i);
		return list;
	}

	// The navigation bar every menu and game scene has.
	public static GUINavegation Navigation() => Add<GUINavegation>(Make("Navigation"), n => {
		// Each scene gets its own navigation object with fresh skins.
		n.quabetixSkin = Skin("quabetix"); n.skinleft = Skin("left"); n.skincenter = Skin("center"); n.skinright = Skin("right"); n.skinalone = Skin("alone");
		n.chatStyle = new GUIStyle();
	});

	static void Settings() {
		Add<GUISettingss>(Make("SettingsGUI"), g => {
			// A 400 by 400 render target with a 16-bit depth buffer.
			g.colorsList = Texs("color", 9); g.rendTexture = new RenderTexture(400, 400, 16) { name = "showroom" };
			g.islandTexture = Texs("island", 6); g.trackTexture = Texs("track", 6);
			g.raceLeft = Tex("raceLeft"); g.raceRight = Tex("raceRight");
			g.quabetixSkin = Skin("quabetix"); g.skinImage = Skin("image"); g.skinFlags = Skins("flag", 12);
			g.skinOnlineList = Skin("onlineList"); g.skinOnlineStatus = Skin("onlineStatus");
			g.colorStyle = new GUIStyle(); g.titleStyle = new GUIStyle();
			g.skinrest = Skin("rest"); g.skintop = Skin("top"); g.skinbottom = Skin("bottom"); g.skinmiddle = Skin("middle");
		});
		Navigation();
	}

	static void Splash() {
		GameObject intro = Make("Intro");
		Add<AudioSource>(intro, a => { a.clip = Clip("intro", 5f); a.playOnAwake = false; });
		Add<PlayIntroSound>(intro, p => { p.appStore = Store; p.CustomText = new GUIStyle(); p.skinrest = Skin("rest"); });
		Add<LanguageManager>(Make("LanguageManager"));
		GameObject logo = Make("StudioLogo", null, new Vector3(0, 1.48f, 1));
		GameObject gameLogo = Make("GameLogo", null, new Vector3(0, 0.48f, 1));
		GameObject cubes = Make("Cubes", logo.transform), games = Make("Letters", gameLogo.transform);
		// Four cubes and four letters are spaced 0.2 apart from x -0.3 to 0.3, and made kinematic
		// so physics does not move them.
		for (int i = 0; i < 4; i++) {
			Add<Rigidbody>(Make("Cube" + i, cubes.transform, new Vector3(i * 0.2f - 0.3f, 0, 0)), r => r.isKinematic = true);
			Add<Rigidbody>(Make("Letter" + i, games.transform, new Vector3(i * 0.2f - 0.3f, 0, 0)), r => r.isKinematic = true);
		}
		// At the studio logo's height, one unit in front of it.
		GameObject camera = Make("Main Camera", null, new Vector3(0, 1.48f, -1));
		camera.tag = "MainCamera";
		Add<Camera>(camera);
		Add<RandomCamera>(camera, r => {
			r._target = Make("CameraTarget").transform;
			r.quabetixLogo = logo.transform; r.gameLogo = gameLogo.transform;
			// The studio logo is passed both as quabetixLogo and as quabetix.
			r.quabetix = logo.transform; r.cubes = cubes.transform; r.games = games.transform;
		});
	}
}
