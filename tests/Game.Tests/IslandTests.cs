using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The randomized island: built new, saved, built again from the save, and turned down when the save is bad.</summary>
public class IslandTests : Play, IDisposable {
	const int S = Scenes.IslandSide;
	ModifyTerrain island;

	public IslandTests() {
		GUISettingss.selectionMode = 0;
		GUISettingss.newisland = true;
		GUINavegation.sameisland = false;
	}

	void IDisposable.Dispose() {
		GUISettingss.newisland = true;
		Application.platform = RuntimePlatform.LinuxPlayer;
		Dispose();
	}

	/// <summary>Loads the island scene; before its first frame, <paramref name="save"/> may write the save file (given its path).</summary>
	void Load(Action<string> save = null) {
		ModifyTerrain.islandcreated = false;
		Engine.LoadScene("Randomized On-Road");
		island = UnityEngine.Object.FindObjectOfType<ModifyTerrain>();
		save?.Invoke(island.GetPath());
	}

	void Build(Action<string> save = null) {
		Load(save);
		Finish();
	}

	static void Finish() {
		for (int f = 0; f < 10 && !ModifyTerrain.islandcreated; f++) Engine.Frame();
		Assert.True(ModifyTerrain.islandcreated);
	}

	static float[,] Heights() => Terrain.activeTerrain.terrainData.GetHeights(0, 0, S, S);

	/// <summary>The road's centre line, from its meshes: a quad a segment (left and right at its start, then at its end), uv.y along the road.</summary>
	static (Vector3[] nodes, bool[] bridged) Road() {
		var quads = new List<(float along, Vector3 start, Vector3 end, bool bridge)>();
		foreach (MeshFilter f in GameObject.Find("road").GetComponentsInChildren<MeshFilter>()) {
			Vector3[] v = f.mesh.vertices;
			for (int q = 0; q < v.Length; q += 4) quads.Add((f.mesh.uv[q].y, (v[q] + v[q + 1]) * 0.5f, (v[q + 2] + v[q + 3]) * 0.5f, f.gameObject.layer == 14));
		}
		quads.Sort((a, b) => a.along.CompareTo(b.along));
		return (quads.Select(q => q.start).Append(quads.Last().end).ToArray(), quads.Select(q => q.bridge).ToArray());
	}

	static float Flat(Vector3 a, Vector3 b) => new Vector2(a.x - b.x, a.z - b.z).magnitude;

	[Fact]
	public void ANewIslandGetsItsRoadCheckpointsWaypointsTreesAndIsSaved() {
		Load();
		float[,] plain = island.plainterrain.GetHeights(0, 0, S, S);
		Engine.Frame();
		Assert.Contains(Screen(), l => l.StartsWith("GUIText CreatingIsland "));
		Finish();
		Assert.DoesNotContain(Screen(), l => l.Contains("CreatingIsland"));
		Assert.NotEqual(plain, Heights());
		Assert.StartsWith(Home, island.GetPath());
		Assert.True(File.Exists(island.GetPath()));

		GameObject road = GameObject.Find("road");
		Assert.Equal(10, road.layer);
		Assert.NotNull(road.GetComponent<MeshCollider>().sharedMesh);
		int[] rays = { 32, 64, 128, 192, 256, 30 };
		for (int i = 0; i < 6; i++) {
			Transform cp = GameObject.Find("Checkpoints/CP" + i).transform;
			Assert.Equal(i, cp.GetComponent<CheckPointsControl>().mynumber);
			Assert.True(cp.GetComponent<BoxCollider>().isTrigger);
			Assert.Equal(island.waypointx[rays[i]] + 1000, cp.position.x, 0.01f);
			Assert.Equal(island.waypointy[rays[i]] + 1000, cp.position.z, 0.01f);
			Assert.Equal(Mathf.Max(Terrain.activeTerrain.SampleHeight(cp.position), 22) + 4.8f, cp.position.y, 0.01f);
		}
		// The lap from the start (ray 32) round to the finish (ray 30), a waypoint a ray.
		for (int k = 0; k <= 254; k++) {
			Vector3 wp = GameObject.Find("Waypoints/WP" + k).transform.position;
			Assert.Equal(island.waypointx[(32 + k) % 256] + 1000, wp.x, 0.01f);
			Assert.Equal(island.waypointy[(32 + k) % 256] + 1000, wp.z, 0.01f);
		}
		Assert.Null(GameObject.Find("WP255"));

		// Trees and grass grow above the sea and off the road.
		TerrainData data = island.terrain;
		Vector3[] nodes = Road().nodes;
		float Off(Vector3 p) => Enumerable.Range(0, nodes.Length - 1).Min(s => {
			Vector3 a = nodes[s], d = nodes[s + 1] - a;
			float t = Mathf.Clamp01(((p.x - a.x) * d.x + (p.z - a.z) * d.z) / (d.x * d.x + d.z * d.z + 1e-4f));
			return Flat(p, a + d * t);
		});
		Assert.NotEmpty(data.treeInstances);
		foreach (TreeInstance tree in data.treeInstances) {
			Vector3 p = new Vector3(tree.position.x * 2000, 0, tree.position.z * 2000);
			Assert.True(Terrain.activeTerrain.SampleHeight(p) > Scenes.SeaLevel);
			Assert.True(Off(p) > 20);
		}
		for (int layer = 0; layer < 2; layer++) {
			int[,] grass = data.GetDetailLayer(0, 0, S - 1, S - 1, layer);
			Assert.Contains(grass.Cast<int>(), n => n > 0);
			for (int z = 0; z < S - 1; z++)
				for (int x = 0; x < S - 1; x++)
					if (grass[z, x] > 0) Assert.True(data.GetInterpolatedHeight((x + 0.5f) / (S - 1), (z + 0.5f) / (S - 1)) > Scenes.SeaLevel);
			foreach (Vector3 n in nodes) Assert.Equal(0, grass[(int)(n.z / 2000 * (S - 1)), (int)(n.x / 2000 * (S - 1))]);
		}
	}

