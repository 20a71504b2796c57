// The menu scenes: the Settings scene's world (connection object, showroom, camera, 3D selectors),
// "Instructions" and "About". Blank placeholder art, arrays as long as the scripts index them.
using UnityEngine;

public static partial class Scenes {
	static Texture2D[] carTextures;
	static Texture2D carMask;

	/// <summary>
	/// The eight cars' 1024-pixel paint textures: assets, so a repaint stays for the rest of the run as in
	/// Unity (Showroom hands them to CarSpawnPrefab for the race's cars); made afresh when the scenes are registered.
	/// </summary>
	static Texture2D[] CarTextures {
		get {
			if (carTextures != null) return carTextures;
			carTextures = new Texture2D[8];
			for (int i = 0; i < 8; i++) carTextures[i] = Filled("car" + i, _ => new Color(0.3f + i * 0.08f, 0.3f, 0.3f, 1));
			return carTextures;
		}
	}

	/// <summary>The paint mask: white (keep the texture) on the first half of the rows, black (take the colour) on the rest.</summary>
	static Texture2D CarMask => carMask ??= Filled("mask", y => y < 512 ? Color.white : Color.black);

	static Texture2D Filled(string name, System.Func<int, Color> row) {
		Texture2D t = Tex(name, 1024);
		Color[] pixels = new Color[1024 * 1024];
		for (int y = 0; y < 1024; y++) {
			Color c = row(y);
			for (int x = 0; x < 1024; x++) pixels[y * 1024 + x] = c;
		}
		t.SetPixels(pixels);
		return t;
	}

	static Material Surface(string name, Texture texture = null) {
		Material m = new Material((Shader)null) { name = name };
		if (texture != null) m.mainTexture = texture;
		return m;
	}

	static MeshRenderer Shape(string name, Transform parent, Vector3 position, params Material[] materials) {
		GameObject go = Make(name, parent, position);
		return Add<MeshRenderer>(go, r => r.sharedMaterials = materials.Length > 0 ? materials : new[] { Surface(name) });
	}

	static partial void RegisterMenus() {
		carTextures = null; carMask = null;
		Engine.Scenes["Settings"] = () => { Settings(); SettingsWorld(); };
		Engine.Scenes["Instructions"] = Instructions;
		Engine.Scenes["About"] = () => Navigation();
	}

	static void SettingsWorld() {
		GameObject connection = Make("ConnectionGUI");
		Add<NetworkView>(connection);
		Add<GUIQuabetix>(connection, q => {
			q.listStyle = new GUIStyle(); q.listStyleCopy = new GUIStyle(); q.titleStyleRed = new GUIStyle(); q.titleStyleBlue = new GUIStyle();
			q.quabetixSkin = Skin("quabetix"); q.skinrest = Skin("rest");
		});
		Add<NetworkLevelLoad>(connection);

		GameObject showroom = Make("Showroom");
		Add<AudioSource>(showroom, a => a.clip = Clip("showroomIntro", 9f));
		AudioSource vocals = Add<AudioSource>(Make("Vocals", showroom.transform), a => a.playOnAwake = false);
		GameObject[] cars = new GameObject[8];
		for (int i = 0; i < 8; i++) {
			cars[i] = Make(GUISettingss.Car[i], showroom.transform);
			Shape("Carroceria", cars[i].transform, Vector3.zero, Surface("body" + i, CarTextures[i]));
		}
		Add<Showroom>(showroom, s => {
			s.cars = cars; s.carTextures = CarTextures; s.masks = new Texture2D[8];
			for (int i = 0; i < 8; i++) s.masks[i] = CarMask;
			s.theColors = new[] { Color.red, new Color(0, 0, 1, 1), Color.yellow, new Color(0, 1, 0, 1), Color.white, Color.black, new Color(1, 0.5f, 0, 1), new Color(0.5f, 0, 0.5f, 1) };
			s.mainSpray1 = Shape("Spray1", null, new Vector3(-3, 1, 2), Surface("wall"), Surface("spray")).gameObject;
			s.mainSpray2 = Shape("Spray2", null, new Vector3(3, 1, 2), Surface("wall"), Surface("spray")).gameObject;
			s.BDrive = Clip("drive", 60f); s.altSound = vocals;
			s.vocals = new AudioClip[6];
			for (int i = 0; i < 6; i++) s.vocals[i] = Clip("vocal" + i, 1f);
		});

		GameObject camera = Make("Main Camera", null, new Vector3(0, 0, -6));
		camera.tag = "MainCamera";
		Add<Camera>(camera);
		Add<SettingsCameraControl>(camera, c => c.target = showroom.transform);

		Texture2D normal = Tex("normal"), over = Tex("over"), click = Tex("click"), active = Tex("active");
		for (int i = 0; i < 2; i++)
			Add<CarSelector>(Shape(i == 0 ? "CarLeft" : "CarRight", null, new Vector3(i * 4 - 2, 0, 0)).gameObject, c => {
				c.addition = i * 2 - 1; c.normalText = normal; c.overText = over; c.clickText = click;
			});
		string[] modes = { "PracticeMode", "MatchMode", "OnlineMode" };
		for (int i = 0; i < 3; i++) {
			Add<ModeSelector>(Shape(modes[i], null, new Vector3(4, 1 - i * 0.5f, 0)).gameObject, m => {
				m.myNumber = i; m.normalText = normal; m.overText = over; m.clickText = click; m.activeText = active;
			});
			Add<FakeSelector>(Shape("FakeItem" + i, null, new Vector3(-4, 1 - i * 0.5f, 0)).gameObject, f => {
				f.myNumber = i; f.normalText = normal; f.overText = over; f.clickText = click; f.activeText = active;
			});
		}
		Add<SelectorMat>(Shape("IslandMap", null, new Vector3(0, -1, 2)).gameObject, m => {
			m.mymaterials = new Material[6];
			for (int i = 0; i < 6; i++) m.mymaterials[i] = Surface("map" + i, Tex("map" + i));
		});
	}

