// Stand-in for the Unity engine: time, application, screen, input, preferences and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static double mTime;
		internal static double mFixedTime;

		public static float time { get { return (float)mTime; } }
		public static float fixedTime { get { return (float)mFixedTime; } }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Returns the last frame's deltaTime unsmoothed, unlike Unity, which averages it over
		/// recent frames.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; }
		public static float timeScale { get; set; }

		static Time() { Reset(); }

		internal static void Advance(float frame)
		{
			realtimeSinceStartup += frame;
			deltaTime = frame * timeScale;
			mTime += deltaTime;
			frameCount++;
		}

		internal static void Reset()
		{
			mTime = 0;
			mFixedTime = 0;
			deltaTime = 0;
			realtimeSinceStartup = 0;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1;
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		WindowsEditor,
		IPhonePlayer,
		Android,
	}

	public static class Application
	{
		internal static bool mQuit;

		public static string loadedLevelName { get; internal set; }
		public static bool isLoadingLevel { get { return Host.mPendingLevel != null; } }
		public static RuntimePlatform platform { get; set; }
		public static int targetFrameRate { get; set; }
		// Host side: true once the game has called Quit().
		public static bool hasQuit { get { return mQuit; } }

		static Application() { Reset(); }

		public static void LoadLevel(string name) { Host.mPendingLevel = name; }

		public static void Quit()
		{
			mQuit = true;
			PlayerPrefs.Save();
			Host.Print("Application.Quit");
		}

		internal static void Reset()
		{
			loadedLevelName = string.Empty;
			mQuit = false;
			// A fixed Android value that the host can set, unlike Unity, where platform is
			// read-only and names the device actually running.
			platform = RuntimePlatform.Android;
		}
	}

	public static class Screen
	{
		public static int width { get; set; }
		public static int height { get; set; }

		/// <summary>
		/// A fixed 800 by 480 that the host can change, unlike Unity, where width and height are
		/// read-only and follow the real display.
		/// </summary>
		static Screen() { width = 800; height = 480; }
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum KeyCode
	{
		Escape,
		M,
	}

	// One finger, fed by the host in screen pixels from the top left; the mouse follows it.
	public static class Input
	{
		internal static TouchPhase? mPhase;
		internal static Vector2 mTopLeft;
		internal static HashSet<KeyCode> mKeysUp = new HashSet<KeyCode>();
		static int mFingerId;

		internal static void Finger(float x, float y, TouchPhase phase)
		{
			if (phase == TouchPhase.Began) {
				mFingerId++;
				GUI.mDown = new Vector2(x, y);
			}
			mTopLeft = new Vector2(x, y);
			mPhase = phase;
			if (phase == TouchPhase.Ended) GUI.mClick = new Vector2[] { GUI.mDown, mTopLeft };
		}

		internal static void EndFrame()
		{
			mKeysUp.Clear();
			if (mPhase == TouchPhase.Ended) {
				mPhase = null;
			} else if (mPhase != null) {
				mPhase = TouchPhase.Stationary;
			}
		}

		public static Touch[] touches
		{
			get
			{
				if (mPhase == null) return new Touch[0];
				Touch t = new Touch();
				t.fingerId = mFingerId;
				t.position = mousePosition;
				t.phase = mPhase.Value;
				return new Touch[] { t };
			}
		}

		public static Vector3 mousePosition { get { return new Vector3(mTopLeft.x, Screen.height - mTopLeft.y, 0); } }
		/// <summary>
		/// Only button 0 ever reports, as the single finger; Unity also reports the right and
		/// middle buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mPhase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mPhase == TouchPhase.Ended; }
		public static bool GetMouseButton(int button) { return button == 0 && mPhase != null && mPhase != TouchPhase.Ended; }
		public static bool GetKeyUp(KeyCode key) { return mKeysUp.Contains(key); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> mValues = new Dictionary<string, object>();
		static string mFile;

		// Host side: keeps the preferences in this file, reading what it holds now.
		public static void UseFile(string path)
		{
			mFile = path;
			mValues.Clear();
			if (!File.Exists(path)) return;
			foreach (KeyValuePair<string, string[]> p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))) {
				string v = p.Value[1];
				mValues[p.Key] = p.Value[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture)
					: p.Value[0] == "float" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
			}
		}

		public static void Save()
		{
			if (mFile == null) return;
			Dictionary<string, string[]> data = mValues.ToDictionary(p => p.Key, p => new string[] {
				p.Value is int ? "int" : p.Value is float ? "float" : "string",
				Convert.ToString(p.Value, CultureInfo.InvariantCulture) });
			File.WriteAllText(mFile, JsonSerializer.Serialize(data));
		}

		internal static void Reset()
		{
			mValues.Clear();
			mFile = null;
		}

		static T Get<T>(string key, T defaultValue)
		{
			object v;
			return mValues.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { mValues[key] = value; }
		public static void SetFloat(string key, float value) { mValues[key] = value; }
		public static void SetString(string key, string value) { mValues[key] = value; }
		public static bool HasKey(string key) { return mValues.ContainsKey(key); }
		public static void DeleteKey(string key) { mValues.Remove(key); }
	}

	// Loads the game's own files from the Resources folder beside the build.
	public static class Resources
	{
		static Dictionary<string, Object> mLoaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			Object o;
			if (mLoaded.TryGetValue(path, out o)) return o;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			if (File.Exists(file + ".png")) {
				byte[] png = File.ReadAllBytes(file + ".png");
				o = new Texture2D(path, BigEndian(png, 16), BigEndian(png, 20));
			} else if (File.Exists(file + ".wav")) {
				o = new AudioClip();
			} else if (File.Exists(file + ".ttf")) {
				o = new Font();
			} else if (File.Exists(file + ".prefab")) {
				GameObject prefab = Host.NewPrefab(Path.GetFileName(path));
				foreach (string line in File.ReadAllLines(file + ".prefab").Where(l => l.Trim().Length > 0)) {
					prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(line.Trim()) ?? a.GetType("UnityEngine." + line.Trim())).First(t => t != null));
				}
				o = prefab;
			}
			if ((object)o != null && !(o is GameObject)) o.name = path;
			mLoaded[path] = o;
			return o;
		}

		static int BigEndian(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }
	}
}