	[Fact]
	public void WithNewIslandOffTheSavedIslandIsBuiltAgain() {
		Application.platform = RuntimePlatform.LinuxEditor; // a platform the save path names no folder for
		// No save yet: a new island is made and saved instead.
		GUISettingss.newisland = false;
		Build();
		Assert.True(GUISettingss.newisland);
		Assert.StartsWith(Home, island.GetPath());
		float[] xs = island.waypointx, ys = island.waypointy;
		float[,] heights = Heights();
		Vector3 wp = GameObject.Find("WP100").transform.position, cp = GameObject.Find("CP3").transform.position;

		GUISettingss.newisland = false;
		Build();
		Assert.Equal(xs, island.waypointx);
		Assert.Equal(ys, island.waypointy);
		Assert.Equal(heights, Heights());
		Assert.Equal(wp, GameObject.Find("WP100").transform.position);
		Assert.Equal(cp, GameObject.Find("CP3").transform.position);
	}

	// A save written by its layout: the x waypoints, the y waypoints, then every height row by row, each
	// followed by a space, zipped; numbers with a decimal comma load too. The island is a ring road
	// of radius 700 on ground sloping up along x from 0 to 100 units: the road must run on bridges
	// where the ground falls away faster than it may, and stay on its floor over the sea.
	[Fact]
	public void TheRoadKeepsItsClampsFloorLevelStartAndClosingBlend() {
		int rays = 259;
		float[] xs = new float[rays], ys = new float[rays];
		for (int i = 0; i < rays; i++) {
			xs[i] = 700 * Mathf.Cos(i * Mathf.PI / 128 + Mathf.PI / 4);
			ys[i] = 700 * Mathf.Sin(i * Mathf.PI / 128 + Mathf.PI / 4);
		}
		float Ground(float x) => x / 20;
		string Line(IEnumerable<float> v) => string.Concat(v.Select(f => f.ToString("R", CultureInfo.InvariantCulture).Replace('.', ',') + " "));
		GUISettingss.newisland = false;
		Build(path => File.WriteAllText(path, Zipper.ZipString(Line(xs) + "\n" + Line(ys) + "\n" +
			Line(Enumerable.Range(0, S * S).Select(n => Ground(n % S * 2000f / (S - 1)) / Scenes.IslandHeight)))));
		Assert.Equal(xs, island.waypointx);
		Assert.Equal(ys, island.waypointy);
		Assert.Equal(Ground(1000), Terrain.activeTerrain.SampleHeight(new Vector3(1000, 0, 1000)), 0.001f);

		(Vector3[] nodes, bool[] bridged) = Road();
		float[] h = nodes.Select(n => n.y).ToArray();
		Assert.Equal(rays, h.Length);
		Assert.Equal(Ground(xs[0] + 1000), h[0], 0.001f);
		Assert.All(h, y => Assert.True(y >= 22));
		Assert.Contains(h, y => y == 22);
		for (int i = 1; i < rays; i++)
			if (i <= 237 || i >= 257) Assert.True(Mathf.Abs(h[i] - h[i - 1]) <= 0.5001f, "ray " + i);
		Assert.Contains(Enumerable.Range(1, 237), i => Mathf.Abs(h[i] - h[i - 1]) > 0.4999f);
		for (int i = 30; i <= 33; i++) Assert.Equal(h[29], h[i]);
		for (int i = 238; i <= 256; i++) Assert.Equal((h[256] - h[237]) / 19, h[i] - h[i - 1], 0.001f);
		Assert.Equal(h[0], h[256], 0.001f);

		// Bridges where the road stands over 10 units above the ground; elsewhere the ground is
		// brought to the road, blends back to its own height at the sides, and the road is painted.
		TerrainData data = island.terrain;
		Assert.Equal(14, GameObject.Find("road/bridge").layer);
		float Over(Vector3 n) => n.y - Ground(n.x);
		for (int s = 0; s < bridged.Length; s++) Assert.Equal(Over(nodes[s]) > 10 || Over(nodes[s + 1]) > 10, bridged[s]);
		float[,,] paint = data.GetAlphamaps(0, 0, S - 1, S - 1);
		int blended = 0;
		for (int i = 1; i < rays - 1; i++) {
			if (bridged[i - 1] || bridged[i]) continue;
			Vector3 n = nodes[i];
			Assert.Equal(n.y - 0.25f, Terrain.activeTerrain.SampleHeight(n), 0.3f);
			Assert.Equal(1, paint[(int)(n.z / 2000 * (S - 1)), (int)(n.x / 2000 * (S - 1)), 1]);
			Vector3 side = new Vector3(n.x - 1000, 0, n.z - 1000).normalized;
			foreach (float d in new[] { -26f, 26f }) {
				float g = Terrain.activeTerrain.SampleHeight(n + side * d), own = Ground(n.x + side.x * d);
				Assert.Equal(Ground(n.x + side.x * d * 2), Terrain.activeTerrain.SampleHeight(n + side * d * 2), 0.001f);
				if (Mathf.Abs(n.y - own) < 8) continue;
				Assert.InRange(g, Mathf.Min(n.y, own) + 1, Mathf.Max(n.y, own) - 1);
				blended++;
			}
		}
		Assert.True(blended > 0);
	}

