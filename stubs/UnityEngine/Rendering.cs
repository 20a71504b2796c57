// Stand-in for the Unity engine's rendering side: textures (with real pixels), materials, renderers,
// meshes (real arrays), cameras, lights, render settings, the legacy particle components and gizmos.
// Nothing is drawn: each of these only holds what the game and the host set on it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public enum LightShadows { None, Hard, Soft }

	public partial class Texture : Object {
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	/// <summary>Real pixels, row by row from the bottom; coordinates wrap (Unity's default Repeat mode).</summary>
	public partial class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public Color[] GetPixels(int miplevel = 0) => (Color[])pixels.Clone();
		public void SetPixels(Color[] colors, int miplevel = 0) {
			if (colors.Length < pixels.Length) throw new ArgumentException("Texture2D.SetPixels: " + colors.Length + " colours for " + width + "x" + height + " pixels");
			Array.Copy(colors, pixels, pixels.Length);
		}
		int Index(int x, int y) => ((y % height + height) % height) * width + (x % width + width) % width;
		public Color GetPixel(int x, int y) => pixels[Index(x, y)];
		/// <summary>Unity uploads the pixels to the graphics card here; nothing is drawn, so the pixels above are all there is.</summary>
		public void Apply() { }
	}

	public partial class RenderTexture : Texture {
		public bool isPowerOfTwo, isCubemap;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public partial class Shader : Object {
		public static Shader Find(string name) => new Shader { name = name };
	}

	/// <summary>A shader's properties by name: colours and textures; color is "_Color", mainTexture "_MainTex".</summary>
	public partial class Material : Object {
		public Shader shader;
		public Vector2 mainTextureOffset, mainTextureScale = new Vector2(1, 1);
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		internal Renderer owner;
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) {
			name = source.name; shader = source.shader;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
			colors = new Dictionary<string, Color>(source.colors); textures = new Dictionary<string, Texture>(source.textures);
		}
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.white;
		public void SetColor(string property, Color c) => colors[property] = c;
		public Texture GetTexture(string property) => textures.TryGetValue(property, out Texture t) ? t : null;
		public void SetTexture(string property, Texture t) => textures[property] = t;
	}

	/// <summary>
	/// Draws nothing; holds its materials. As in Unity, material and materials give the renderer its own
	/// copies on first use (named "... (Instance)"), which then are its shared materials too.
	/// </summary>
	public partial class Renderer : Component {
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		public Material sharedMaterial {
			get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
			set { Material[] m = sharedMaterials.Length > 0 ? (Material[])sharedMaterials.Clone() : new Material[1]; m[0] = value; sharedMaterials = m; }
		}
		public Material material { get => Own(0); set => sharedMaterial = value; }
		public Material[] materials {
			get { for (int i = 0; i < sharedMaterials.Length; i++) Own(i); return (Material[])sharedMaterials.Clone(); }
			set => sharedMaterials = (Material[])value.Clone();
		}
		Material Own(int i) {
			if (sharedMaterials.Length == 0) sharedMaterials = new[] { new Material((Shader)null) { name = "Default-Material" } };
			Material m = sharedMaterials[i];
			if (m is null || ReferenceEquals(m.owner, this)) return m;
			Material[] all = (Material[])sharedMaterials.Clone();
			all[i] = new Material(m) { name = m.name + " (Instance)", owner = this };
			sharedMaterials = all;
			return all[i];
		}
	}
	public partial class MeshRenderer : Renderer { }

	public partial class MeshFilter : Component {
		public Mesh mesh;
	}

	/// <summary>Real arrays, kept as given; RecalculateNormals sums the area-weighted normals of the triangles at each vertex.</summary>
	public partial class Mesh : Object {
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public void Clear() {
			vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0];
		}
		public void RecalculateNormals() {
			Vector3[] n = new Vector3[vertices.Length];
			for (int t = 0; t + 2 < triangles.Length; t += 3) {
				int a = triangles[t], b = triangles[t + 1], c = triangles[t + 2];
				Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public partial class Camera : Behaviour {
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		/// <summary>The viewport, 0..1 of the screen.</summary>
		public Rect rect = new Rect(0, 0, 1, 1);
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		/// <summary>The first enabled camera tagged "MainCamera" in the scene.</summary>
		public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public static Camera[] allCameras => Engine.All<Camera>().Where(c => c.enabled).ToArray();
		/// <summary>Draws nothing; answers, as Unity does, whether the target can take a cubemap render.</summary>
		public bool RenderToCubemap(RenderTexture target, int faceMask) => target != null && target.isCubemap;
	}

	public partial class Light : Behaviour {
		public LightShadows shadows;
	}

	public partial class Skybox : Behaviour { }

	public static partial class RenderSettings {
		public static Color fogColor;
		public static float fogDensity;
	}

	/// <summary>The legacy particle system's settings, as plain fields; no particles are made.</summary>
	public partial class ParticleEmitter : Component {
		public bool emit = true;
		public float minEmission = 50, maxEmission = 50, minSize = 0.1f, maxSize = 0.1f;
		public Vector3 localVelocity;
	}
	public partial class ParticleAnimator : Component {
		public bool doesAnimateColor = true;
		public Color[] colorAnimation = Enumerable.Repeat(Color.white, 5).ToArray();
	}

	/// <summary>Editor drawing aids; nothing is drawn.</summary>
	public static partial class Gizmos {
		public static Color color = Color.white;
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}
}
