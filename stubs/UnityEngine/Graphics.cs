// Stand-in for the Unity engine: assets, camera, sound and GUI. Nothing is rendered or heard:
// meshes and materials keep their data, sounds are printed, and the GUI records what it drew
// (in screen pixels from the top left) so that the host can list the frame's screen.
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		internal Texture2D(string name, int width, int height)
		{
			this.name = name;
			this.width = width;
			this.height = height;
		}
	}

	public class Font : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
		/// <summary>
		/// In this stub the string only becomes the material's name, while Unity compiles it as
		/// shader source.
		/// </summary>
		public Material(string contents) { name = contents; }
	}

	public class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];

		public Vector2[] uv;
		public Color[] colors;
		public int[] triangles;
		public Bounds bounds;

		public Vector3[] vertices { get { return mVertices; } set { mVertices = value; RecalculateBounds(); } }
		public int vertexCount { get { return mVertices.Length; } }

		/// <summary>
		/// Leaves the normals as they are, unlike Unity, which computes them from the triangles.
		/// </summary>
		public void RecalculateNormals() { }

		public void RecalculateBounds()
		{
			bounds = new Bounds(mVertices.Length > 0 ? mVertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in mVertices) bounds.Encapsulate(new Bounds(v, Vector3.zero));
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh;
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class GUITexture : Behaviour
	{
	}

	public class ParticleEmitter : Component
	{
		/// <summary>
		/// Emits nothing, unlike Unity, which emits a particle.
		/// </summary>
		public void Emit() { }
	}

	public static class GL
	{
		public const int TRIANGLES = 4;
		public const int QUADS = 7;

		/// <summary>
		/// Begin and the other GL calls draw nothing here, where Unity draws immediate-mode
		/// primitives.
		/// </summary>
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Color(Color c) { }
		public static void Vertex(Vector3 v) { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the mesh for one frame.
		/// </summary>
		public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
	}

	// A perspective camera looking along its forward axis; fieldOfView is vertical, in degrees.
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		/// <summary>
		/// Takes the first enabled camera with any tag, while Unity's main camera is the first
		/// enabled one tagged MainCamera.
		/// </summary>
		public static Camera main { get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled); } }
		public static Camera mainCamera { get { return main; } }

		float HalfHeight { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(0.5f + local.x / (local.z * HalfHeight * Aspect) * 0.5f, 0.5f + local.y / (local.z * HalfHeight) * 0.5f, local.z);
		}

		Vector3 ViewportDirection(Vector3 v)
		{
			return new Vector3((v.x - 0.5f) * 2 * HalfHeight * Aspect, (v.y - 0.5f) * 2 * HalfHeight, 1);
		}

		public Ray ViewportPointToRay(Vector3 v) { return new Ray(transform.position, transform.rotation * ViewportDirection(v)); }
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(new Vector3(s.x / Screen.width, s.y / Screen.height, 0)); }

		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return transform.position + transform.rotation * (ViewportDirection(new Vector3(s.x / Screen.width, s.y / Screen.height, 0)) * s.z);
		}
	}

	public class AudioSource : Behaviour
	{
		bool mPlaying;

		public AudioClip clip;
		public float volume = 1;
		public float pitch = 1;

		public bool isPlaying { get { return mPlaying; } }

		/// <summary>
		/// Only prints the clip's name, and isPlaying then stays true until Stop or Pause, while
		/// Unity's turns false once the clip ends.
		/// </summary>
		public void Play()
		{
			mPlaying = true;
			Host.Print("sound: " + clip.name);
		}

		public void Stop() { mPlaying = false; }
		public void Pause() { mPlaying = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { Host.Print("sound: " + clip.name); }
		/// <summary>
		/// The volume is ignored.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { PlayClipAtPoint(clip, position); }
	}

	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight,
	}

	public enum ImagePosition
	{
		ImageLeft,
		ImageAbove,
		ImageOnly,
		TextOnly,
	}

	public class GUIStyleState
	{
		public Color textColor;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public Font font;
		public GUIStyleState normal = new GUIStyleState();
		public ImagePosition imagePosition;
		public bool stretchWidth;
		public bool stretchHeight;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			alignment = other.alignment;
			font = other.font;
			normal.textColor = other.normal.textColor;
			normal.background = other.normal.background;
			imagePosition = other.imagePosition;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
		}
	}

	public static class GUI
	{
		internal static Vector2 mDown;
		internal static Vector2[] mClick;

		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static Color color = Color.white;
		public static int depth;

		static Rect Record(string kind, Rect r, string what)
		{
			Vector3 a = matrix.MultiplyPoint(new Vector3(r.xMin, r.yMin, 0));
			Vector3 b = matrix.MultiplyPoint(new Vector3(r.xMax, r.yMax, 0));
			Rect screen = new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
			string alpha = color.a < 1 ? string.Format(CultureInfo.InvariantCulture, " (alpha {0:F2})", color.a) : string.Empty;
			Host.Drawn.Add(kind + " " + screen + " " + what + alpha);
			return screen;
		}

		static string Name(Texture t) { return t == null ? "(none)" : t.name; }

		static bool Clicked(Rect screen)
		{
			if (mClick == null || !screen.Contains(mClick[0]) || !screen.Contains(mClick[1])) return false;
			mClick = null;
			return true;
		}

		public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked(Record("button", position, Name(image))); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			return Clicked(Record("button", position, text.Length > 0 ? "\"" + text + "\"" : Name(style.normal.background)));
		}

		public static void Label(Rect position, string text, GUIStyle style) { Record("label", position, "\"" + text.Replace("\n", " / ") + "\""); }
		public static void DrawTexture(Rect position, Texture image) { Record("texture", position, Name(image)); }
	}
}
