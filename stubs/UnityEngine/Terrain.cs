// Stands in for Unity's terrain: TerrainData (a real height grid 0..1, alphamaps, trees, detail
// layers), the Terrain component (SampleHeight, activeTerrain) and their prototypes. Nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
	public partial class TerrainData : Object
	{
		int res = 33, alphaRes = 512, detailRes = 1024;
		// As in Unity the cell spacing is kept, so setting heightmapResolution after size changes
		// size: set the resolution first.
		Vector3 scale = new Vector3(1, 600, 1);
		float[,] heights;
		float[,,] alpha;
		int[][,] details = new int[0][,];
		TreeInstance[] trees = new TreeInstance[0];

		public SplatPrototype[] splatPrototypes = new SplatPrototype[0];
		public TreePrototype[] treePrototypes = new TreePrototype[0];
		public DetailPrototype[] detailPrototypes = new DetailPrototype[0];

		/// <summary>Side of the square height grid; setting it clears the heights.</summary>
		public int heightmapResolution { get { return res; } set { res = Math.Max(2, value); heights = null; } }
		public int heightmapWidth { get { return res; } }
		public int heightmapHeight { get { return res; } }

		public Vector3 size
		{
			get { return new Vector3(scale.x * (res - 1), scale.y, scale.z * (res - 1)); }
			set { scale = new Vector3(value.x / (res - 1), value.y, value.z / (res - 1)); }
		}

		float[,] H { get { return heights ??= new float[res, res]; } }

		/// <summary>Heights 0..1 of a w by h block, indexed [y, x].</summary>
		public float[,] GetHeights(int xBase, int yBase, int width, int height)
		{
			float[,] r = new float[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					r[y, x] = H[yBase + y, xBase + x];
			return r;
		}

		public void SetHeights(int xBase, int yBase, float[,] values)
		{
			for (int y = 0; y < values.GetLength(0); y++)
				for (int x = 0; x < values.GetLength(1); x++)
					H[yBase + y, xBase + x] = Mathf.Clamp01(values[y, x]);
		}

		/// <summary>Bilinear height in world units at normalized coordinates (0..1 each).</summary>
		public float GetInterpolatedHeight(float x, float y)
		{
			int n = res - 1;
			float fx = Mathf.Clamp01(x) * n, fy = Mathf.Clamp01(y) * n;
			int ix = Math.Min((int)fx, n - 1), iy = Math.Min((int)fy, n - 1);
			fx -= ix;
			fy -= iy;
			float[,] h = H;
			float a = h[iy, ix] + (h[iy, ix + 1] - h[iy, ix]) * fx;
			float b = h[iy + 1, ix] + (h[iy + 1, ix + 1] - h[iy + 1, ix]) * fx;
			return (a + (b - a) * fy) * scale.y;
		}

		/// <summary>Surface normal at normalized coordinates, from the slope over one cell.</summary>
		public Vector3 GetInterpolatedNormal(float x, float y)
		{
			float d = 1f / (res - 1);
			Vector3 s = size;
			float gx = (GetInterpolatedHeight(x + d, y) - GetInterpolatedHeight(x - d, y)) / (2 * d * s.x);
			float gz = (GetInterpolatedHeight(x, y + d) - GetInterpolatedHeight(x, y - d)) / (2 * d * s.z);
			return new Vector3(-gx, 1, -gz).normalized;
		}

		public int alphamapResolution { get { return alphaRes; } set { alphaRes = value; alpha = null; } }
		public int alphamapLayers { get { return splatPrototypes.Length; } }

		// Made on first use and again when the layer count changes; layer 0 starts full, as in Unity.
		float[,,] A
		{
			get
			{
				if (alpha == null || alpha.GetLength(2) != alphamapLayers)
				{
					alpha = new float[alphaRes, alphaRes, alphamapLayers];
					if (alphamapLayers > 0)
						for (int y = 0; y < alphaRes; y++)
							for (int x = 0; x < alphaRes; x++)
								alpha[y, x, 0] = 1;
				}
				return alpha;
			}
		}

		/// <summary>Layer weights of a w by h block, indexed [y, x, layer].</summary>
		public float[,,] GetAlphamaps(int x, int y, int width, int height)
		{
			float[,,] a = A, r = new float[height, width, alphamapLayers];
			for (int j = 0; j < height; j++)
				for (int i = 0; i < width; i++)
					for (int l = 0; l < alphamapLayers; l++)
						r[j, i, l] = a[y + j, x + i, l];
			return r;
		}

		public void SetAlphamaps(int x, int y, float[,,] map)
		{
			float[,,] a = A;
			for (int j = 0; j < map.GetLength(0); j++)
				for (int i = 0; i < map.GetLength(1); i++)
					for (int l = 0; l < map.GetLength(2); l++)
						a[y + j, x + i, l] = map[j, i, l];
		}

		/// <summary>A copy of the trees; assigning replaces them all.</summary>
		public TreeInstance[] treeInstances
		{
			get { return (TreeInstance[])trees.Clone(); }
			set { trees = (TreeInstance[])value.Clone(); }
		}

		public int detailResolution { get { return detailRes; } }

		/// <summary>Sets the detail grid side (patches are a drawing matter); every detail layer is cleared.</summary>
		public void SetDetailResolution(int detailResolution, int resolutionPerPatch)
		{
			detailRes = detailResolution;
			details = new int[0][,];
		}

		int[,] Layer(int layer)
		{
			if (layer >= details.Length)
				Array.Resize(ref details, layer + 1);
			return details[layer] ??= new int[detailRes, detailRes];
		}

		/// <summary>Detail densities of one layer over a w by h block, indexed [y, x].</summary>
		public int[,] GetDetailLayer(int xBase, int yBase, int width, int height, int layer)
		{
			int[,] d = Layer(layer), r = new int[height, width];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					r[y, x] = d[yBase + y, xBase + x];
			return r;
		}

		public void SetDetailLayer(int xBase, int yBase, int layer, int[,] values)
		{
			int[,] d = Layer(layer);
			for (int y = 0; y < values.GetLength(0); y++)
				for (int x = 0; x < values.GetLength(1); x++)
					d[yBase + y, xBase + x] = values[y, x];
		}
	}

	public partial class Terrain : Behaviour
	{
		public TerrainData terrainData;

		/// <summary>The first enabled terrain in the scene.</summary>
		public static Terrain activeTerrain
		{
			get { return Engine.All<Terrain>().FirstOrDefault(t => t.enabled); }
		}

		/// <summary>Height of the surface under worldPosition, relative to the terrain's own y.</summary>
		public float SampleHeight(Vector3 worldPosition)
		{
			Vector3 p = transform.position, s = terrainData.size;
			return terrainData.GetInterpolatedHeight((worldPosition.x - p.x) / s.x, (worldPosition.z - p.z) / s.z);
		}

		/// <summary>Pushes changes to the renderer; nothing is drawn here, so there is nothing to push.</summary>
		public void Flush()
		{
		}
	}

	public partial struct TreeInstance
	{
		public Vector3 position;
		public float widthScale, heightScale;
		public Color color;
		public int prototypeIndex;
	}

	public partial class TreePrototype
	{
		public GameObject prefab;
	}

	public partial class DetailPrototype
	{
		public Texture2D prototypeTexture;
	}

	public partial class SplatPrototype
	{
		public Texture2D texture;
	}
}
