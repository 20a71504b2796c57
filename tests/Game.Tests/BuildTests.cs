using System.Collections;
using UnityEngine;
using Xunit;

public class BuildTests : Play {
	[Fact]
	public void ChoosingALanguageChangesTheSettingsTexts() {
		Engine.LoadScene("Settings");
		Engine.Run(0.2f);
		Assert.Equal(Text(0, "Island"), At(40, 220));
		Click(370, 690); // the second flag: Spanish
		Engine.Run(0.2f);
		Assert.Equal(1, GUISettingss.defaultLanguage);
		Assert.Equal(Text(1, "Island"), At(40, 220));
		Assert.NotEqual(Text(0, "Island"), Text(1, "Island"));
	}

	[Fact]
	public void AnIslandStoredThroughZipperComesBackOnImport() {
		GameObject ground = new GameObject("Terrain");
		TerrainData data = new TerrainData { heightmapResolution = 33 };
		data.size = new Vector3(2000, 600, 2000);
		ground.AddComponent<Terrain>().terrainData = data;
		ModifyTerrain island = ground.AddComponent<ModifyTerrain>();
		island.terrain = data;
		island.enabled = false; // no Start: the island is not generated here
		island.waypointx = new float[island.numberofrays + 2];
		island.waypointy = new float[island.numberofrays + 2];
		float[,] heights = new float[33, 33];
		for (int i = 0; i < 33; i++) for (int j = 0; j < 33; j++) heights[i, j] = Random.Range(0f, 1f);
		data.SetHeights(0, 0, heights);
		for (int i = 0; i < island.waypointx.Length; i++) { island.waypointx[i] = Random.Range(-700f, 700f); island.waypointy[i] = Random.Range(-700f, 700f); }
		float[] xs = (float[])island.waypointx.Clone(), ys = (float[])island.waypointy.Clone();
		GUISettingss.selectionMode = 0;
		island.StoreTerrainData();

		data.SetHeights(0, 0, new float[33, 33]);
		island.waypointx = new float[xs.Length];
		island.waypointy = new float[ys.Length];
		island.StartCoroutine(island.ImportTerrainData());
		Engine.Run(0.1f);

		Assert.Equal(xs, island.waypointx);
		Assert.Equal(ys, island.waypointy);
		Assert.Equal(heights, data.GetHeights(0, 0, 33, 33));
	}
}
