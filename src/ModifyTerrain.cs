/*
 * Builds a race course on a Unity terrain, either by generating a random island or by loading one
 * saved locally or downloaded from a server, then lays the road, paints the ground and places
 * checkpoints. Start clears the shared flags and runs GatherData, which generates heights and a
 * closed ring of waypoints and saves them zipped, or imports a saved file. The expimp flag is
 * raised once heights and waypoints are in place, and CreateTheWorld waits on it before building
 * the road. It then waits on the static alldone flag before painting the splatmap, sending
 * PlaceTrees and PlaceDetails, and adding checkpoints. In networked mode (selectionMode 2) the
 * host uploads the zipped data and tells the others through the IslandReady RPC, and each client
 * downloads, applies, saves and builds the island itself.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.SceneManagement;
using UnityEngine;
[Serializable]
public partial class ModifyTerrain : UnityEngine.MonoBehaviour
{
	[NonSerialized]
	public static bool progressBarFlag;
	
	/// <summary>
	/// Cleared by Start and set true only at the end of CreateTheWorld, after the terrain has been
	/// refreshed.
	/// </summary>
	[NonSerialized]
	public static bool islandcreated;
	
	[NonSerialized]
	public static bool splatready;
	
	/// <summary>
	/// CreateTheWorld polls this after BuildTrack and goes on to painting and placing only once it
	/// is true.
	/// </summary>
	[NonSerialized]
	public static bool alldone;
	
	/// <summary>
	/// Sent as the argument of the PlaceTrees and PlaceDetails messages.
	/// </summary>
	[NonSerialized]
	public static Texture2D widesplatmap;
	
	/// <summary>
	/// Heightmap that is overwritten by generation or import and later read back for saving, splat
	/// painting and height sampling.
	/// </summary>
	public TerrainData terrain;
	
	/// <summary>
	/// Base shape added to the random heights; it is read at the same width and height as terrain.
	/// </summary>
	public TerrainData plainterrain;
	
	/// <summary>
	/// Scales the random displacement to ±step*variation, so with 0.005 a step of 2 gives a jitter
	/// of ±0.01.
	/// </summary>
	public float variation;
	
	/// <summary>
	/// Count of waypoints around the loop. The waypoint arrays hold two more entries, and the
	/// checkpoint indices 30 to 256 assume the default of 257.
	/// </summary>
	public int numberofrays;
	
	/// <summary>
	/// Largest height change allowed between one road point and the next.
	/// </summary>
	public float roadvariation;
	
	public Texture2D[] terrainTextures;
	
	public Texture2D splatmap;
	
	public GameObject loadingText;
	
	public GameObject spawn;
	
	public Transform waypointsparent;
	
	public Transform checkPoint;
	
	public Transform checkpointsparent;
	
	public GUITimer timer;
	
	public Transform torre;
	
	/// <summary>
	/// Waypoint coordinates relative to the ring's centre; the world position adds 1000 on x and z.
	/// </summary>
	public float[] waypointx;
	
	public float[] waypointy;
	
	private float rayAngle;
	
	/// <summary>
	/// Rotates the whole ring by π/4, so ray 0 starts on the diagonal.
	/// </summary>
	private float offset;
	
	/// <summary>
	/// Set once heights and waypoints are ready, whether stored or imported; CreateTheWorld waits
	/// on it.
	/// </summary>
	private bool expimp;
	
	private Zipper zipper;
	
	public ModifyTerrain()
	{
		variation = 0.005f;
		numberofrays = 257;
		roadvariation = 0.5f;
		// Angle between two neighbouring rays: a full turn split into numberofrays-1 parts, so
		// with 257 rays rayAngle is 2π/256 and ray 256 lands back on ray 0's angle.
		rayAngle = Mathf.PI * 2 / (numberofrays - 1);
		offset = Mathf.PI / 4;
	}
	public virtual void Start()
	{
		// These flags are static and keep their values across scene loads, so each run clears them
		// first.
		splatready = false;
		alldone = false;
		islandcreated = false;
		GUINavegation.loading = false;
		expimp = false;
		// Sized here, after inspector values are applied, with two extra slots for the overlap
		// that closes the loop.
		waypointx = new float[numberofrays + 2];
		waypointy = new float[numberofrays + 2];
		zipper = default(Zipper);
		StartCoroutine(GatherData());
		Resources.UnloadUnusedAssets();
	}
	public virtual IEnumerator GatherData()
	{
		// A request to reuse the island falls back to generating a new one when no saved file
		// exists.
		if (!GUISettingss.newisland)
		{
			FileInfo info = new FileInfo(GetPath());
			if (info == null || !info.Exists)
			{
				GUISettingss.newisland = true;
			}
		}
		yield return null;
		// Runs in single-player modes, on the network host, or when the same island is replayed;
		// other network clients wait for the IslandReady RPC instead.
		if (GUISettingss.selectionMode < 2 || (GUISettingss.selectionMode == 2 && GUIQuabetix.server || GUINavegation.sameisland))
		{
			if (GUISettingss.newisland && !GUINavegation.sameisland)
			{
				GenerateTerrain();
				GenerateTrack();
				PlotTrack();
				StoreTerrainData();
				// Marks the island as current, so later runs import the saved file rather than
				// generate a new one.
				GUINavegation.sameisland = true;
			}
			else
			{
				// StartCoroutine runs the import at once up to its first yield, and with valid
				// data it never yields, so the waypoints are loaded before PlotTrack runs.
				StartCoroutine(ImportTerrainData());
				PlotTrack();
			}
			StartCoroutine(CreateTheWorld());
		}
	}
	public virtual IEnumerator CreateTheWorld()
	{
		while (!expimp)
		{
			yield return null;
		}
		// BuildTrack samples terrain heights, so it must wait until the heightmap has been
		// written.
		BuildTrack();
		while (!alldone)
		{
			yield return null;
		}
		CreateSplatmap();
		yield return null;
		// SendMessage needs a receiver for each name on this same GameObject.
		this.gameObject.SendMessage("PlaceTrees", widesplatmap);
		this.gameObject.SendMessage("PlaceDetails", widesplatmap);
		CreateCheckPoints();
		loadingText.SetActive(false);
		yield return null;
		Terrain theTerrain = Terrain.activeTerrain;
		// Turning the terrain off and on again makes it pick up the new heights, trees and
		// details. The component is turned, not its object: deactivating the object would stop
		// the coroutines of the scripts on it, such as the host's island upload still waiting.
		theTerrain.enabled = false;
		theTerrain.enabled = true;
		islandcreated = true;
	}
	public virtual void GenerateTerrain()
	{
		// Diamond-square generation; step = width-1 must halve evenly down to 1, so the width must
		// be a power of two plus one, such as 513.
		float width = terrain.heightmapWidth;
		float height = terrain.heightmapHeight;
		float[,] heights = terrain.GetHeights(0, 0, (int)width, (int)height);
		float[,] plainheights = plainterrain.GetHeights(0, 0, (int)width, (int)height);
		float step = width - 1;
		int i;
		int k;
		int p;
		int q;
		for (i = 0; i < width; i++)
		{
			for (k = 0; k < height; k++)
			{
				heights[i, k] = 0;
			}
		}
		float half;
		for (; step > 1; step = half)
		{
			// Diamond step: the centre of each step-sized square becomes the average of its four
			// corners plus noise.
			half = step * 0.5f;
			p = (int)half;
			float ran;
			while (p < width)
			{
				q = (int)half;
				for (; q < height; q = (int)(q + step))
				{
					ran = UnityEngine.Random.Range(-step * variation, step * variation);
					heights[p, q] = ((heights[(int)(p - half), (int)(q - half)] + heights[(int)(p - half), (int)(q + half)] + heights[(int)(p + half), (int)(q - half)] + heights[(int)(p + half), (int)(q + half)]) / 4) + ran;
				}
				p = (int)(p + step);
			}
			// Square step: rows whose index is a multiple of step hold corners and start their
			// midpoints at half; the rows in between start at 0.
			p = 0;
			while (p < width)
			{
				float offset = 0;
				if (p / half % 2 == 0)
				{
					offset = half;
				}
				q = (int)offset;
				while (q < height)
				{
					ran = UnityEngine.Random.Range(-step * variation, step * variation);
					// Border points are skipped, so the whole edge keeps the zero it was given
					// before the base heights are added. For a 5×5 grid the first pass sets only
					// [2,2]; the second sets [1,1], [1,3], [3,1] and [3,3], then [1,2], [2,1],
					// [2,3] and [3,2].
					if (p >= half && p < width - half && q >= half && q < height - half)
					{
						heights[p, q] = ((heights[p, (int)(q - half)] + heights[p, (int)(q + half)] + heights[(int)(p + half), q] + heights[(int)(p - half), q]) / 4) + ran;
					}
					q = (int)(q + step);
				}
				p = (int)(p + half);
			}
		}
		i = 0;
		for (; i < width; i++)
		{
			k = 0;
			for (; k < height; k++)
			{
				heights[i, k] = heights[i, k] + plainheights[i, k];
			}
		}
		p = 1;
		for (; p < width - 1; p++)
		{
			q = 1;
			for (; q < height - 1; q++)
			{
				// Smooths in place with the mean of the eight neighbours (the centre is left out),
				// so points already updated feed the ones after them; the border rows are not
				// smoothed.
				heights[p, q] = ((heights[p - 1, q - 1] + heights[p - 1, q + 1] + heights[p + 1, q - 1] + heights[p + 1, q + 1] + heights[p, q - 1] + heights[p, q + 1] + heights[p + 1, q] + heights[p - 1, q])) / 8;
			}
		}
		terrain.SetHeights(0, 0, heights);
	}
	public virtual void CreateSplatmap()
	{
		float width = terrain.heightmapWidth;
		float height = terrain.heightmapHeight;
		float[,] hgts = terrain.GetHeights(0, 0, (int)width, (int)height);
		// One alpha texel per height sample, with width-1 texels on each side; the four layers are
		// reset, then one or more are set to 1.
		float[,,] splatmapData = terrain.GetAlphamaps(0, 0, (int)(width - 1), (int)(height - 1));
		float flatarea = 0.007f;
		for (int i = 0; i < width - 1; i++)
		{
			for (int k = 0; k < height - 1; k++)
			{
				for (int l = 0; l < 4; l++)
				{
					splatmapData[i, k, l] = 0;
				}
				// A step above 0.007 to the previous row or column marks a slope and gets layer 2,
				// whatever the height.
				if ((k > 0 && Mathf.Abs(hgts[i, k] - hgts[i, k - 1]) > flatarea) || (i > 0 && !(Mathf.Abs(hgts[i, k] - hgts[i - 1, k]) <= flatarea)))
				{
					splatmapData[i, k, 2] = 1.0f;
				}
				else
				{
					// On flat ground the layer follows height: below 0.1 it is layer 3, from 0.1
					// to 0.35 layer 0, and from 0.35 to 0.45 layer 2. For example 0.2 gives layer
					// 0 only.
					if (!(hgts[i, k] >= 0.1f))
					{
						splatmapData[i, k, 3] = 1.0f;
					}
					if (!(hgts[i, k] < 0.1f || hgts[i, k] >= 0.350000f))
					{
						splatmapData[i, k, 0] = 1.0f;
					}
					if (!(hgts[i, k] < 0.350000f || hgts[i, k] >= 0.45000f))
					{
						splatmapData[i, k, 2] = 1.0f;
					}
				}
				// From 0.45 up the ground is always layer 1, with layer 2 cleared, even on slopes.
				if (!(hgts[i, k] < 0.45000f))
				{
					splatmapData[i, k, 1] = 1.0f;
					splatmapData[i, k, 2] = 0;
				}
			}
		}
		terrain.SetAlphamaps(0, 0, splatmapData);
	}
	public virtual void GenerateTrack()
	{
		float[] radius = new float[numberofrays + 2];
		int i;
		for (i = 0; i < numberofrays; i++)
		{
			// The base radius of 680 + 100cos(4θ) gives four bulges between 580 and 780; ray 0
			// starts at 780.
			radius[i] = 680 + 100 * Mathf.Cos(4 * i * rayAngle);
		}
		float magnitude = UnityEngine.Random.Range(-80f, 80f);
		int coeff = 4 * UnityEngine.Random.Range(2, 4);
		// With 257 rays this shifts rays 0 to 64 by one flat amount between -80 and 80.
		for (i = 0; i < numberofrays * 0.25f; i++)
		{
			radius[i] = radius[i] + magnitude * 1;
		}
		float magnitude2 = UnityEngine.Random.Range(20f, 80f);
		int coeff2 = 4 * UnityEngine.Random.Range(2, 4);
		// Rays 65 to 128 get a wave of 8 or 12 cycles, because Random.Range on ints excludes its
		// top value and returns only 2 or 3. The next loops cover rays 129 to 192 and 193 to 256,
		// so every ray is changed once.
		for (i = (int)(1 + numberofrays * 0.25f); i < numberofrays * 0.5f; i++)
		{
			radius[i] = radius[i] + magnitude * Mathf.Cos(coeff2 * i * rayAngle);
		}
		float magnitude3 = UnityEngine.Random.Range(20f, 80f);
		int coeff3 = 4 * UnityEngine.Random.Range(2, 4);
		for (i = (int)(1 + numberofrays * 0.5f); i < numberofrays * 0.75f; i++)
		{
			radius[i] = radius[i] + magnitude * Mathf.Cos(coeff3 * i * rayAngle);
		}
		float magnitude4 = UnityEngine.Random.Range(20f, 80f);
		int coeff4 = 4 * UnityEngine.Random.Range(2, 4);
		for (i = (int)(1 + numberofrays * 0.75f); i < (numberofrays); i++)
		{
			radius[i] = radius[i] + magnitude * Mathf.Cos(coeff4 * i * rayAngle);
		}
		// Rays 257 and 258 lie at the same angles as rays 1 and 2, since 256 steps make a full
		// turn, so the track overlaps its start.
		radius[numberofrays] = radius[1];
		radius[numberofrays + 1] = radius[2];
		for (i = 0; i < numberofrays + 2; i++)
		{
			float angle = i * rayAngle;
			float r = radius[i];
			waypointx[i] = r * Mathf.Cos(angle + offset);
			waypointy[i] = r * Mathf.Sin(angle + offset);
		}
	}
	public virtual void BuildTrack()
	{
		UnityScript.Lang.Array points = new UnityScript.Lang.Array();
		UnityScript.Lang.Array tiltsL = new UnityScript.Lang.Array();
		UnityScript.Lang.Array tiltsR = new UnityScript.Lang.Array();
		float prevHeight = 0;
		float finalHeight = 0;
		float endHeight = 0;
		int i;
		float xpos;
		float zpos;
		float height;
		for (i = 0; i < numberofrays + 2; i += 1)
		{
			xpos = waypointx[i];
			zpos = waypointy[i];
			// The ring is centred at x = z = 1000; the height of the ground under each waypoint is
			// the starting height.
			height = Terrain.activeTerrain.SampleHeight(new Vector3(xpos + 1000, 0, zpos + 1000));
			if (i == 0)
			{
				prevHeight = height;
				endHeight = height;
			}
			// Most points are clamped to ±roadvariation from the previous one. Rays 238 to 256
			// instead ramp linearly from the height at ray 237 back to ray 0's height: with 30 and
			// 40, ray 238 gets 30.53 and ray 256 gets 40, which closes the loop.
			if (i <= numberofrays - 20 || i >= numberofrays)
			{
				if (!(height - prevHeight <= roadvariation))
				{
					height = prevHeight + roadvariation;
				}
				if (!(prevHeight - height <= roadvariation))
				{
					height = prevHeight - roadvariation;
				}
				if (i == numberofrays - 20)
				{
					finalHeight = height;
				}
			}
			else
			{
				height = finalHeight + (endHeight - finalHeight) / 19 * (i - (numberofrays - 20));
			}
			// Rays 30 to 33 copy the previous height, giving a flat stretch for the spawn and the
			// start and finish checkpoints.
			switch (i)
			{
			
			case 30:
			
			case 31:
			
			case 32:
			
			case 33:
				height = prevHeight;
				break;
			}
			// No road point goes below height 22; CreateCheckPoints applies the same floor.
			if (!(height >= 22))
			{
				height = 22;
			}
			points.Add(new Vector3(xpos + 1000, height, zpos + 1000));
			tiltsL.Add(0);
			tiltsR.Add(0);
			if (i == 31)
			{
				// Spawn sits 4 units above the road and 2 units further along z.
				spawn.transform.position = new Vector3(xpos + 1000, height + 4f, zpos + 1002);
			}
			prevHeight = height;
		}
		int textN = 1;
		int rightline = 2;
		int leftline = 1;
		int bridges = 10;
		track trackScript = this.gameObject.GetComponent<track>();
		trackScript.CreateTrack(points, 20, 6, 20, tiltsL, tiltsR, textN, rightline, leftline, true, terrainTextures, splatmap, bridges);
	}
	public virtual void CreateCheckPoints()
	{
		for (int i = 0; i < numberofrays + 2; i++)
		{
			float xpos = waypointx[i];
			float zpos = waypointy[i];
			float height = Terrain.activeTerrain.SampleHeight(new Vector3(xpos + 1000, 0, zpos + 1000));
			if (!(height >= 22))
			{
				height = 22;
			}
			// The start checkpoint CP0 at ray 32 also becomes the timer's start and has the tower
			// placed beside it.
			if (i == 32)
			{
				Transform checkpointGround = UnityEngine.Object.Instantiate(checkPoint, new Vector3(xpos + 1000, height + 4.8f, zpos + 1000), this.transform.rotation);
				checkpointGround.name = "CP" + 0;
				// Find returns the first active object with this name, which is the new instance
				// only if no other object is already called CP0.
				GameObject checkpointfull = GameObject.Find(checkpointGround.name);
				checkpointfull.transform.parent = checkpointsparent;
				CheckPointsControl mycp = checkpointfull.GetComponent<CheckPointsControl>();
				mycp.mynumber = 0;
				timer.startCheckPoint = checkpointfull;
				torre.position = new Vector3(xpos + 1000, height + 10, zpos + 990);
			}
			if (i == 64)
			{
				Transform checkpointGround = UnityEngine.Object.Instantiate(checkPoint, new Vector3(xpos + 1000, height + 4.8f, zpos + 1000), this.transform.rotation);
				checkpointGround.name = "CP" + 1;
				GameObject checkpointfull = GameObject.Find(checkpointGround.name);
				checkpointfull.transform.parent = checkpointsparent;
				Vector3 angles = checkpointfull.transform.eulerAngles;
				// Checkpoints CP1 to CP4 alternate a yaw of 315 and 45 degrees.
				angles.y = 315;
				checkpointfull.transform.eulerAngles = angles;
				CheckPointsControl mycp = checkpointfull.GetComponent<CheckPointsControl>();
				mycp.mynumber = 1;
			}
			if (i == 128)
			{
				Transform checkpointGround = UnityEngine.Object.Instantiate(checkPoint, new Vector3(xpos + 1000, height + 4.8f, zpos + 1000), this.transform.rotation);
				checkpointGround.name = "CP" + 2;
				GameObject checkpointfull = GameObject.Find(checkpointGround.name);
				checkpointfull.transform.parent = checkpointsparent;
				Vector3 angles = checkpointfull.transform.eulerAngles;
				angles.y = 45;
				checkpointfull.transform.eulerAngles = angles;
				CheckPointsControl mycp = checkpointfull.GetComponent<CheckPointsControl>();
				mycp.mynumber = 2;
			}
			if (i == 192)
			{
				Transform checkpointGround = UnityEngine.Object.Instantiate(checkPoint, new Vector3(xpos + 1000, height + 4.8f, zpos + 1000), this.transform.rotation);
				checkpointGround.name = "CP" + 3;
				GameObject checkpointfull = GameObject.Find(checkpointGround.name);
				checkpointfull.transform.parent = checkpointsparent;
				Vector3 angles = checkpointfull.transform.eulerAngles;
				angles.y = 315;
				checkpointfull.transform.eulerAngles = angles;
				CheckPointsControl mycp = checkpointfull.GetComponent<CheckPointsControl>();
				mycp.mynumber = 3;
			}
			if (i == 256)
			{
				Transform checkpointGround = UnityEngine.Object.Instantiate(checkPoint, new Vector3(xpos + 1000, height + 4.8f, zpos + 1000), this.transform.rotation);
				checkpointGround.name = "CP" + 4;
				GameObject checkpointfull = GameObject.Find(checkpointGround.name);
				checkpointfull.transform.parent = checkpointsparent;
				Vector3 angles = checkpointfull.transform.eulerAngles;
				angles.y = 45;
				checkpointfull.transform.eulerAngles = angles;
				CheckPointsControl mycp = checkpointfull.GetComponent<CheckPointsControl>();
				mycp.mynumber = 4;
			}
			// CP5 at ray 30, two rays behind the start, is the finish, so a lap ends just short of
			// where it began.
			if (i == 30)
			{
				Transform checkpointGround = UnityEngine.Object.Instantiate(checkPoint, new Vector3(xpos + 1000, height + 4.8f, zpos + 1000), this.transform.rotation);
				checkpointGround.name = "CP" + 5;
				GameObject checkpointfull = GameObject.Find(checkpointGround.name);
				checkpointfull.transform.parent = checkpointsparent;
				CheckPointsControl mycp = checkpointfull.GetComponent<CheckPointsControl>();
				mycp.mynumber = 5;
				timer.finishCheckPoint = checkpointfull;
			}
		}
	}
	public virtual void StoreTerrainData()
	{
		string path = GetPath();
		float width = terrain.heightmapWidth;
		float height = terrain.heightmapHeight;
		float[,] heights = terrain.GetHeights(0, 0, (int)width, (int)height);
		StringBuilder terrainInfo = new StringBuilder();
		int j = 0;
		// Saved format: one line of x values, one line of y values and one line of every height
		// row by row, each value followed by a space, with the whole text then zipped.
		for (; j < numberofrays + 2; j++)
		{
			// Numbers are written in the current culture and may use a decimal comma;
			// ApplyTerrainInformation turns commas into dots before parsing.
			terrainInfo.Append(waypointx[j] + " ");
		}
		terrainInfo.Append("\n");
		j = 0;
		for (; j < numberofrays + 2; j++)
		{
			terrainInfo.Append(waypointy[j] + " ");
		}
		terrainInfo.Append("\n");
		j = 0;
		int p;
		for (; j < height; j++)
		{
			p = 0;
			for (; p < width; p++)
			{
				terrainInfo.Append(heights[j, p] + " ");
			}
		}
		// Overwrites any earlier save at the same path.
		StreamWriter writer = new StreamWriter(path);
		string result = Zipper.ZipString(terrainInfo.ToString());
		writer.WriteLine(result);
		writer.Close();
		// Unblocks CreateTheWorld.
		expimp = true;
		if (GUISettingss.selectionMode == 2 && GUIQuabetix.server && !GUINavegation.sameisland)
		{
			StartCoroutine(UploadTerrainData(result));
		}
	}
	public virtual string GetPath()
	{
		string path = Application.persistentDataPath;
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			// In the editor, the 7-character "/Assets" is cut from the data path, so saves go to a
			// Saved folder beside it.
			path = (Application.dataPath.Substring(0, Application.dataPath.Length - 7) + "/Saved");
		}
		string c = "/";
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/Library/Application Support/quabeTix Games/Island Racer";
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
		if (Application.platform == RuntimePlatform.WindowsPlayer)
		{
			string s = Application.dataPath;
			s = s.Replace("/", "\\");
			path = (s + "\\Saved");
			// Windows paths use backslashes throughout, including the separator before the file
			// name.
			c = "\\";
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
		if (Application.platform == RuntimePlatform.LinuxPlayer)
		{
			// The home folder: on .NET, Personal is ~/Documents, or empty when that is missing.
			path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Library/Application Support/quabeTix Games/Island Racer";
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
		if (Application.platform == RuntimePlatform.Android)
		{
			path = (Application.persistentDataPath + "/Track");
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Caches") + "/IslandRacer/Track";
			// Directory.CreateDirectory does nothing when the folder already exists.
			Directory.CreateDirectory(path);
		}
		// On platforms not listed above, the file goes in the persistent data folder.
		path = path + c + "Randomized.bkn";
		return path;
	}
	public virtual IEnumerator ImportTerrainData()
	{
		string path = GetPath();
		FileInfo info = new FileInfo(path);
		// The network host forwards the still-zipped file text unchanged as the upload payload.
		if (info != null && info.Exists)
		{
			string terrainInfo = File.ReadAllText(path);
			if (GUISettingss.selectionMode == 2 && GUIQuabetix.server && !GUINavegation.sameisland)
			{
				StartCoroutine(UploadTerrainData(terrainInfo));
			}
			StartCoroutine(ApplyTerrainInformation(terrainInfo));
		}
		else
		{
			// With no file to load, network play is stopped first, given two seconds, and then the
			// Settings scene is loaded.
			if (GUISettingss.selectionMode == 2)
			{
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			SceneManager.LoadScene("Settings");
		}
	}
	[RPC]
	public virtual void IslandReady(string GameID)
	{
		// Called by the host on the other players once its upload ends; a player who already has
		// this island skips the download.
		if (!GUINavegation.sameisland)
		{
			StartCoroutine(DownloadTerrainData(GameID));
		}
	}
	public virtual IEnumerator UploadTerrainData(string terraindata)
	{
		// The game ID comes from the server, or from a random number if that request fails.
		string gameID = string.Empty;
		WWW hs_id = new WWW("http://www.islandserver.example/IslandRacer/getid.php");
		yield return hs_id;
		if (!string.IsNullOrEmpty(hs_id.error))
		{
			gameID = UnityEngine.Random.Range(0, 999999999).ToString();
		}
		else
		{
			gameID = hs_id.text;
		}
		WWWForm form = new WWWForm();
		form.AddField("gameID", gameID);
		form.AddField("data", terraindata);
		WWW hs_post = new WWW("http://www.islandserver.example/IslandRacer/addisland.php", form);
		yield return hs_post;
		// Retries the post once after a second and then sends the RPC either way.
		if (!string.IsNullOrEmpty(hs_post.error))
		{
			Debug.Log("ERROR " + hs_post.error);
			yield return new WaitForSeconds(1);
			hs_post = new WWW("http://www.islandserver.example/IslandRacer/addisland.php", form);
			yield return hs_post;
		}
		this.GetComponent<NetworkView>().RPC("IslandReady", RPCMode.Others, gameID);
	}
	public virtual IEnumerator DownloadTerrainData(string gid)
	{
		// The ID is escaped because it is placed in a query string.
		string shot_url = "http://www.islandserver.example/IslandRacer/getisland.php?gameID=" + Uri.EscapeDataString(gid);
		WWW hs_post = new WWW(shot_url);
		yield return hs_post;
		if (!string.IsNullOrEmpty(hs_post.error))
		{
			print("Error " + hs_post.error);
			if (GUISettingss.selectionMode == 2)
			{
				GUINavegation.StopGame();
				yield return new WaitForSeconds(2);
			}
			SceneManager.LoadScene("Settings");
		}
		else
		{
			string tdata = hs_post.text;
			StartCoroutine(ApplyTerrainInformation(tdata));
		}
		// Asks the server to delete the stored island after the fetch.
		WWW hs_del = new WWW("http://www.islandserver.example/IslandRacer/deleteisland.php?gameID=" + Uri.EscapeDataString(gid));
		yield return hs_del;
	}
	public virtual IEnumerator ApplyTerrainInformation(string str)
	{
		float myFloat;
		string textReader = Zipper.UnzipString(str);
		UnityScript.Lang.Array linesArr = (UnityScript.Lang.Array)textReader.Split(new char[] { "\n"[0] });
		int i;
		int j;
		// Needs at least the x, y and height lines; every failed check goes through
		// CancelTerrainImport.
		if (linesArr.length < 3)
		{
			yield return StartCoroutine(CancelTerrainImport());
			yield break;
		}
		string line = linesArr[0].ToString();
		UnityScript.Lang.Array arr = (UnityScript.Lang.Array)line.Split(new char[] { " "[0] });
		// Each waypoint line must hold at least numberofrays+2 fields; the trailing space adds one
		// empty field at the end.
		if (arr.length < numberofrays + 2)
		{
			yield return StartCoroutine(CancelTerrainImport());
			yield break;
		}
		i = 0;
		while (i < numberofrays + 2)
		{
			string arri = arr[i].ToString();
			// Comma decimals are turned into dots so that values written under any culture parse
			// with the invariant format.
			if (float.TryParse(arri.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out myFloat))
			{
				waypointx[i] = myFloat;
			}
			else
			{
				Debug.Log("Corrupted data detected, terrain import is cancelled!");
				if (GUISettingss.selectionMode == 2)
				{
					GUINavegation.StopGame();
					yield return new WaitForSeconds(2);
				}
				SceneManager.LoadScene("Settings");
				yield break;
			}
			i++;
		}
		line = linesArr[1].ToString();
		arr = (UnityScript.Lang.Array)line.Split(new char[] { " "[0] });
		if (arr.length < numberofrays + 2)
		{
			yield return StartCoroutine(CancelTerrainImport());
			yield break;
		}
		i = 0;
		while (i < numberofrays + 2)
		{
			string arri = arr[i].ToString();
			if (float.TryParse(arri.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out myFloat))
			{
				waypointy[i] = myFloat;
			}
			else
			{
				Debug.Log("Corrupted data detected, terrain import is cancelled!");
				if (GUISettingss.selectionMode == 2)
				{
					GUINavegation.StopGame();
					yield return new WaitForSeconds(2);
				}
				SceneManager.LoadScene("Settings");
				yield break;
			}
			i++;
		}
		line = linesArr[2].ToString();
		arr = (UnityScript.Lang.Array)line.Split(new char[] { " "[0] });
		// Drops the empty last field left by the trailing space.
		arr.pop();
		float[] heightData = new float[arr.length];
		i = 0;
		while (i < arr.length)
		{
			string arri = arr[i].ToString();
			if (float.TryParse(arri.Replace(",", "."), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out myFloat))
			{
				heightData[i] = myFloat;
			}
			else
			{
				Debug.Log("Corrupted data detected, terrain import is cancelled!");
				if (GUISettingss.selectionMode == 2)
				{
					GUINavegation.StopGame();
					yield return new WaitForSeconds(2);
				}
				SceneManager.LoadScene("Settings");
				yield break;
			}
			i++;
		}
		// Extra values are ignored, but fewer than width×height cancels the import.
		if (heightData.Length < terrain.heightmapHeight * terrain.heightmapWidth)
		{
			yield return StartCoroutine(CancelTerrainImport());
			yield break;
		}
		float[,] tData = terrain.GetHeights(0, 0, terrain.heightmapWidth, terrain.heightmapHeight);
		i = 0;
		while (i < terrain.heightmapHeight)
		{
			j = 0;
			for (; j < terrain.heightmapWidth; j++)
			{
				// Reads row by row, in the same order StoreTerrainData wrote the heights.
				tData[i, j] = heightData[i * terrain.heightmapWidth + j];
			}
			i++;
		}
		terrain.SetHeights(0, 0, tData);
		expimp = true;
		// A network client with a fresh island was skipped by GatherData, so it plots, saves
		// locally and builds the world here; saving does not upload, because that needs the host.
		if (GUISettingss.selectionMode == 2 && !GUIQuabetix.server && !GUINavegation.sameisland)
		{
			PlotTrack();
			StoreTerrainData();
			StartCoroutine(CreateTheWorld());
		}
	}
	private IEnumerator CancelTerrainImport()
	{
		Debug.Log("Corrupted data detected, terrain import is cancelled!");
		if (GUISettingss.selectionMode == 2)
		{
			GUINavegation.StopGame();
			yield return new WaitForSeconds(2);
		}
		SceneManager.LoadScene("Settings");
	}
	public virtual void Main()
	{
	}
}