	[Theory]
	[InlineData("missing")]
	[InlineData("not zipped")]
	[InlineData("two lines")]
	[InlineData("short x")]
	[InlineData("short y")]
	[InlineData("no number")]
	[InlineData("few heights")]
	public void ABadSaveSendsThePlayerBackToSettings(string fault) {
		string x = string.Concat(Enumerable.Repeat("1.5 ", 259)), hs = string.Concat(Enumerable.Repeat("0.2 ", S * S));
		string text = fault switch {
			"not zipped" => x,
			"two lines" => Zipper.ZipString(x + "\n" + x),
			"short x" => Zipper.ZipString("1 2 3\n" + x + "\n" + hs),
			"short y" => Zipper.ZipString(x + "\n1 2 3\n" + hs),
			"no number" => Zipper.ZipString(x + "\n" + "west " + x.Substring(4) + "\n" + hs),
			"few heights" => Zipper.ZipString(x + "\n" + x + "\n" + hs.Substring(40)),
			_ => null,
		};
		// A missing save is turned down when the race is on the same island again (a new game);
		// otherwise a new island is made (WithNewIslandOffTheSavedIslandIsBuiltAgain).
		GUINavegation.sameisland = text == null;
		GUISettingss.newisland = text == null;
		Load(path => { if (text != null) File.WriteAllText(path, text); });
		Engine.Run(0.1f);
		Assert.Equal("Settings", Engine.ActiveScene);
	}
}
