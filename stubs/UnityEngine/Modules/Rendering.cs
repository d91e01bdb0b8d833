// Stand-in for Unity's engine API (not the engine): renderers, materials, meshes, textures, cameras and lights; they hold what is set and nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextureFormat { ARGB32 = 5, RGBA32 = 4 }

	public enum RenderTextureFormat { ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

	[System.Flags]
	public enum DepthTextureMode { Depth = 1, DepthNormals = 2 }

	public enum FogMode { ExponentialSquared = 3 }

	// Named shader values, held by materials and property blocks.
	internal class ShaderValues
	{
		internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
		internal object owner;

		// A copy of an owner (Instantiate clones it member by member) gets its own values on first use.
		internal static ShaderValues Own(ref ShaderValues v, object owner)
		{
			if (v == null) v = new ShaderValues { owner = owner };
			else if (v.owner != owner) { var c = new ShaderValues { owner = owner }; c.CopyFrom(v); v = c; }
			return v;
		}

		internal T Get<T>(string name) { return values.TryGetValue(name, out object v) && v is T t ? t : default(T); }
		internal void CopyFrom(ShaderValues other)
		{
			values.Clear();
			foreach (var p in other.values) values[p.Key] = p.Value;
		}
	}

	public partial class Shader : Object
	{
		// Shaders are engine data: a found shader is a blank placeholder bearing the name.
		public static Shader Find(string name)
		{
			// Never null here, even for a name that no shader has, whereas Unity returns null when
			// it finds no shader.
			return new Shader { name = name };
		}
	}

	public partial class Material : Object
	{
		ShaderValues values;
		ShaderValues props { get { return ShaderValues.Own(ref values, this); } }

		internal Material() { }
		public Material(Shader shader) { this.shader = shader; }
		// A renderer's own copy of a shared material.
		internal Material(Material source)
		{
			shader = source.shader;
			renderQueue = source.renderQueue;
			name = source.name;
			props.CopyFrom(source.props);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		// Without the shader's data, a material has a property once a value is held under its name.
		public bool HasProperty(string name) { return props.values.ContainsKey(name); }

		public void SetColor(string name, Color value) { props.values[name] = value; }
		public Color GetColor(string name) { return props.Get<Color>(name); }
		public void SetFloat(string name, float value) { props.values[name] = value; }
		public float GetFloat(string name) { return props.Get<float>(name); }
		public void SetVector(string name, Vector4 value) { props.values[name] = value; }
		public void SetTexture(string name, Texture value) { props.values[name] = value; }
		public Texture GetTexture(string name) { return props.Get<Texture>(name); }
		public void SetTextureOffset(string name, Vector2 value) { props.values[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return props.Get<Vector2>(name + "_ST.offset"); }
		public void SetTextureScale(string name, Vector2 value) { props.values[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return props.values.TryGetValue(name + "_ST.scale", out object v) ? (Vector2)v : Vector2.one; }
	}

	public partial class MaterialPropertyBlock
	{
		internal readonly ShaderValues props = new ShaderValues();
		internal bool isEmpty { get { return props.values.Count == 0; } }
		public void SetColor(string name, Color value) { props.values[name] = value; }
	}

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public partial class Texture2D : Texture
	{
		Color[] pixels;

		internal Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Resize(width, height);
		}

		internal void Resize(int w, int h)
		{
			base.width = w;
			base.height = h;
			pixels = new Color[w * h];
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] block = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = pixels[(y + j) * width + x + i];
			return block;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors.Length < pixels.Length) throw new System.ArgumentException("Array size must be at least width*height");
			System.Array.Copy(colors, pixels, pixels.Length);
		}
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
		}
		public void Apply() { }
	}

	public static partial class ImageConversion
	{
		// Images are not decoded: a readable PNG or JPEG header gives the size, and the pixels are blank.
		public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable = false)
		{
			if (tex == null || data == null) return false;
			int w = 0, h = 0;
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xC3)
					{
						h = (data[i + 5] << 8) | data[i + 6];
						w = (data[i + 7] << 8) | data[i + 8];
						break;
					}
					i += 2 + len;
				}
			}
			if (w <= 0 || h <= 0) return false;
			tex.Resize(w, h);
			return true;
		}
	}

	public partial class RenderTexture : Texture
	{
		internal RenderTexture() : this(256, 256, 0) { }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public int depth { get; set; }
		public static RenderTexture active { get; set; }
		public void Release() { }

		public bool Create() { return true; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			// Makes a new texture on each call, and ReleaseTemporary does nothing, whereas Unity
			// reuses a matching texture that was released earlier.
			return new RenderTexture(width, height, depthBuffer, format);
		}
		public static void ReleaseTemporary(RenderTexture temp) { }
	}

	public static partial class Graphics
	{
		// Nothing is drawn.
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
		public static void DrawTexture(Rect screenRect, Texture texture) { }
	}

	public partial class ComputeShader : Object
	{
		ShaderValues values;
		ShaderValues props { get { return ShaderValues.Own(ref values, this); } }
		public void SetFloat(string name, float val) { props.values[name] = val; }
		public void SetInt(string name, int val) { props.values[name] = val; }
		public void SetVector(string name, Vector4 val) { props.values[name] = val; }
	}

	public partial class Mesh : Object
	{
		Vector3[] verts = new Vector3[0];
		/// <summary>
		/// The getter hands back the held array itself, so writing into it changes the mesh,
		/// whereas Unity returns a copy. Assigning vertices recomputes bounds here, but assigning
		/// triangles leaves them alone, which is the reverse of Unity.
		/// </summary>
		public Vector3[] vertices { get { return verts; } set { verts = value ?? new Vector3[0]; RecalculateBounds(); } }
		public Bounds bounds { get; set; }
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector2[] uv2 { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public BoneWeight[] boneWeights { get; set; } = new BoneWeight[0];
		public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
		public int vertexCount { get { return vertices.Length; } }

		void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = default(Bounds); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts) { min = WorldBox.Min(min, v); max = WorldBox.Max(max, v); }
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[vertices.Length];
			for (int i = 0; i + 2 < triangles.Length; i += 3)
			{
				int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
				Vector3 face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			normals = n;
		}
	}

	public struct BoneWeight { }

	public partial class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		/// <summary>
		/// Returns the shared mesh itself, whereas Unity's mesh getter first duplicates the shared
		/// mesh for this filter alone.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	// The world-space box around a box given in a transform's own space.
	internal static class WorldBox
	{
		internal static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z)); }
		internal static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z)); }

		internal static Bounds Of(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = t.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z));
				min = Min(min, corner);
				max = Max(max, corner);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public partial class Renderer : Component
	{
		Material[] shared = new Material[0];
		// Whether the materials are this renderer's own copies, and its property blocks; a copy made by
		// Instantiate starts with neither, as the engine's does.
		class State
		{
			public object owner;
			public bool instanced;
			public readonly Dictionary<int, MaterialPropertyBlock> blocks = new Dictionary<int, MaterialPropertyBlock>();
		}
		State state;
		State S { get { if (state == null || state.owner != this) state = new State { owner = this }; return state; } }
		bool instanced { get { return S.instanced; } set { S.instanced = value; } }
		Dictionary<int, MaterialPropertyBlock> blocks { get { return S.blocks; } }

		public bool enabled { get; set; } = true;
		public bool isPartOfStaticBatch { get { return false; } }

		// The mesh drawn, if any; its box in the renderer's space gives the world bounds.
		internal virtual Mesh DrawnMesh { get { MeshFilter f = GetComponent<MeshFilter>(); return f != null ? f.sharedMesh : null; } }
		public Bounds bounds
		{
			get
			{
				Mesh m = DrawnMesh;
				return m != null ? WorldBox.Of(transform, m.bounds.center, m.bounds.size) : new Bounds(transform.position, Vector3.zero);
			}
		}

		public void GetSharedMaterials(List<Material> m)
		{
			m.Clear();
			m.AddRange(shared);
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; }
		}
		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { Material[] m = shared.Length == 0 ? new Material[1] : (Material[])shared.Clone(); m[0] = value; shared = m; instanced = false; }
		}

		// As in Unity, reading the instance material copies the shared ones for this renderer alone.
		public Material material
		{
			get
			{
				if (!instanced)
				{
					Material[] own = new Material[shared.Length];
					for (int i = 0; i < shared.Length; i++)
						if (shared[i] != null) own[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					shared = own;
					instanced = true;
				}
				return shared.Length > 0 ? shared[0] : null;
			}
			set { sharedMaterial = value; instanced = true; }
		}

		public bool HasPropertyBlock() { return blocks.Count > 0; }
		public void SetPropertyBlock(MaterialPropertyBlock properties) { SetPropertyBlock(properties, -1); }

		// Blocks are kept per material slot; -1 is the block for the whole renderer.
		public void GetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			if (blocks.TryGetValue(materialIndex, out MaterialPropertyBlock b)) properties.props.CopyFrom(b.props); else properties.props.values.Clear();
		}
		public void SetPropertyBlock(MaterialPropertyBlock properties, int materialIndex)
		{
			if (properties == null || properties.isEmpty) { blocks.Remove(materialIndex); return; }
			var b = new MaterialPropertyBlock();
			b.props.CopyFrom(properties.props);
			blocks[materialIndex] = b;
		}
	}

	public partial class MeshRenderer : Renderer { }

	public partial class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		internal override Mesh DrawnMesh { get { return sharedMesh; } }
		public Transform[] bones { get; set; } = new Transform[0];
		public Transform rootBone { get; set; }
		public bool updateWhenOffscreen { get; set; }
	}

	public partial class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Vector2 size { get; set; }
	}

	public partial class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public int positionCount
		{
			get { return positions.Length; }
			set { System.Array.Resize(ref positions, Mathf.Max(0, value)); }
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public partial class TrailRenderer : Renderer
	{
		// No trail is laid down as the object moves; only points set here are held.
		Vector3[] points = new Vector3[0];
		public int positionCount { get { return points.Length; } }
		public int GetPositions(Vector3[] positions)
		{
			int n = Mathf.Min(positions.Length, points.Length);
			System.Array.Copy(points, positions, n);
			return n;
		}
		public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
	}

	public partial class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
	}

	public partial class Projector : Behaviour
	{
		public Material material { get; set; }
		public float nearClipPlane { get; set; } = 0.1f;
		public float farClipPlane { get; set; } = 100f;
	}

	public partial class Terrain : Behaviour { }

	public static partial class QualitySettings
	{
		// The project's levels are engine data not held here; these are the engine's default levels.
		public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
		static int level = 5;
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = Mathf.Clamp(index, 0, names.Length - 1); }
	}

	public static partial class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; } = Color.gray;
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static float fogDensity { get; set; } = 0.01f;
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }
	}

	public partial class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }

		float? aspectSet;
		public float aspect
		{
			get { return aspectSet ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { aspectSet = value; }
		}

		// The viewport fills the target.
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		// Nothing is drawn.
		public void Render() { }

		// Half the view's width and height at distance z in front of the camera.
		Vector2 HalfExtents(float z)
		{
			float h = z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(local.z);
			if (half.y == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(0.5f + 0.5f * local.x / half.x, 0.5f + 0.5f * local.y / half.y, local.z);
		}

		Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 onNear = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = onNear - transform.position;
			return new Ray(onNear, dir);
		}
	}
}
