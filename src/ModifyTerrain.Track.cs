using System.Collections.Generic;
using UnityEngine;

// ModifyTerrain's other part: the waypoints the AI drives, and the trees and grass of the island.
public partial class ModifyTerrain
{
	public virtual void PlotTrack()
	{
		// The lap runs from the start (ray 32, CP0) once round to the finish (ray 30, CP5), ray
		// numberofrays-1 being ray 0 again. It is shared out over the waypoints the scene's GUITimer
		// gives the AI (Car.waypoints), so WP0 is the start and WPn the finish; the counter course
		// drives them from WPn down.
		int rays = numberofrays - 1;
		int lap = rays - (32 - 30);
		int n = System.Math.Max(1, timer.waypoints);
		for (int k = 0; k <= n; k++)
		{
			int ray = (32 + (int)Mathf.Round((float)k * lap / n)) % rays;
			float xpos = waypointx[ray];
			float zpos = waypointy[ray];
			float height = Mathf.Max(Terrain.activeTerrain.SampleHeight(new Vector3(xpos + 1000, 0, zpos + 1000)), 22);
			// Plotted again after a download: the waypoints already there are moved, not doubled.
			Transform wp = waypointsparent.Find("WP" + k);
			if (!wp)
			{
				wp = new GameObject("WP" + k).transform;
				wp.parent = waypointsparent;
			}
			wp.position = new Vector3(xpos + 1000, height + 1, zpos + 1000);
		}
	}
	public virtual void PlaceTrees(Texture2D wide)
	{
		int kinds = terrain.treePrototypes.Length;
		if (kinds == 0)
		{
			return;
		}
		List<TreeInstance> trees = new List<TreeInstance>();
		// One chance in three a tree on each 20-unit cell of the island, at a random spot in it.
		int cells = (int)(terrain.size.x / 20);
		for (int i = 0; i < cells; i++)
		{
			for (int k = 0; k < cells; k++)
			{
				float u = (i + Random.value) / cells;
				float v = (k + Random.value) / cells;
				if (Random.value > 0.33f || !Growing(wide, u, v))
				{
					continue;
				}
				TreeInstance tree = new TreeInstance();
				tree.position = new Vector3(u, terrain.GetInterpolatedHeight(u, v) / terrain.size.y, v);
				tree.prototypeIndex = Random.Range(0, kinds);
				tree.widthScale = Random.Range(0.8f, 1.2f);
				tree.heightScale = tree.widthScale;
				tree.color = Color.white;
				trees.Add(tree);
			}
		}
		terrain.treeInstances = trees.ToArray();
	}
	public virtual void PlaceDetails(Texture2D wide)
	{
		int kinds = terrain.detailPrototypes.Length;
		int w = terrain.detailResolution;
		int h = w;
		for (int layer = 0; layer < kinds; layer++)
		{
			int[,] grass = new int[h, w];
			for (int z = 0; z < h; z++)
			{
				for (int x = 0; x < w; x++)
				{
					float u = (x + 0.5f) / w;
					float v = (z + 0.5f) / h;
					// Each detail kind takes about its share of the cells, one to three plants.
					if (Random.Range(0, kinds) == layer && Growing(wide, u, v))
					{
						grass[z, x] = Random.Range(1, 4);
					}
				}
			}
			terrain.SetDetailLayer(0, 0, layer, grass);
		}
	}
	// Dry land away from the road: over the water (the scene's level, and at least the road's floor
	// of 22 that BuildTrack and CreateCheckPoints keep above it) and black on widesplatmap.
	private bool Growing(Texture2D wide, float u, float v)
	{
		if (terrain.GetInterpolatedHeight(u, v) <= Mathf.Max(UnderwaterEffects.waterLevel, 22))
		{
			return false;
		}
		return !wide || wide.GetPixel(System.Math.Min((int)(u * wide.width), wide.width - 1), System.Math.Min((int)(v * wide.height), wide.height - 1)).r < 0.5f;
	}
}
