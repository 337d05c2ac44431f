/******************************************************************************
 * Engine stand-in (not Unity): the renderer is a store only. Renderer,
 * Material, Shader, Texture2D (real pixels), Mesh, LineRenderer,
 * RenderSettings, Gizmos, the legacy GUITexture / GUIText, and TextMesh keep
 * the values they are given; nothing is drawn.
 *****************************************************************************/
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Find always returns a new shader carrying the given name, even when no shader has that name;
	/// Unity returns null when it finds no such shader.
	/// </summary>
	public class Shader : Object
	{
		private static Dictionary<string, int> ids = new Dictionary<string, int>();

		public static Shader Find(string name)
		{
			Shader shader = new Shader();
			shader.name = name;
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if(ids.TryGetValue(name, out id) == false)
			{
				id = ids.Count + 1;
				ids[name] = id;
			}
			return id;
		}
	}

	public class Material : Object
	{
		private Dictionary<int, float> floats = new Dictionary<int, float>();
		private Dictionary<int, Color> colors = new Dictionary<int, Color>();
		private Dictionary<int, Texture> textures = new Dictionary<int, Texture>();

		public Shader shader;

		public Material(Shader shader) { this.shader = shader; }

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			floats = new Dictionary<int, float>(source.floats);
			colors = new Dictionary<int, Color>(source.colors);
			textures = new Dictionary<int, Texture>(source.textures);
		}

		internal override Object Duplicate() { return new Material(this); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetFloat(string propertyName, float value) { floats[Shader.PropertyToID(propertyName)] = value; }
		public void SetFloat(int nameID, float value) { floats[nameID] = value; }
		public float GetFloat(string propertyName) { return GetFloat(Shader.PropertyToID(propertyName)); }
		public float GetFloat(int nameID) { float value; return floats.TryGetValue(nameID, out value) ? value : 0f; }

		public void SetColor(string propertyName, Color value) { colors[Shader.PropertyToID(propertyName)] = value; }
		public void SetColor(int nameID, Color value) { colors[nameID] = value; }
		public Color GetColor(string propertyName) { return GetColor(Shader.PropertyToID(propertyName)); }
		public Color GetColor(int nameID) { Color value; return colors.TryGetValue(nameID, out value) ? value : Color.white; }

		public void SetTexture(string propertyName, Texture value) { textures[Shader.PropertyToID(propertyName)] = value; }
		public Texture GetTexture(string propertyName) { return GetTexture(Shader.PropertyToID(propertyName)); }
		public Texture GetTexture(int nameID) { Texture value; return textures.TryGetValue(nameID, out value) ? value : null; }
	}

	public class Renderer : Component
	{
		private Material ownMaterial;
		private Material shared;
		private bool isEnabled = true;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

		// Unity gives each renderer its own copy at the first read.
		public Material material
		{
			get
			{
				if(ownMaterial == null)
				{
					ownMaterial = shared != null ? new Material(shared) : new Material((Shader)null);
					if(shared != null) ownMaterial.name = shared.name + " (Instance)";
				}
				return ownMaterial;
			}
			set { ownMaterial = value; }
		}

		public Material sharedMaterial
		{
			get { return ownMaterial != null ? ownMaterial : shared; }
			set { shared = value; ownMaterial = null; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];
		public Color startColor;
		public Color endColor;

		public void SetVertexCount(int count) { Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}

	public static class Gizmos
	{
		public static Color color;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public enum TextureWrapMode
	{
		Repeat = 0
	}

	public class Texture : Object
	{
		public TextureWrapMode wrapMode;
	}

	// Holds real pixels.
	public class Texture2D : Texture
	{
		private int texWidth;
		private int texHeight;
		private Color[] pixels;

		public Texture2D(int width, int height)
		{
			texWidth = width;
			texHeight = height;
			pixels = new Color[width * height];
			for(int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}

		public int width { get { return texWidth; } }
		public int height { get { return texHeight; } }

		internal override Object Duplicate()
		{
			Texture2D copy = (Texture2D)base.Duplicate();
			copy.pixels = (Color[])pixels.Clone();
			return copy;
		}

		/// <summary>
		/// Out-of-range coordinates are always clamped to the nearest edge pixel, whatever wrapMode
		/// holds; Unity clamps or repeats them by the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, texWidth - 1);
			y = Mathf.Clamp(y, 0, texHeight - 1);
			return pixels[y * texWidth + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if(x < 0 || y < 0 || x >= texWidth || y >= texHeight) return;
			pixels[y * texWidth + x] = color;
		}

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		}

		public bool Resize(int width, int height)
		{
			texWidth = width;
			texHeight = height;
			pixels = new Color[width * height];
			return true;
		}

		public void Apply() { }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
		public int fontSize;
		public float lineSpacing = 1f;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}
}
