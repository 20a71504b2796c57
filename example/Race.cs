// The race's scenes: the four fixed islands (terrain, a road on a closed loop, its waypoints and
// checkpoints, water, cones, the spawn) and the race's part of every game scene: the car prefabs,
// the camera and the HUD.
using System;
using UnityEngine;
using static Scenes;

public static partial class Scenes {
	/// <summary>
	/// Fills the partial declarations in Scenes, so the shared registration and the randomized
	/// island reach the race's code.
	/// </summary>
	static partial void RegisterRace() => Race.Register();
	static partial void AddRace(GameObject spawn) => Race.Join(spawn);
}

public static class Race {
	/// <summary>
	/// Registers the four fixed islands: each pair shares one loop shape and one water level, and
	/// only the surface and the rated lap times differ between on-road and off-road.
	/// </summary>
	public static void Register() {
		// Loop radius by angle, water level, best and worst rated lap times.
		Func<float, float> tropical = a => 300 + 60 * Mathf.Sin(2 * a) + 30 * Mathf.Sin(3 * a + 1);
		// Both shapes stay within 90 units of their base radius, at most 390 from the centre, so
		// the loop stays inside the 1000-unit island; at angle 0 this one gives 280 + 0 + 20 =
		// 300.
		Func<float, float> mediterranean = a => 280 + 70 * Mathf.Sin(3 * a) + 20 * Mathf.Cos(2 * a);
		// Arguments are the loop radius, the water level, the off-road surface, then the best and
		// worst rated lap times in seconds.
		Engine.Scenes["Tropical On-Road"] = () => Island(tropical, 4, false, 60, 80);
		Engine.Scenes["Tropical Off-Road"] = () => Island(tropical, 4, true, 70, 95);
		Engine.Scenes["Mediterranean On-Road"] = () => Island(mediterranean, 2, false, 55, 75);
		Engine.Scenes["Mediterranean Off-Road"] = () => Island(mediterranean, 2, true, 65, 90);
	}

	/// <summary>
	/// The loop has 160 points; checkpoints are numbered 0 to 5 and waypoints 0 to 38, so there are
	/// six and thirty-nine of them.
	/// </summary>
	const int Points = 160, LastCP = 5, LastWP = 38;
	/// <summary>
	/// Ground is the height of the level band; the road's points sit a quarter unit above it, so
	/// the strip lies just over the terrain.
	/// </summary>
	const float Ground = 10, Road = 10.25f;

