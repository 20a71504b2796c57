using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The randomized island's road builder (ModifyTerrain.BuildTrack calls CreateTrack). One KeyNode
/// a track point; segment s runs from node s to node s+1. The road is a mesh "road" on layer 10,
/// the stretches standing high over the ground a mesh "bridge" on layer 14; the ground is brought
/// to the road and blended at its sides, the road is painted into the terrain layers and
/// ModifyTerrain.widesplatmap marks where trees and grass must not grow.
/// </summary>
[System.Serializable]
public class track : MonoBehaviour
{
	private KeyNode[] nodes;
	// One flag a segment: true where the segment is carried by a bridge.
	private bool[] bridged;
	private Vector3[] lefts;
	private Vector3[] rights;
	private float[] along;
	private float half;
	private Vector3 origin;
	private Vector3 size;

	/// <summary>
	/// points: the road's centre line (Vector3, heights already clamped by BuildTrack); width: the
	/// road's width; indent: a flat shoulder on each side, ground level with the road; surrounding:
	/// the band beyond it where the ground blends back to its own height; tiltsL/tiltsR: a lift of
	/// the left/right edge at each point; textN: the terrain layer the road is painted with (and
	/// terrainTextures[textN] its mesh's texture); rightline/leftline: the layers painted on the
	/// right/left shoulder; deform: bring the ground to the road; splatmap: the wheels' copy of
	/// the terrain layers (red, green, blue, alpha = layers 0 to 3); bridges: a point more than
	/// this over the ground stands on a bridge, and so does each segment touching it.
	/// </summary>
	public virtual void CreateTrack(UnityScript.Lang.Array points, float width, float indent, float surrounding, UnityScript.Lang.Array tiltsL, UnityScript.Lang.Array tiltsR, int textN, int rightline, int leftline, bool deform, Texture2D[] terrainTextures, Texture2D splatmap, int bridges)
	{
		Terrain ground = Terrain.activeTerrain;
		TerrainData td = ground.terrainData;
		origin = ground.transform.position;
		size = td.size;
		half = width * 0.5f;
		int count = points.length;
		nodes = new KeyNode[count];
		bridged = new bool[count - 1];
		lefts = new Vector3[count];
		rights = new Vector3[count];
		along = new float[count];
		bool[] high = new bool[count];
		int i;
		for (i = 0; i < count; i++)
		{
			KeyNode node = new KeyNode();
			node.num = i;
			node.name = "node" + i;
			node.position = (Vector3)points[i];
			node.leftIndent = indent;
			node.rightIndent = indent;
			node.leftSurrounding = surrounding;
			node.rightSurrounding = surrounding;
			node.leftTilting = System.Convert.ToSingle(tiltsL[i]);
			node.rightTilting = System.Convert.ToSingle(tiltsR[i]);
			// Measured on the ground as it is before any deformation: the valley under a bridge
			// is left alone.
			high[i] = node.position.y - origin.y - ground.SampleHeight(node.position) > bridges;
			node.deformTerrain = deform && !high[i];
			nodes[i] = node;
		}
		for (i = 0; i < count; i++)
		{
			Vector3 dir = nodes[System.Math.Min(i + 1, count - 1)].position - nodes[System.Math.Max(i - 1, 0)].position;
			Vector3 side = new Vector3(dir.z, 0, -dir.x).normalized * half;
			lefts[i] = nodes[i].position - side + Vector3.up * nodes[i].leftTilting;
			rights[i] = nodes[i].position + side + Vector3.up * nodes[i].rightTilting;
			if (i > 0)
			{
				along[i] = along[i - 1] + Vector3.Distance(nodes[i - 1].position, nodes[i].position);
				bridged[i - 1] = high[i - 1] || high[i];
			}
		}
		Texture2D roadTexture = (terrainTextures != null && textN < terrainTextures.Length) ? terrainTextures[textN] : null;
		GameObject road = MakePart("road", 10, false, width, roadTexture);
		GameObject bridge = MakePart("bridge", 14, true, width, roadTexture);
		if (road && bridge)
		{
			bridge.transform.parent = road.transform;
		}
		float[,] sd;
		float[,] hr;
		int[,] near;
		int x;
		int z;
		if (deform)
		{
			int hw = td.heightmapWidth;
			int hh = td.heightmapHeight;
			float[,] heights = td.GetHeights(0, 0, hw, hh);
			Field(hw, hh, false, false, out sd, out hr, out near);
			for (z = 0; z < hh; z++)
			{
				for (x = 0; x < hw; x++)
				{
					int s = near[z, x];
					if (s < 0 || !nodes[s].deformTerrain)
					{
						continue;
					}
					KeyNode n = nodes[s];
					float d = Mathf.Abs(sd[z, x]);
					bool left = sd[z, x] < 0;
					float inner = half + (left ? n.leftIndent : n.rightIndent);
					float blend = left ? n.leftSurrounding : n.rightSurrounding;
					if (d > inner + blend)
					{
						continue;
					}
					// The ground follows the road surface (edge lift included) a little under it,
					// so that the wheels' rays meet the road first.
					float target = Mathf.Clamp01((hr[z, x] + (left ? n.leftTilting : n.rightTilting) * Mathf.Min(d / half, 1) - 0.25f) / size.y);
					heights[z, x] = d <= inner ? target : Mathf.Lerp(target, heights[z, x], (d - inner) / blend);
				}
			}
			td.SetHeights(0, 0, heights);
		}
		int aw = td.alphamapResolution;
		int ah = aw;
		Field(aw, ah, true, true, out sd, out hr, out near);
		Color[] pixels = new Color[aw * ah];
		for (z = 0; z < ah; z++)
		{
			for (x = 0; x < aw; x++)
			{
				int s = near[z, x];
				bool left = sd[z, x] < 0;
				// The road with its shoulders and banks, bridges included: white, no trees or grass.
				bool onroad = s >= 0 && Mathf.Abs(sd[z, x]) <= half + (left ? nodes[s].leftIndent + nodes[s].leftSurrounding : nodes[s].rightIndent + nodes[s].rightSurrounding);
				pixels[z * aw + x] = onroad ? Color.white : Color.black;
			}
		}
		ModifyTerrain.widesplatmap = new Texture2D(aw, ah);
		ModifyTerrain.widesplatmap.SetPixels(pixels);
		ModifyTerrain.widesplatmap.Apply();
		ModifyTerrain.alldone = true;
		StartCoroutine(PaintRoad(textN, rightline, leftline, splatmap));
	}

