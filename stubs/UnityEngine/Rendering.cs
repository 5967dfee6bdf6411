// Stand-in for the Unity engine's cameras, renderers, materials, textures and meshes: data holders, nothing drawn.
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { ARGB32 = 5 }

	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);

		public static Camera main
		{
			get { return (Camera)Engine.SceneObjects().FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled)?.GetComponent(typeof(Camera)); }
		}
		public int pixelWidth { get { return (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return (int)(Screen.height * rect.height); } }

		// Orthographic: the view is orthographicSize world units from centre to top, centred on the camera.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize / (pixelHeight * 0.5f);
			Vector3 local = new Vector3((p.x - Screen.width * rect.x - pixelWidth * 0.5f) * unit, (p.y - Screen.height * rect.y - pixelHeight * 0.5f) * unit, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float unit = orthographicSize / (pixelHeight * 0.5f);
			return new Vector3(local.x / unit + pixelWidth * 0.5f + Screen.width * rect.x, local.y / unit + pixelHeight * 0.5f + Screen.height * rect.y, local.z);
		}
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.rotation * Vector3.forward); }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here; Unity returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { objName = name }; }
	}

	public class Texture : Object
	{
		public int width, height;
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;
	}

	public class Texture2D : Texture
	{
		Color[] pixels;
		Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width; this.height = height;
			pixels = new Color[width * height];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = c; }
		/// <summary>
		/// Always clamps here and ignores wrapMode; Unity clamps or repeats out-of-range
		/// coordinates according to the wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		/// <summary>
		/// Empty here; in Unity this uploads pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
		// Loads image bytes: keeps a blank placeholder of the same size where the header gives it (PNG), else 2x2.
		internal bool LoadImage(byte[] data)
		{
			bool png = data != null && data.Length > 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
			width = png ? data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19] : 2;
			height = png ? data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23] : 2;
			pixels = new Color[width * height];
			return png;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; objName = source.objName; }
		/// <summary>
		/// Does nothing here, and SetColor keeps only _Color; in Unity both set the named property
		/// on the material.
		/// </summary>
		public void SetTextureOffset(string propertyName, Vector2 offset) { }
		public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		public int vertexCount { get { return vertices.Length; } }
		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		bool ownMesh;
		// As in Unity, reading mesh gives this filter its own copy of the shared one.
		public Mesh mesh
		{
			get
			{
				if (!ownMesh) { sharedMesh = sharedMesh == null ? new Mesh() : Object.Instantiate(sharedMesh); ownMesh = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; ownMesh = false; }
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		bool ownMaterial;
		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get
			{
				if (!ownMaterial) { sharedMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public class MeshRenderer : Renderer { }
}