	// A fixed island 1000 units across: the loop's band is level ground, a hill rises inside it, the
	// land falls to the sea outside, and a channel under a bridge crosses it at a quarter turn.
	static void Island(Func<float, float> radius, float water, bool offRoad, float lower, float upper) {
		Vector3 c = new Vector3(500, 0, 500);
		Vector3[] loop = new Vector3[Points];
		for (int i = 0; i < Points; i++) {
			// Point i lies at i/160 of a turn, so index 40 is a quarter turn, towards +z from the
			// centre, where the channel runs.
			float a = i * 2 * Mathf.PI / Points;
			loop[i] = c + new Vector3(Mathf.Cos(a), 0, Mathf.Sin(a)) * radius(a) + Vector3.up * Road;
		}
		// 129 samples over 1000 units put them 7.8125 apart (1000 / 128), the step used below;
		// heights are stored as fractions of the 100-unit terrain height.
		TerrainData data = new TerrainData { heightmapResolution = 129 };
		data.size = new Vector3(1000, 100, 1000);
		float[,] heights = new float[129, 129];
		for (int y = 0; y < 129; y++)
			for (int x = 0; x < 129; x++) {
				Vector3 p = new Vector3(x * 7.8125f, 0, y * 7.8125f) - c;
				// Signed distance from the loop at this sample's angle: negative inside the loop,
				// positive outside.
				float d = p.magnitude - radius(Mathf.Atan2(p.z, p.x));
				// The band within 14 units of the loop is level; inside it the hill climbs 0.3 per
				// unit up to 30 above Ground, and outside the land drops 0.1 per unit. For example
				// d = -50 gives 10 + min(30, 10.8) = 20.8, and d = 114 gives 10 - 10 = 0.
				float h = d < -14 ? Ground + Mathf.Min(30, (-d - 14) * 0.3f) : d > 14 ? Ground - (d - 14) * 0.1f : Ground;
				// The channel is 24 wide and runs from 100 units past the centre towards +z out to
				// the edge; its floor at 1 lies below both islands' water levels of 2 and 4.
				if (Mathf.Abs(p.x) < 12 && p.z > 100) h = 1; // the channel
				// The heightmap is indexed by row (z) and then column (x); clamping turns the
				// outer slope's negative heights into 0.
				heights[y, x] = Mathf.Clamp01(h / 100);
			}
		data.SetHeights(0, 0, heights);
		GameObject ground = Make("Terrain");
		ground.layer = 8;
		Add<Terrain>(ground, t => t.terrainData = data);
		Add<TerrainCollider>(ground, t => t.terrainData = data);

		// The road, and the bridge where it crosses the channel (a quarter turn, index 40).
		RoadMesh(offRoad ? "offroad" : "road", offRoad ? 11 : 10, loop, 0, 38);
		// The bridge strip covers loop points 38 to 42 on layer 14; the next strip starts again at
		// 42, and its end of 161 wraps to point 0 so the loop closes.
		RoadMesh("bridge", 14, loop, 38, 43);
		RoadMesh(offRoad ? "offroad" : "road", offRoad ? 11 : 10, loop, 42, Points + 1);
		// A floor collider on layer 15, as wide as the channel, with its top at height 1 like the
		// channel's floor.
		Add<BoxCollider>(Make("Sea Floor", null, new Vector3(500, 0.5f, 820)), b => { b.size = new Vector3(24, 1, 200); b.gameObject.layer = 15; });
		Add<WaterfallEffect>(Painted(Make("Waterfall", null, c + new Vector3(0, 25, 120)), "waterfall"));

		// Cones by the start, and a sand zone with its own splat map around the quarter turn.
		for (int i = 1; i < 5; i++) {
			// The sideways direction comes from the two neighbouring points; cones alternate 6
			// units to either side, with i = 1 at -6 and i = 2 at +6.
			Vector3 side = Vector3.Cross(Vector3.up, loop[i + 1] - loop[i - 1]).normalized;
			GameObject cone = Make("Cone", null, loop[i] + side * (i % 2 == 0 ? 6 : -6) + Vector3.up * 0.45f);
			cone.transform.localScale = Vector3.one * 0.3f;
			Add<Rigidbody>(cone, r => r.isKinematic = true);
			Add<BoxCollider>(cone, b => b.size = new Vector3(2, 3, 2));
			Add<ConeShrinker>(cone);
		}
		// Centred on the quarter-turn point where the bridge is, as a 120-unit square trigger.
		GameObject sand = Make("SandZone", null, loop[40]);
		Add<BoxCollider>(sand, b => { b.isTrigger = true; b.size = new Vector3(120, 20, 120); });
		// Only the blue channel is set, so a wheel inside the zone reads that single surface
		// layer.
		Add<AssignSplatMap>(sand, z => z.splatMap = Splat("sandmap", new Color(0, 0, 1, 0)));

		// Waypoints and checkpoints from the start (CP0 just ahead of the spawn) once round to the
		// finish (CP5 just behind it).
		Transform waypoints = Make("Waypoints").transform, checkpoints = Make("Checkpoints").transform;
		// The point index is 3 + j * 154 / 38 with integer division: j = 0 gives point 3, j = 1
		// gives 7 and j = 38 gives 157.
		for (int j = 0; j <= LastWP; j++) Make("WP" + j, waypoints, loop[3 + j * (Points - 6) / LastWP] + Vector3.up * 0.5f);
		GameObject[] cps = new GameObject[LastCP + 1];
		for (int k = 0; k <= LastCP; k++) {
			// Checkpoints use the same spacing and land on points 3, 33, 64, 95, 126 and 157; i
			// stays between 3 and 157, so i - 1 and i + 1 need no wrapping.
			int i = 3 + k * (Points - 6) / LastCP;
			cps[k] = CheckPoint(checkpoints, k, loop[i], loop[i + 1] - loop[i - 1]);
		}
		GameObject timer = Make("Timer");
		Add<GUITimer>(timer, t => {
			// The timer gets the last waypoint's number and the checkpoints that open and close
			// the lap.
			t.waypoints = LastWP; t.startCheckPoint = cps[0]; t.finishCheckPoint = cps[LastCP];
			t.lowertime = lower; t.uppertime = upper;
		});

		// The heading at point 0 comes from its two neighbours; the spawn sits 2 units to one side
		// and 1.5 up, between CP5 at point 157 and CP0 at point 3.
		Vector3 ahead = (loop[1] - loop[Points - 1]).normalized;
		GameObject spawn = Make("Spawn", null, loop[0] + Vector3.Cross(Vector3.up, ahead) * 2 + Vector3.up * 1.5f);
		spawn.transform.rotation = Quaternion.LookRotation(ahead);
		// Join looks this object up by name for the water level.
		Add<UnderwaterEffects>(Make("UnderwaterEffects", null, new Vector3(500, water, 500)), u => {
			u.sceneWaterLevel = water; u.passingClip = Clip("passing", 1); u.splashClip = Clip("splash", 1);
			u.gameObject.AddComponent<AudioSource>().playOnAwake = false;
		});
		// Join finds the Timer, UnderwaterEffects and Terrain objects by name, so it must come
		// after all of them are made.
		Join(spawn);
	}