	/// <summary>
	/// Paints the road (textN) and its left and right shoulders into the alphamap, copies the
	/// layers into the wheels' splatmap, then raises ModifyTerrain.splatready.
	/// </summary>
	public virtual IEnumerator PaintRoad(int textN, int rightline, int leftline, Texture2D splatmap)
	{
		// As soon as alldone is raised ModifyTerrain lays its height-based layers over the whole
		// alphamap (CreateSplatmap); the road goes on top of them a frame later.
		yield return null;
		TerrainData td = Terrain.activeTerrain.terrainData;
		int aw = td.alphamapResolution;
		int ah = aw;
		float[,,] maps = td.GetAlphamaps(0, 0, aw, ah);
		int layers = maps.GetLength(2);
		float[,] sd;
		float[,] hr;
		int[,] near;
		Field(aw, ah, true, false, out sd, out hr, out near);
		int x;
		int z;
		for (z = 0; z < ah; z++)
		{
			for (x = 0; x < aw; x++)
			{
				int s = near[z, x];
				float d = Mathf.Abs(sd[z, x]);
				bool left = sd[z, x] < 0;
				if (s < 0 || d > half + (left ? nodes[s].leftIndent : nodes[s].rightIndent))
				{
					continue;
				}
				int layer = d <= half ? textN : (left ? leftline : rightline);
				if (layer >= layers)
				{
					continue;
				}
				for (int l = 0; l < layers; l++)
				{
					maps[z, x, l] = l == layer ? 1 : 0;
				}
			}
		}
		td.SetAlphamaps(0, 0, maps);
		if (splatmap)
		{
			int tw = splatmap.width;
			int th = splatmap.height;
			Color[] pixels = new Color[tw * th];
			for (z = 0; z < th; z++)
			{
				for (x = 0; x < tw; x++)
				{
					int r = z * ah / th;
					int c = x * aw / tw;
					pixels[z * tw + x] = new Color(Layer(maps, r, c, 0), Layer(maps, r, c, 1), Layer(maps, r, c, 2), Layer(maps, r, c, 3));
				}
			}
			splatmap.SetPixels(pixels);
			splatmap.Apply();
		}
		ModifyTerrain.splatready = true;
	}