	static void Instructions() {
		// The panel cylinder: three panels a third of a turn apart, the arrows turn it by one.
		Transform cylinder = Make("Cylinder").transform;
		TextMesh Text<T>(string name, Vector3 position) where T : Component {
			TextMesh t = Add<TextMesh>(Make(name, cylinder, position));
			Add<T>(t.gameObject);
			return t;
		}
		Text<HowToPlayTitle>("HowToPlayTitle", new Vector3(-0.4f, 1.16f, -0.5f));
		Text<HowToPlay>("HowToPlay", new Vector3(-0.4f, 1f, -0.5f));
		Text<DuringGameTitle>("DuringGameTitle", Vector3.zero);
		Text<DuringGame>("DuringGame", new Vector3(0.39f, 1f, 0.2f));
		Text<PlayingOnlineTitle>("PlayingOnlineTitle", Vector3.zero);
		Text<PlayingOnline>("PlayingOnline", new Vector3(-0.22f, 1f, 0.4f));
		Texture2D normal = Tex("normal"), over = Tex("over"), click = Tex("click");
		for (int i = 0; i < 2; i++)
			Add<InstructionsScroller>(Shape(i == 0 ? "ScrollLeft" : "ScrollRight", null, new Vector3(i * 2 - 1, -0.8f, -1)).gameObject, s => {
				s.addition = i == 0 ? -120 : 120; s.cilinder = cylinder; s.normalText = normal; s.overText = over; s.clickText = click;
			});

		// The keyboard: each key shows its description on hover and the generic text on leave.
		string generic = LanguageManager.GetText("Keyboard Driving");
		TextMesh described = Add<TextMesh>(Make("KeyDescription", null, new Vector3(0, -1.2f, -1)), t => t.text = generic);
		string[,] keys = { { "KeyUp", "Accelerate" }, { "KeyDown", "Reverse" }, { "KeyLeft", "Steer Left" }, { "KeyRight", "Steer Right" },
			{ "KeySpace", "Brake" }, { "KeyC", "Change Camera" }, { "KeyB", "Look Back" }, { "KeyT", "Top View" }, { "KeyM", "Mouse Driving" } };
		for (int i = 0; i < keys.GetLength(0); i++) {
			MeshRenderer key = Shape(keys[i, 0], null, new Vector3(i * 0.3f - 1.2f, -1, -1));
			MeshRenderer border = Shape("Border", key.transform, Vector3.zero);
			string text = LanguageManager.GetText(keys[i, 1]);
			Add<KeysController>(key.gameObject, k => {
				k.normalText = normal; k.overText = over; k.normalTextBorder = normal; k.overTextBorder = over;
				k.borderButton = border; k.textMesh = described; k.description = text; k.genericDesc = generic;
			});
		}
		// The title's letters light up and spin on hover.
		Material letter = Surface("letter");
		letter.color = new Color(0.1f, 0.3f, 0.8f, 1);
		for (int i = 0; i < 12; i++) Add<LetterAnimation>(Shape("Letter" + i, null, new Vector3(i * 0.2f - 1.1f, 1.6f, -0.8f), letter).gameObject);

		GameObject camera = Make("Main Camera", null, new Vector3(0, 0.8f, -4));
		camera.tag = "MainCamera";
		Add<Camera>(camera);
		Add<InstructionsCameraControl>(camera, c => c.target = Make("CameraTarget", null, new Vector3(0, 0.8f, 0)).transform);
		// Its fixed English label would cover the panels, which carry the instructions in each language.
		Add<GUIInstructions>(Make("InstructionsGUI"), g => { g.CustomTextBox = new GUIStyle(); g.enabled = false; });
		Navigation();
	}
}