	// A strip 14 wide along loop[from..to) (indices wrap), with uv running along it.
	static void RoadMesh(string name, int layer, Vector3[] loop, int from, int to) {
		// n points give 2n vertices, one on each edge per point, and n - 1 quads of two triangles;
		// the five-point bridge has 10 vertices and 24 indices.
		int n = to - from;
		Vector3[] v = new Vector3[2 * n];
		Vector2[] uv = new Vector2[2 * n];
		int[] tris = new int[6 * (n - 1)];
		for (int k = 0; k < n; k++) {
			// Wrapping lets a range run past point 159 back to the start.
			int i = (from + k) % Points;
			// Adding Points before subtracting keeps the previous index non-negative at i = 0; the
			// half-width of 7 makes the strip 14 wide.
			Vector3 side = Vector3.Cross(Vector3.up, loop[(i + 1) % Points] - loop[(i + Points - 1) % Points]).normalized * 7;
			v[2 * k] = loop[i] - side;
			v[2 * k + 1] = loop[i] + side;
			// The texture's v coordinate counts loop points, so the texture repeats once per point
			// along the road.
			uv[2 * k] = new Vector2(0, k);
			uv[2 * k + 1] = new Vector2(1, k);
			// Each quad joins this pair of edge vertices to the next pair; the last pair has no
			// next one and adds no triangles.
			if (k < n - 1) Array.Copy(new[] { 2 * k, 2 * k + 2, 2 * k + 1, 2 * k + 1, 2 * k + 2, 2 * k + 3 }, 0, tris, 6 * k, 6);
		}
		GameObject road = Painted(Make(name), name);
		road.layer = layer;
		Mesh mesh = new Mesh { vertices = v, uv = uv, triangles = tris };
		road.AddComponent<MeshFilter>().mesh = mesh;
		Add<MeshCollider>(road, m => m.sharedMesh = mesh);
		// The bridge layer gets no RenderControl.
		if (layer != 14) Add<RenderControl>(road, r => { r.reflective = Mat(name + "Reflective"); r.matte = Mat(name + "Matte"); });
	}

	static GameObject CheckPoint(Transform parent, int number, Vector3 at, Vector3 along) {
		// The checkpoint is raised 3 units above the road point and faces along the road, so the
		// 22-wide box spans the road and is 3 deep along it.
		GameObject cp = Painted(Make("CP" + number, parent, at + Vector3.up * 3), "checkpoint");
		cp.transform.rotation = Quaternion.LookRotation(along);
		Add<BoxCollider>(cp, b => { b.isTrigger = true; b.size = new Vector3(22, 10, 3); });
		Add<AudioSource>(cp, a => { a.clip = Clip("checkpoint", 1); a.playOnAwake = false; });
		Add<CheckPointsControl>(cp, k => k.mynumber = number);
		return cp;
	}

	static Material Mat(string name) => new Material((Shader)null) { name = name };

	static GameObject Painted(GameObject go, string material) {
		go.AddComponent<MeshRenderer>().sharedMaterial = Mat(material);
		return go;
	}

	// A splat map of one colour (the wheels read its channels under them).
	static Texture2D Splat(string name, Color color) {
		// A 16-square texture whose own pixel array gives the length to fill.
		Texture2D t = Tex(name, 16);
		Color[] px = t.GetPixels();
		for (int i = 0; i < px.Length; i++) px[i] = color;
		t.SetPixels(px);
		return t;
	}