	private static float Layer(float[,,] maps, int z, int x, int l)
	{
		return l < maps.GetLength(2) ? maps[z, x, l] : 0;
	}

	/// <summary>
	/// One mesh of the road's segments, those carried by bridges or the others: a quad a
	/// segment, u across the road (0 left, 1 right), v along it in road widths.
	/// </summary>
	private GameObject MakePart(string name, int layer, bool onbridges, float width, Texture2D texture)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		for (int s = 0; s < bridged.Length; s++)
		{
			if (bridged[s] != onbridges)
			{
				continue;
			}
			int b = vertices.Count;
			vertices.Add(lefts[s]);
			vertices.Add(rights[s]);
			vertices.Add(lefts[s + 1]);
			vertices.Add(rights[s + 1]);
			uv.Add(new Vector2(0, along[s] / width));
			uv.Add(new Vector2(1, along[s] / width));
			uv.Add(new Vector2(0, along[s + 1] / width));
			uv.Add(new Vector2(1, along[s + 1] / width));
			// Clockwise seen from above, so the faces look up.
			triangles.AddRange(new int[] { b, b + 2, b + 1, b + 1, b + 2, b + 3 });
		}
		if (vertices.Count == 0)
		{
			return null;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateNormals();
		GameObject part = new GameObject(name);
		part.layer = layer;
		part.AddComponent<MeshFilter>().mesh = mesh;
		MeshRenderer renderer = part.AddComponent<MeshRenderer>();
		if (texture)
		{
			renderer.material.mainTexture = texture;
		}
		part.AddComponent<MeshCollider>().sharedMesh = mesh;
		return part;
	}

	/// <summary>
	/// For each sample of an nx by nz grid over the terrain: the nearest segment (near, -1 when
	/// none is within reach of the road's sides), the distance to it, signed (negative on the
	/// left of the driving direction), and the road's height there over the terrain's base (hr).
	/// Heightmap samples lie on the grid lines, alphamap and texture pixels at cell centres.
	/// </summary>
	private void Field(int nx, int nz, bool centred, bool withBridges, out float[,] sd, out float[,] hr, out int[,] near)
	{
		sd = new float[nz, nx];
		hr = new float[nz, nx];
		near = new int[nz, nx];
		int x;
		int z;
		for (z = 0; z < nz; z++)
		{
			for (x = 0; x < nx; x++)
			{
				near[z, x] = -1;
			}
		}
		float off = centred ? 0.5f : 0;
		float kx = (centred ? nx : nx - 1) / size.x;
		float kz = (centred ? nz : nz - 1) / size.z;
		for (int s = 0; s < bridged.Length; s++)
		{
			if (bridged[s] && !withBridges)
			{
				continue;
			}
			Vector3 a = nodes[s].position - origin;
			Vector3 b = nodes[s + 1].position - origin;
			float reach = half + Mathf.Max(nodes[s].leftIndent + nodes[s].leftSurrounding, nodes[s].rightIndent + nodes[s].rightSurrounding);
			int x0 = System.Math.Max(0, (int)((Mathf.Min(a.x, b.x) - reach) * kx - off));
			int x1 = System.Math.Min(nx - 1, (int)((Mathf.Max(a.x, b.x) + reach) * kx - off) + 1);
			int z0 = System.Math.Max(0, (int)((Mathf.Min(a.z, b.z) - reach) * kz - off));
			int z1 = System.Math.Min(nz - 1, (int)((Mathf.Max(a.z, b.z) + reach) * kz - off) + 1);
			float abx = b.x - a.x;
			float abz = b.z - a.z;
			float len2 = Mathf.Max(abx * abx + abz * abz, 0.0001f);
			for (z = z0; z <= z1; z++)
			{
				for (x = x0; x <= x1; x++)
				{
					float cx = (x + off) / kx - a.x;
					float cz = (z + off) / kz - a.z;
					float t = Mathf.Clamp01((cx * abx + cz * abz) / len2);
					float dx = cx - abx * t;
					float dz = cz - abz * t;
					float d = Mathf.Sqrt(dx * dx + dz * dz);
					if (d > reach || (near[z, x] >= 0 && d >= Mathf.Abs(sd[z, x])))
					{
						continue;
					}
					sd[z, x] = cx * abz - cz * abx < 0 ? -d : d;
					hr[z, x] = Mathf.Lerp(a.y, b.y, t);
					near[z, x] = s;
				}
			}
		}
	}
}
