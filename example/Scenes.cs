using System.Collections.Generic;
using UnityEngine;

// Scenes are not written: each builder composes the fewest objects that the scene's scripts need.
public static class Scenes
{
	public static readonly Mesh UnitCube = Cube();

	public static void Register()
	{
		Host.AddScene(MainScript.Scene_StartScreen, StartScreen);
		Host.AddScene(MainScript.Scene_SceneryChooser, () => new GameObject("SceneryChooser").AddComponent<SceneryChooser>());
		Host.AddScene("freebuild1", FreeBuild);
		Host.OtherScene = name => {
			if (name.StartsWith("chooselevel_")) {
				new GameObject("ChooseLevel").AddComponent<ChooseLevel>();
			} else {
				Level();
			}
		};
	}

	static void StartScreen()
	{
		StartScreen start = new GameObject("StartScreen").AddComponent<StartScreen>();
		start.mPlayButton = (Texture)Resources.Load("textures/playbutton");
		start.mRateIt = (Texture)Resources.Load("textures/rateit");
	}

	// A level: put the block onto the target platform; a kill zone lies on the left.
	static void Level()
	{
		Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(30, 1, 1)).isStatic = true;
		BlockScript target = Box("Target", new Vector3(4, 0.25f, 0), new Vector3(2, 0.5f, 1)).AddComponent<BlockScript>();
		Block(new Vector3(0, 0.5f, 0), Vector3.one);
		GameObject kill = Box("KillZone", new Vector3(-6, 1, 0), new Vector3(2, 2, 1));
		kill.collider.isTrigger = true;
		kill.AddComponent<KillZone>().mKillTime = 1;
		Crane(new Vector3(0, 6, 0));
		Player(PlayerScript.GameMode.Reach, target).mAssignmentText = new List<string> { "Put the block", "onto the platform!" };
	}

	// Free build: a block creator fills its place with blocks to build with. It is made after the
	// PlayerScript, so that the saved world is loaded before the creator looks at its place.
	static void FreeBuild()
	{
		Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(30, 1, 1)).isStatic = true;
		Crane(new Vector3(0, 6, 0));
		Player(PlayerScript.GameMode.FreeBuild).mAssignmentText = new List<string> { "Build what you like!" };
		Creator(new Vector3(-4, 0.5f, 0), BlockPrefab());
	}

	public static Transform BlockPrefab()
	{
		GameObject prefab = Host.NewPrefab("Block");
		prefab.AddComponent<MeshFilter>().mesh = UnitCube;
		prefab.AddComponent<Collider>();
		prefab.AddComponent<Rigidbody>();
		prefab.AddComponent<BlockScript>();
		return prefab.transform;
	}

	public static BlockCreator Creator(Vector3 position, Transform block)
	{
		GameObject place = Box("Place", position, new Vector3(1.2f, 1, 1), new GameObject("Creator").transform);
		place.collider.isTrigger = true;
		place.layer = 2;
		return Host.Add<BlockCreator>(place, c => c.mBlock = block);
	}

	public static Mesh Cube()
	{
		Mesh m = new Mesh();
		Vector3[] v = new Vector3[8];
		for (int i = 0; i < 8; i++) v[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
		m.vertices = v;
		m.triangles = new int[] { 0, 2, 1, 2, 3, 1, 4, 5, 6, 5, 7, 6, 0, 4, 2, 4, 6, 2, 1, 3, 5, 3, 7, 5, 0, 1, 4, 1, 5, 4, 2, 6, 3, 6, 7, 3 };
		return m;
	}

	// A box with a collider, at a world position and size, under an optional parent.
	public static GameObject Box(string name, Vector3 position, Vector3 size, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		g.transform.position = position;
		g.transform.localScale = size;
		g.AddComponent<MeshFilter>().mesh = UnitCube;
		g.AddComponent<Renderer>();
		g.AddComponent<Collider>();
		g.transform.parent = parent;
		return g;
	}

	public static BlockScript Block(Vector3 position, Vector3 size)
	{
		GameObject g = Box("Block", position, size);
		g.AddComponent<Rigidbody>();
		return g.AddComponent<BlockScript>();
	}

	// The crane body, the hook with its two claws, the claw's contact detector below it, and the arm.
	public static HookScript Crane(Vector3 position)
	{
		GameObject crane = new GameObject("Crane");
		crane.transform.position = position;
		crane.AddComponent<Rigidbody>().isKinematic = true;
		GameObject g = Box("Hook", position - new Vector3(0, 3, 0), new Vector3(0.6f, 0.3f, 1));
		g.AddComponent<Rigidbody>();
		HookScript hook = g.AddComponent<HookScript>();
		hook.mCrane = crane.AddComponent<CraneScript>();
		hook.mClawCollider = g.collider;
		hook.mClaws = new List<GameObject>();
		for (int side = -1; side <= 1; side += 2) {
			GameObject claw = Box("Claw", g.transform.position + new Vector3(side * 0.25f, -0.25f, 0), new Vector3(0.1f, 0.2f, 1), g.transform);
			claw.collider.isTrigger = true;
			hook.mClaws.Add(claw);
		}
		GameObject detector = Box("ClawContactDetector", g.transform.position - new Vector3(0, 0.3f, 0), new Vector3(0.4f, 0.3f, 1), g.transform);
		detector.collider.isTrigger = true;
		hook.mContactDetector = detector.AddComponent<ClawContactDetector>();
		hook.mArm = new GameObject("Arm");
		hook.mRopeMaterial = new Material("rope");
		hook.mClawOpen = (AudioClip)Resources.Load("sounds/drop1");
		hook.mClawClose = (AudioClip)Resources.Load("sounds/drop2");
		return hook;
	}

	// The camera with the level's PlayerScript; made last, once the level's blocks are there.
	public static PlayerScript Player(PlayerScript.GameMode mode, params BlockScript[] blocks)
	{
		GameObject g = new GameObject("Camera");
		g.transform.position = new Vector3(0, 3, -12);
		g.AddComponent<Camera>();
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.drag = 2;
		return Host.Add<PlayerScript>(g, player => {
			player.mGameMode = mode;
			player.mBlocks = new List<BlockScript>(blocks);
			player.mAssignmentText = new List<string>();
			player.mStartFOV = 60;
			player.mPlayFOV = 50;
			player.mThreeStarTime = 60;
			player.mTwoStarTime = 90;
			player.mCraneMinBounding = new Vector2(-8, 4.2f);
			player.mCraneMaxBounding = new Vector2(8, 8);
			player.PlayTimeColor1 = player.PlayTimeColor2 = player.BriefingColor = player.ButtonColor = Color.white;
			player.LevelLostColor = player.CountdownColor = player.LevelWonColor = Color.white;
		});
	}
}