	/// <summary>The race's part of a game scene: the cars the spawn makes, the camera and the HUD.</summary>
	public static void Join(GameObject spawn) {
		// One player and one computer prefab for each of the eight car kinds, indexed alike.
		Transform[] players = new Transform[8], computers = new Transform[8];
		for (int i = 0; i < 8; i++) {
			players[i] = CarPrefab("Player" + i, i, false).transform;
			computers[i] = CarPrefab("Computer" + i, i, true).transform;
			// Only the player prefabs are registered with the network; the computer cars carry no
			// network parts.
			Network.RegisterPrefab(players[i].gameObject);
		}
		// The randomized island's spawn already has a spawner holding the road's splatmap; the
		// fixed islands get one here.
		CarSpawnPrefab spawner = spawn.GetComponent<CarSpawnPrefab>() ?? spawn.AddComponent<CarSpawnPrefab>();
		spawner.playerPrefab = players;
		spawner.computerPrefab = computers;
		// A spawner without a splatmap of its own reads a green-only map everywhere.
		if (spawner.splatMap == null) spawner.splatMap = Splat("splatmap", new Color(0, 1, 0, 0));
		if (spawn.GetComponent<AudioSource>() == null) Add<AudioSource>(spawn, a => { a.clip = Clip("start", 1); a.playOnAwake = false; });

		// A Timer object with a GUITimer must already be in the scene.
		GUITimer timer = GameObject.Find("Timer").GetComponent<GUITimer>();
		// The randomized island gives its timer a separate finish text; otherwise the text goes on
		// the timer itself.
		timer.finishtext ??= timer.gameObject.AddComponent<GUIText>();
		timer.winTextures = Texs("win", 12); timer.lostTextures = Texs("lost", 12);
		timer.amateurTextures = Texs("amateur", 12); timer.intermediateTextures = Texs("intermediate", 12);
		timer.professionalTextures = Texs("professional", 12);
		Add<AudioSource>(timer.gameObject, a => { a.clip = Clip("koin", 1); a.playOnAwake = false; });

		// Placed 3 up and 6 back from the spawn in world axes.
		GameObject camera = Make("Camera", null, spawn.transform.position + new Vector3(0, 3, -6));
		camera.tag = "MainCamera";
		Add<Camera>(camera);
		Add<AudioListener>(camera);
		Add<CameraControl>(camera);
		// The water plane and the camera's underwater check both take the water level from this
		// object.
		GameObject sea = GameObject.Find("UnderwaterEffects");
		Add<WaterExpandEffect>(Painted(Make("Water", null, sea.transform.position), "water"));
		Add<UnderWater>(camera, u => {
			u.waterLevel = sea.GetComponent<UnderwaterEffects>().sceneWaterLevel;
			u.underwaterFogDensity = 0.1f; u.normalFogDensity = 0.002f;
		});
		Add<DrivingWheelControl>(Painted(Make("DrivingWheel", camera.transform, new Vector3(0, -0.5f, 1.5f)), "drivingwheel"));

		GameObject counter = Make("Counter");
		Add<GUIText>(counter);
		Add<NetworkView>(counter);
		Add<GUICounter>(counter, g => { g.count3 = Tex("count3"); g.count2 = Tex("count2"); g.count1 = Tex("count1"); g.countGo = Tex("countGo"); });
		Add<GUIRadar>(Make("Radar"), r => {
			r.radartext = Tex("radar"); r.radarpoint = Tex("radarpoint"); r.radarTriangle = Tex("radarsweep"); r.cone = Tex("cone");
			r.skinrest = Skin("rest");
		});
		Add<TachoMeter>(Make("TachoMeter"), t => {
			t.aguja = Tex("needle"); t.agujaTop = Tex("needletop"); t.tacometro = Tex("tachometer"); t.velocimetro = Tex("speedometer");
			t.gearStyle = new GUIStyle();
		});
		GameObject fps = Make("FPS");
		Add<GUIText>(fps);
		Add<FPSCounter>(fps, d => d.CustomText = new GUIStyle());
		Add<InstructionsOverlay>(Make("InstructionsOverlay"), o => {
			o.desktopOverlay = Tex("desktopoverlay"); o.mobileOverlay = Tex("mobileoverlay"); o.CustomText = new GUIStyle();
		});
		GameObject skid = Make("Skidmarks");
		Add<MeshFilter>(skid);
		Painted(skid, "skidmarks");
		Add<Skidmarks>(skid);
		Add<MaterialSwap>(Make("MaterialSwap"), m => {
			m.smokeMaterial = Mat("smoke");
			m.brownc = new Color(0.55f, 0.4f, 0.25f); m.whitec = new Color(0.95f, 0.93f, 0.85f); m.darkbrownc = new Color(0.3f, 0.2f, 0.1f);
		});
		GameObject sun = Make("Sun");
		Add<Light>(sun);
		Add<RenderControl>(sun);
		// Needs the scene's object named Terrain.
		Add<RemoveTrees>(Make("RemoveTrees"), r => r.thisTerrain = GameObject.Find("Terrain").GetComponent<Terrain>());
		Add<GUIQuabetixGame>(Make("GameRoom"));
		Navigation();
	}

