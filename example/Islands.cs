// The randomized island ("Randomized On-Road" and "Randomized Off-Road"): the terrain and the plain
// template that ModifyTerrain turns into a new island, the road builder, the waypoints and
// checkpoints with their prefab, the tower, the timer the checkpoints report to, the sea and the
// "creating island" text. The race adds cars and HUD at the spawn.
using UnityEngine;

public static partial class Scenes {
	static partial void RegisterIslands() {
		Engine.Scenes["Randomized On-Road"] = Randomized;
		Engine.Scenes["Randomized Off-Road"] = Randomized;
	}

	// Heightmap side (a power of two plus one), the island's height in units, and the sea level,
	// just under the road's floor of 22 (ModifyTerrain) and at CreateSplatmap's 0.1 sand line.
	public const int IslandSide = 257;
	public const float IslandHeight = 200, SeaLevel = 20;

	static void Randomized() {
		GameObject ground = Make("Terrain");
		ground.layer = 8;
		TerrainData data = Dome(), plain = Dome();
		data.alphamapResolution = IslandSide - 1;
		data.splatPrototypes = new SplatPrototype[4];
		for (int i = 0; i < 4; i++) data.splatPrototypes[i] = new SplatPrototype { texture = Tex("ground" + i) };
		data.treePrototypes = new[] { new TreePrototype { prefab = Engine.Asset(Make("Palm")) }, new TreePrototype { prefab = Engine.Asset(Make("Pine")) } };
		data.detailPrototypes = new[] { new DetailPrototype { prototypeTexture = Tex("grass") }, new DetailPrototype { prototypeTexture = Tex("flowers") } };
		data.SetDetailResolution(IslandSide - 1, 16);
		Add<Terrain>(ground, t => t.terrainData = data);
		Add<TerrainCollider>(ground, c => c.terrainData = data);
		Add<NetworkView>(ground);
		Add<track>(ground);

		GameObject loading = Make("CreatingIsland", null, new Vector3(0.5f, 0.5f, 0));
		Add<GUIText>(loading);
		Add<CreatingInslandMessage>(loading);

		// The race gives the timer its art (AddRace).
		GameObject timer = Make("Timer");
		GUITimer clock = Add<GUITimer>(timer, t => {
			// One waypoint a ray of the lap (PlotTrack); a lap of about 4 km rated in seconds.
			t.waypoints = 254; t.uppertime = 300; t.lowertime = 200;
			t.finishtext = Add<GUIText>(Make("FinishText", timer.transform));
		});

		// A gate across the road (x along the road where the prefab is not turned), tall enough to
		// catch a car on a bridge above the ground it stands on.
		GameObject gate = Make("CheckPoint");
		Add<MeshRenderer>(gate);
		Add<AudioSource>(gate, a => { a.clip = Clip("checkpoint", 1f); a.playOnAwake = false; });
		Add<BoxCollider>(gate, b => { b.isTrigger = true; b.size = new Vector3(4, 80, 40); b.center = new Vector3(0, 30, 0); });
		Add<CheckPointsControl>(gate);
		Engine.Asset(gate);

		// The sea (the race looks it up by this name).
		GameObject sea = Make("UnderwaterEffects", null, new Vector3(1000, SeaLevel, 1000));
		Add<AudioSource>(sea, a => a.playOnAwake = false);
		Add<UnderwaterEffects>(sea, u => { u.sceneWaterLevel = SeaLevel; u.passingClip = Clip("passing", 1f); u.splashClip = Clip("splash", 1f); });

		// BuildTrack moves the spawn to ray 31, between the finish and the start; the lap runs
		// towards -x there. The wheels read the road's layers from the splatmap the road paints.
		GameObject spawn = Make("Spawn");
		spawn.transform.rotation = Quaternion.Euler(0, 270, 0);
		Texture2D splat = new Texture2D(IslandSide - 1, IslandSide - 1) { name = "splatmap" };
		Add<CarSpawnPrefab>(spawn, c => c.splatMap = splat);
		Add<ModifyTerrain>(ground, m => {
			m.terrain = data; m.plainterrain = plain;
			// Hills of some tens of units over the dome, whatever the heightmap's side.
			m.variation = 0.3f / (IslandSide - 1);
			m.terrainTextures = Texs("ground", 4); m.splatmap = splat;
			m.loadingText = loading; m.spawn = spawn; m.timer = clock; m.torre = Make("Tower").transform;
			m.waypointsparent = Make("Waypoints").transform; m.checkpointsparent = Make("Checkpoints").transform;
			m.checkPoint = gate.transform;
		});
		AddRace(spawn);
	}

	/// <summary>The plain island: a dome, highest in the middle, under the sea at the edges.</summary>
	static TerrainData Dome() {
		TerrainData d = new TerrainData { heightmapResolution = IslandSide };
		d.size = new Vector3(2000, IslandHeight, 2000);
		float[,] h = new float[IslandSide, IslandSide];
		for (int z = 0; z < IslandSide; z++)
			for (int x = 0; x < IslandSide; x++) {
				float u = 2f * x / (IslandSide - 1) - 1, v = 2f * z / (IslandSide - 1) - 1;
				h[z, x] = 0.5f * (1 - u * u - v * v);
			}
		d.SetHeights(0, 0, h);
		return d;
	}
}
