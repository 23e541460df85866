// Stand-in for the Unity engine: the host's side of the player loop. Not a Unity type: the host
// (the example, the tests) registers the scene builders, feeds fingers and keys, runs frames and
// reads what the game printed, played and drew.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		public const float FrameTime = 1f / 30f;

		internal static List<GameObject> mObjects = new List<GameObject>();
		internal static List<Object> mToDestroy = new List<Object>();
		internal static List<MonoBehaviour> mToStart = new List<MonoBehaviour>();
		internal static string mPendingLevel;
		static Dictionary<string, Action> mScenes = new Dictionary<string, Action>();

		// Builds the scenes that have no builder of their own; gets the scene's name.
		public static Action<string> OtherScene;
		// Gets each line as it is printed: scenes, sounds, log lines, the Android activity's calls.
		public static Action<string> Printer;
		public static readonly List<string> Lines = new List<string>();
		// What the last frame drew: kind, screen rectangle, texture name or text.
		public static readonly List<string> Drawn = new List<string>();

		public static void Print(string line)
		{
			Lines.Add(line);
			if (Printer != null) Printer(line);
		}

		public static void AddScene(string name, Action build) { mScenes[name] = build; }

		public static GameObject NewPrefab(string name)
		{
			GameObject g = new GameObject(name);
			MakeAsset(g);
			return g;
		}

		// Adds a component whose fields are set before its Awake, as a scene loads them in Unity.
		public static T Add<T>(GameObject g, Action<T> fields) where T : Component
		{
			T c = (T)g.AddComponentQuietly(typeof(T));
			fields(c);
			Awaken(c);
			return c;
		}

		internal static void MakeAsset(GameObject g)
		{
			g.mIsAsset = true;
			mObjects.Remove(g);
			foreach (Transform child in g.transform.mChildren) MakeAsset(child.gameObject);
		}

		internal static GameObject[] SceneObjects() { return mObjects.ToArray(); }

		internal static void Awaken(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null || c.gameObject.mIsAsset) return;
			Messages.Send(b, "Awake");
			mToStart.Add(b);
		}

		public static void FingerDown(float x, float y) { Input.Finger(x, y, TouchPhase.Began); }
		public static void FingerMove(float x, float y) { Input.Finger(x, y, TouchPhase.Moved); }
		public static void FingerUp() { Input.Finger(Input.mTopLeft.x, Input.mTopLeft.y, TouchPhase.Ended); }
		public static void KeyUp(KeyCode key) { Input.mKeysUp.Add(key); }

		public static void Tap(float x, float y)
		{
			FingerDown(x, y);
			Frame();
			FingerUp();
			Frame();
		}

		public static void Pause()
		{
			foreach (MonoBehaviour b in Behaviours()) Messages.Send(b, "OnApplicationPause", true);
		}

		public static void Run(float seconds)
		{
			for (float t = 0; t < seconds - FrameTime * 0.5f; t += FrameTime) Frame();
		}

		public static void Frame()
		{
			Time.Advance(FrameTime);
			RunStarts();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f) {
				Time.mFixedTime += Time.fixedDeltaTime;
				RunStarts();
				Each("FixedUpdate");
				PhysicsWorld.Step(Time.fixedDeltaTime);
			}
			RunStarts();
			Each("Update");
			Drawn.Clear();
			foreach (MonoBehaviour b in Behaviours().Where(b => b.mStarted && b.enabled && Messages.Find(b.GetType(), "OnGUI") != null).OrderBy(b => b.mGUIDepth).ToList()) {
				GUI.depth = b.mGUIDepth;
				GUI.matrix = Matrix4x4.identity;
				GUI.color = Color.white;
				Messages.Send(b, "OnGUI");
				b.mGUIDepth = GUI.depth;
			}
			GUI.mClick = null;
			if (Camera.main != null) Messages.SendToObject(Camera.main.gameObject, "OnPostRender");
			foreach (Object o in mToDestroy.ToArray()) DestroyNow(o);
			mToDestroy.Clear();
			if (mPendingLevel != null) LoadPending();
			Input.EndFrame();
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach (GameObject g in SceneObjects()) all.AddRange(g.mComponents.OfType<MonoBehaviour>());
			return all;
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour b in Behaviours()) {
				if (b.mStarted && b.enabled) Messages.Send(b, message);
			}
		}

		static void RunStarts()
		{
			while (mToStart.Count > 0) {
				MonoBehaviour[] starting = mToStart.ToArray();
				mToStart.Clear();
				foreach (MonoBehaviour b in starting) {
					if (b.mDestroyed || b.gameObject.mIsAsset) continue;
					b.mStarted = true;
					Messages.Send(b, "Start");
				}
			}
		}

		static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			if (g != null) {
				foreach (Transform child in g.transform.mChildren.ToArray()) DestroyNow(child.gameObject);
				g.transform.parent = null;
				foreach (Component c in g.mComponents.ToArray()) DestroyNow(c);
				g.mDestroyed = true;
				mObjects.Remove(g);
				return;
			}
			Component component = (Component)o;
			if (component is MonoBehaviour) Messages.Send(component, "OnDestroy");
			component.gameObject.mComponents.Remove(component);
			component.mDestroyed = true;
		}

		static void LoadPending()
		{
			string name = mPendingLevel;
			mPendingLevel = null;
			foreach (GameObject g in SceneObjects()) {
				if (g.transform.parent == null && !g.mDontDestroy) DestroyNow(g);
			}
			Application.loadedLevelName = name;
			Print("scene: " + name);
			Action build;
			if (mScenes.TryGetValue(name, out build)) {
				build();
			} else if (OtherScene != null) {
				OtherScene(name);
			}
		}

		// Forgets the scene, the time, the input, the saved preferences and the printed lines.
		public static void Reset()
		{
			foreach (GameObject g in SceneObjects()) {
				if (g.transform.parent == null) DestroyNow(g);
			}
			mToDestroy.Clear();
			mToStart.Clear();
			mPendingLevel = null;
			Lines.Clear();
			Drawn.Clear();
			Time.Reset();
			Input.mPhase = null;
			Input.EndFrame();
			Application.Reset();
			PlayerPrefs.Reset();
			Random.mRandom = new System.Random(1);
			com.unity3d.player.UnityPlayer.currentActivity.Reset();
			AndroidJavaObject.mLastAnswers.Clear();
		}
	}
}