	// Per car: top motor speed, acceleration, torque, all-wheel drive, steering lock.
	static readonly (float top, float accel, float torque, bool awd, float steer)[] Specs = {
		(165, 110, 110, false, 28), (155, 105, 100, false, 30), (160, 110, 100, true, 30), (180, 120, 110, false, 26),
		(150, 100, 105, true, 32), (175, 115, 105, true, 28), (170, 115, 105, false, 28), (185, 125, 115, false, 26),
	};

	// A car: the body (layer 9, box collider, rigidbody) with Car and its sound, light, camera and
	// network parts, and four wheels with their effects.
	static GameObject CarPrefab(string name, int kind, bool computer) {
		// kind picks one of the eight rows of Specs.
		var s = Specs[kind];
		GameObject car = Make(name);
		Add<Rigidbody>(car, r => { r.mass = 25; r.drag = 0.02f; r.angularDrag = 0.5f; });
		Add<BoxCollider>(car, b => { b.center = new Vector3(0, 1, 0); b.size = new Vector3(1.9f, 1, 4.2f); });
		Transform wheels = Make("Wheels", car.transform).transform;
		// One wood sound is shared by all four wheels.
		Wloop wood = Add<Wloop>(Make("WoodLoop", car.transform), w => w.gameObject.AddComponent<AudioSource>().clip = Clip("wood", 0.2f));
		Transform[] w4 = new Transform[4];
		string[] names = { "FL", "FR", "BL", "BR" };
		for (int i = 0; i < 4; i++) {
			// Even indices are on the left and the first two are at the front: FL, FR, BL, BR, the
			// order the Car fields take below.
			GameObject wheel = Make(names[i], wheels, new Vector3(i % 2 == 0 ? -0.85f : 0.85f, 0.9f, i < 2 ? 1.4f : -1.4f));
			w4[i] = wheel.transform;
			Add<AudioSource>(wheel, a => { a.loop = true; a.playOnAwake = false; });
			Add<SphereCollider>(wheel, c => c.radius = 0.4f);
			Add<Wheel>(wheel, w => {
				w.wheelRadius = 0.4f; w.suspensionRange = 0.6f; w.suspensionForce = 300; w.suspensionDamp = 45; w.compressionFrictionFactor = 0.5f;
				w.RollRoad = Clip("rollroad", 1); w.SkidRoad = Clip("skidroad", 1); w.SkidDirt = Clip("skiddirt", 1); w.splashFX = Clip("splash", 1);
				w.WoodLoop = wood;
			});
			Make("Graphic", wheel.transform);
			// Every effect starts with emission off; dirt and water also get an animator, smoke
			// only an emitter.
			foreach (string fx in new[] { "Dirt FX", "Water FX", "Smoke FX" }) {
				GameObject e = Make(fx, wheel.transform);
				Add<ParticleEmitter>(e, p => p.emit = false);
				if (fx != "Smoke FX") Add<ParticleAnimator>(e);
			}
		}
		Add<Car>(car, c => {
			// Every car drives and brakes through its rear wheels and steers with the front; the
			// all-wheel-drive kinds also drive the front.
			c.AIDriven = computer; c.rearWheelDrive = true; c.frontWheelDrive = s.awd; c.frontWheelSteering = true;
			// Each step the driven wheels and the motor pull each other's speeds together (the more
			// driven wheels and grip, the harder): the grip is kept low enough that this settles.
			c.forwardFrictionRoad = s.awd ? 20 : 40; c.forwardFrictionDirt = s.awd ? 15 : 30; c.forwardSlipFriction = s.awd ? 30 : 50;
			c.centerOfMass = Vector3.zero;
			c.highSpeed = 40; c.maxMotorSpeed = s.top; c.maxAcceleration = s.accel; c.maxTorque = s.torque; c.minTorque = 40; c.motorDrag = 0.5f;
			c.maxSteeringAngle = s.steer; c.minSteeringAngleRoad = 6; c.minSteeringAngleOffRoad = 9;
			c.wheelFL = w4[0]; c.wheelFR = w4[1]; c.wheelBL = w4[2]; c.wheelBR = w4[3];
		});
		GameObject body = Make("Carroceria", car.transform);
		// Uses the spawner's texture for this kind when it holds one, and a placeholder otherwise.
		Texture2D paint = CarSpawnPrefab.carTextures?[kind] ?? Tex("car" + kind);
		GameObject shell = Make("Body", body.transform, new Vector3(0, 0.9f, 0));
		shell.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "car" + kind, mainTexture = paint };
		Add<MeshFilter>(shell);
		Add<OneFaceReflection>(shell);
		GameObject lights = Make("BrakeLights", car.transform, new Vector3(0, 0.9f, -2.1f));
		Light[] l4 = new Light[4];
		for (int i = 0; i < 4; i++) l4[i] = Add<Light>(Make("BrakeLight" + i, lights.transform));
		Add<BrakeLights>(lights, b => { b.brakelight1 = l4[0]; b.brakelight2 = l4[1]; b.brakelight3 = l4[2]; b.brakelight4 = l4[3]; });
		Make("Camera2", car.transform, new Vector3(0, 1.3f, 0.3f));
		Make("Camera3", car.transform, new Vector3(0, 2.5f, -7));
		// Looks back at the car from ahead, turned 180 degrees and tilted 10 down.
		Make("Cameraback", car.transform, new Vector3(0, 2, 5)).transform.rotation = Quaternion.Euler(10, 180, 0);
		AudioSource[] engine = new AudioSource[8];
		// Eight rev levels, in the same order as the EngineSound fields assigned below.
		string[] revs = { "idle", "1k", "2k", "4k", "6k", "8k", "10k", "12k" };
		for (int i = 0; i < 8; i++)
			engine[i] = Add<AudioSource>(Make("Engine " + revs[i], car.transform), a => { a.clip = Clip("engine" + revs[i], 2); a.loop = true; });
		Add<EngineSound>(car, e => {
			e.audioIdle = engine[0]; e.audio1k = engine[1]; e.audio2k = engine[2]; e.audio4k = engine[3];
			e.audio6k = engine[4]; e.audio8k = engine[5]; e.audio10k = engine[6]; e.audio12k = engine[7];
		});
		GameObject crash = Make("CrashSound", car.transform), cone = Make("ConeSound", car.transform);
		Add<AudioSource>(crash, a => { a.clip = Clip("crash", 1); a.playOnAwake = false; });
		Add<AudioSource>(cone, a => { a.clip = Clip("cone", 1); a.playOnAwake = false; });
		Add<CrashSound>(car, c => { c.carsound = crash; c.conesound = cone; });
		GameObject wind = Make("WindSound", car.transform);
		Add<AudioSource>(wind, a => { a.clip = Clip("wind", 3); a.loop = true; });
		ParticleEmitter left = Add<ParticleEmitter>(Make("SmokeL", wind.transform, new Vector3(-0.5f, 0.4f, -2.2f)));
		ParticleEmitter right = Add<ParticleEmitter>(Make("SmokeR", wind.transform, new Vector3(0.5f, 0.4f, -2.2f)));
		Add<WindSound>(wind, w => { w.car = car; w.leftsmoke = left; w.rightsmoke = right; });
		// Only player cars get rigidbody sync over the network and the speed display.
		if (!computer) {
			NetworkRigidbody sync = Add<NetworkRigidbody>(car);
			Add<NetworkView>(car, v => v.observed = sync);
			Add<CarNetworkInit>(car);
			GameObject speed = Make("Speed", car.transform);
			Add<GUIText>(speed);
			Add<SpeedScript>(speed, sp => sp.car = car);
		}
		// This runs after every child exists, inactive ones included, so the whole car ends up on
		// layer 9, which RegisterAll names Car.
		foreach (Transform t in car.GetComponentsInChildren<Transform>(true)) t.gameObject.layer = 9;
		return Engine.Asset(car);
	}
}
