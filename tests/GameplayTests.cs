/*
 * Plays composed levels and checks each gameplay script by its effect. Levels are built inside
 * PlayLevel's compose action from Scenes boxes, blocks, crane and player. The host then runs for
 * set seconds while Stick and Grab feed touches at fixed screen points, and asserts read
 * positions, stars, shown text, printed sounds and materials. Some tests build objects straight
 * into the fresh world without PlayLevel. Compose builds a level for each win rule that starts
 * unwon and returns the one move that wins it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameplayTests : GameTest
{
	/// <summary>
	/// A unit cube centred at (x, y); at y 0.5 it rests on Floor, whose top face is at y 0.
	/// </summary>
	static BlockScript Block(float x, float y) { return Scenes.Block(new Vector3(x, y, 0), Vector3.one); }

	static BlockScript Smiley(float x, float y)
	{
		BlockScript b = Block(x, y);
		b.gameObject.layer = 8;
		SmileyScript s = b.gameObject.AddComponent<SmileyScript>();
		s.mMatHappy = new Material("happy");
		s.mMatIndifferent = new Material("indifferent");
		s.mMatShocked = new Material("shocked");
		s.mMatUnhappy = new Material("unhappy");
		return b;
	}

	// A block of two colliders side by side, each half of it.
	static BlockScript TwoParts(float x, float y)
	{
		GameObject g = new GameObject("Block");
		g.transform.position = new Vector3(x, y, 0);
		// Side takes -1 and 1, so the two 0.5-wide parts sit at x - 0.25 and x + 0.25 and together
		// cover the one-unit span of Block; the Rigidbody and BlockScript go on the parent only.
		for (int side = -1; side <= 1; side += 2) Scenes.Box("Part", new Vector3(x + side * 0.25f, y, 0), new Vector3(0.5f, 1, 1), g.transform);
		g.AddComponent<Rigidbody>();
		return g.AddComponent<BlockScript>();
	}

	static void Water(float x, float y, float w, float h)
	{
		GameObject water = Scenes.Box("Water", new Vector3(x, y, 0), new Vector3(w, h, 1));
		water.collider.isTrigger = true;
		water.AddComponent<Water>();
	}

	static void Grab() { Host.Tap(705, 355); Host.Run(0.5f); }

	static void Stick(float dx, float dy, float seconds)
	{
		// One frame lets the touch begin before it moves, then the finger stays offset by (dx, dy)
		// for the given seconds. A dx of 65 drives the crane right and a dy of -65 raises the
		// hook.
		Host.FingerDown(125, 355);
		Host.Frame();
		Host.FingerMove(125 + dx, 355 + dy);
		Host.Run(seconds);
		Host.FingerUp();
		Host.Frame();
	}

	[Fact]
	public void TheStickMovesTheCraneAndItStopsAtTheBounding()
	{
		PlayLevel(() => { Floor(); Scenes.Crane(new Vector3(0, 6, 0)); Scenes.Player(PlayerScript.GameMode.Reach); });
		CraneScript crane = Find<CraneScript>();
		// One second carries the crane to about x 4; two more seconds would carry it further, but
		// it is expected to stop exactly at x 8.
		Stick(65, 0, 1);
		Assert.InRange(crane.transform.position.x, 3.5f, 4.5f);
		Assert.InRange(Find<HookScript>().transform.position.x, 2, 4.5f);
		Stick(65, 0, 2);
		Assert.Equal(8, crane.transform.position.x, 3);
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 1)]
	[InlineData(false, 2)]
	public void TheClawGrabsTheBlockBelowItAndLetsItGo(bool grabbedBecomesChild, int parts)
	{
		BlockScript block = null;
		HookScript hook = null;
		PlayLevel(() => {
			Floor();
			block = parts == 1 ? Block(0, 0.5f) : TwoParts(0, 0.5f);
			hook = Scenes.Crane(new Vector3(0, 4.2f, 0));
			hook.mGrabbedBecomesChild = grabbedBecomesChild;
			Scenes.Player(PlayerScript.GameMode.Reach);
		});
		Host.Run(1);
		Assert.Null(hook.GetGrabbedBlock());
		block.transform.position += new Vector3(0.3f, 0, 0); // still below the claw, but a part of two leaves it
		Host.Run(0.1f);
		Grab();
		Assert.Same(block, hook.GetGrabbedBlock());
		// With mGrabbedBecomesChild the block is parented to the hook and no HingeJoint is added;
		// otherwise a HingeJoint on the hook holds the block.
		Assert.Equal(grabbedBecomesChild, block.transform.parent == hook.transform);
		Assert.Equal(grabbedBecomesChild, hook.GetComponent<HingeJoint>() == null);
		Stick(0, -65, 1);
		Assert.True(block.transform.position.y > 3);
		Grab();
		// Released, the block falls back so its centre is at 0.5, half its height above the floor
		// top at 0.
		Host.Run(1);
		Assert.Null(hook.GetGrabbedBlock());
		Assert.NotNull(block.rigidbody);
		Assert.Equal(0.5f, block.transform.position.y, 1);
	}

	public static IEnumerable<object[]> WinRules()
	{
		return new[] {
			PlayerScript.GameMode.Reach, PlayerScript.GameMode.Stack, PlayerScript.GameMode.Connect, PlayerScript.GameMode.AllInside,
			PlayerScript.GameMode.SmileyTouchingGreen, PlayerScript.GameMode.SmileyInShelter, PlayerScript.GameMode.SmileyOutOfWater,
			PlayerScript.GameMode.SmileyInWater, PlayerScript.GameMode.CopyBackground,
		}.Select(m => new object[] { m });
	}

	[Theory]
	[MemberData(nameof(WinRules))]
	public void EachWinRuleWinsWithItsStarsOnlyOnceItHolds(PlayerScript.GameMode mode)
	{
		Action fulfil = null;
		PlayerScript player = PlayLevel(() => {
			Floor();
			Scenes.Crane(new Vector3(0, 8, 0));
			fulfil = Compose(mode);
		});
		// Six seconds without the rule holding must give no stars; after the winning move, seven
		// more seconds give 3 stars, stored under testlevel, the scene PlayLevel registers.
		Host.Run(6);
		Assert.Equal(0, player.GetStars());
		fulfil();
		Host.Run(7);
		Assert.Equal(3, player.GetStars());
		Assert.Equal(3, DataStore.GetStars("testlevel"));
	}

	// Composes a level of this rule in which the rule doesn't hold; the action makes it hold.
	static Action Compose(PlayerScript.GameMode mode)
	{
		// B starts at x 10, away from every target. For SmileyOutOfWater the smiley starts at x 4,
		// inside Water(4, 1, 4, 2), which spans x 2 to 6 and y 0 to 2; for the other smiley rules
		// it starts outside, at x -3.
		BlockScript a = mode == PlayerScript.GameMode.CopyBackground || mode == PlayerScript.GameMode.Stack ? Block(-3, 0.5f) : null;
		BlockScript b = Block(10, 0.5f);
		BlockScript smiley = mode.ToString().StartsWith("Smiley") ? Smiley(mode == PlayerScript.GameMode.SmileyOutOfWater ? 4 : -3, 0.5f) : null;
		switch (mode) {
			case PlayerScript.GameMode.Stack:
				Scenes.Player(mode, a);
				// B's centre at 1.5 puts its bottom on a's top at y 1.
				return () => b.transform.position = new Vector3(-3, 1.5f, 0);
			case PlayerScript.GameMode.Connect:
				// B becomes a 5 by 0.5 plank; at y 2.25 its bottom lies at 2, the top of both
				// pillars, and its span from -2.5 to 2.5 covers both of them.
				b.transform.localScale = new Vector3(5, 0.5f, 1);
				Scenes.Player(mode, Fixed(-2, 1, 1, 2), Fixed(2, 1, 1, 2));
				return () => b.transform.position = new Vector3(0, 2.25f, 0);
			case PlayerScript.GameMode.AllInside:
				// The trigger box spans x -5.5 to -2.5 and y 0 to 3, so b at (-4, 0.5) lies wholly
				// inside it.
				BlockScript box = Fixed(-4, 1.5f, 3, 3);
				box.collider.isTrigger = true;
				Scenes.Player(mode, box);
				return () => b.transform.position = new Vector3(-4, 0.5f, 0);
			case PlayerScript.GameMode.SmileyInShelter:
				Fixed(-4.5f, 1, 0.5f, 2);
				Fixed(-1.5f, 1, 0.5f, 2);
				Scenes.Player(mode);
				// The roof spans x -4.5 to -1.5, across both walls and above the smiley at x -3.
				return () => Fixed(-3, 2.5f, 3, 0.5f);
			case PlayerScript.GameMode.SmileyOutOfWater:
			case PlayerScript.GameMode.SmileyInWater:
				Water(4, 1, 4, 2);
				Scenes.Player(mode).mWinWithBlocksInWater = mode == PlayerScript.GameMode.SmileyInWater;
				return () => smiley.transform.position = new Vector3(mode == PlayerScript.GameMode.SmileyInWater ? 4 : -3, 0.5f, 0);
			case PlayerScript.GameMode.CopyBackground:
				for (int i = 0; i < 2; i++) {
					BlockScript back = Scenes.Block(new Vector3(14, 0.5f + i, 2), Vector3.one);
					back.rigidbody.useGravity = false;
					back.mIsAtBottom = i == 0;
				}
				Scenes.Player(mode);
				return () => b.transform.position = new Vector3(-3, 1.5f, 0);
			default:
				// The target slab's top is at 0.5, so moving the smiley, or b when there is none,
				// to y 1 puts its bottom on that top.
				BlockScript target = Fixed(-6, 0.25f, 2, 0.5f);
				Scenes.Player(mode, target);
				return () => (smiley ?? b).transform.position = new Vector3(-6, 1, 0);
		}
	}

	[Fact]
	public void TheTargetIsReachedWhileAPartOfTheBlockTouchesIt()
	{
		BlockScript block = null;
		PlayerScript player = PlayLevel(() => {
			Floor();
			Scenes.Crane(new Vector3(0, 8, 0));
			block = TwoParts(-2, 0.5f);
			Scenes.Player(PlayerScript.GameMode.Reach, Fixed(-6, 0.25f, 2, 0.5f));
		});
		// The parts span -6.5 to -5.5; after the 1.2 shift the part from -5.3 to -4.8 still
		// overlaps the target, which ends at -5.
		block.transform.position = new Vector3(-6, 1, 0);
		Host.Run(1);
		block.transform.position += new Vector3(1.2f, 0, 0); // one part is still on the target, the other leaves it
		Host.Run(7);
		Assert.Equal(3, player.GetStars());
	}

	[Theory]
	[InlineData(false, "Block destroyed!")]
	[InlineData(true, "Crane destroyed!")]
	public void HeldInAKillZoneTheBlockOrTheHookLosesTheLevel(bool hook, string reason)
	{
		PlayLevel(() => {
			Floor();
			Scenes.Crane(new Vector3(0, 6, 0));
			Block(6, 0.5f);
			// With mKillTime 2 the loss must not show after 1 second but must show by 3.
			GameObject zone = Scenes.Box("KillZone", hook ? new Vector3(0, 3, 0) : new Vector3(6, 1, 0), new Vector3(2, 2, 1));
			zone.collider.isTrigger = true;
			zone.AddComponent<KillZone>().mKillTime = 2;
			Scenes.Player(PlayerScript.GameMode.Reach, Fixed(-4, 0.25f, 2, 0.5f));
		});
		Host.Run(1);
		Assert.False(Shows(reason));
		Host.Run(2);
		Assert.True(Shows(reason));
		Assert.True(Printed("sound: sounds/explode"));
	}

	[Fact]
	public void WaterLiftsABlockAndSlowsTheHook()
	{
		BlockScript block = null;
		HookScript hook = null;
		PlayLevel(() => {
			Floor();
			hook = Scenes.Crane(new Vector3(0, 6, 0));
			block = Block(6, 0.5f);
			// The water spans x -2 to 8 and y 0 to 4, which takes in the block at x 6.
			Water(3, 2, 10, 4);
			Scenes.Player(PlayerScript.GameMode.Reach, Fixed(-4, 0.25f, 2, 0.5f));
		});
		Host.Run(2);
		Assert.True(block.IsInWater());
		Assert.True(block.transform.position.y > 1.5f);
		Assert.Equal(5, hook.rigidbody.drag);
		Assert.True(Printed("sound: sounds/water_splash"));
	}

	[Fact]
	public void WindPushesTheBlocksButNotOneItCannotAttack()
	{
		BlockScript pushed = null, sheltered = null;
		PlayLevel(() => {
			Floor();
			Scenes.Crane(new Vector3(0, 8, 0));
			pushed = Block(-4, 0.5f);
			sheltered = Block(-8, 0.5f);
			// MNoWindAttack keeps this block at x -8, while the +x wind pushes the other block
			// from -4 past -3.
			sheltered.mNoWindAttack = true;
			GameObject g = new GameObject("Wind");
			g.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load("sounds/button");
			Wind wind = g.AddComponent<Wind>();
			wind.mMainDir = new Vector2(30, 0);
			wind.mMaxChangeDist = 100;
			Scenes.Player(PlayerScript.GameMode.Reach, Fixed(-12, 0.25f, 1, 0.5f));
		});
		Host.Run(2);
		Assert.True(pushed.transform.position.x > -3);
		Assert.Equal(-8, sheltered.transform.position.x, 2);
	}

	[Fact]
	public void ASmileyShowsItsMood()
	{
		BlockScript smiley = null;
		PlayLevel(() => {
			Floor();
			Scenes.Crane(new Vector3(0, 8, 0));
			Water(4, 1, 4, 2);
			smiley = Smiley(-3, 0.5f);
			Scenes.Player(PlayerScript.GameMode.Reach, Fixed(-6, 0.25f, 1, 0.5f));
		});
		// At rest the smiley is indifferent; a velocity of 5 shocks it within a frame; moved into
		// the water it turns unhappy within a second.
		Host.Run(0.5f);
		Assert.Equal("indifferent", smiley.renderer.sharedMaterial.name);
		smiley.rigidbody.velocity = new Vector3(5, 0, 0);
		Host.Frame();
		Assert.Equal("shocked", smiley.renderer.sharedMaterial.name);
		smiley.transform.position = new Vector3(4, 1, 0);
		Host.Run(1);
		Assert.Equal("unhappy", smiley.renderer.sharedMaterial.name);
	}

	[Fact]
	public void ASwingPushesItsBodyTheWayItMoves()
	{
		GameObject g = Scenes.Box("Swing", new Vector3(0, 5, 0), Vector3.one);
		Rigidbody body = g.AddComponent<Rigidbody>();
		body.useGravity = false;
		g.AddComponent<SwingScript>().mFactor = 2;
		Host.Run(1);
		// From rest, x velocity is expected near 2 after a second; from -1, near -3.
		Assert.InRange(body.velocity.x, 1.5f, 2.5f);
		body.velocity = new Vector3(-1, 0, 0);
		Host.Run(1);
		Assert.InRange(body.velocity.x, -3.5f, -2.5f);
	}

	[Fact]
	public void ARopeHoldsTheBodyHangingFromIt()
	{
		GameObject top = new GameObject("Top");
		top.transform.position = new Vector3(0, 6, 0);
		top.AddComponent<Rigidbody>().isKinematic = true;
		GameObject bottom = Scenes.Box("Bottom", new Vector3(0, 5, 0), Vector3.one);
		bottom.AddComponent<Rigidbody>();
		RopeScript rope = new GameObject("Rope").AddComponent<RopeScript>();
		rope.transform.position = new Vector3(0, 5.75f, 0);
		rope.mRopeConnect1 = new GameObject("Connect1").transform;
		rope.mRopeConnect1.position = new Vector3(0, 6, 0);
		rope.mRopeConnect1.parent = top.transform;
		rope.mRopeConnect2 = new GameObject("Connect2").transform;
		rope.mRopeConnect2.position = new Vector3(0, 5.5f, 0);
		rope.mRopeConnect2.parent = bottom.transform;
		rope.mLength = 2;
		rope.mSegmentMass = 0.1f;
		rope.mSegmentDrag = 1;
		Host.Run(2);
		// The test expects five SpringJoints in all and the box hanging between y 4 and 5.5.
		Assert.Equal(4, UnityEngine.Object.FindObjectsOfType(typeof(SpringJoint)).Length - 1);
		Assert.InRange(bottom.transform.position.y, 4, 5.5f);
	}

	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, 0)]
	public void ABlockCreatorMakesABlockWhenItsPlaceIsEmpty(bool taken, int made)
	{
		Floor();
		Scenes.Creator(new Vector3(-4, 0.5f, 0), Scenes.BlockPrefab());
		if (taken) Block(-4, 0.5f);
		Host.Run(3);
		Assert.Equal(made, UnityEngine.Object.FindObjectsOfType(typeof(BlockScript)).Count(b => b.name == "Block(Clone)"));
	}

	[Fact]
	public void TheBackgroundFollowsTheCameraUnlessItIsSwitchedOff()
	{
		GUITexture background = null;
		PlayLevel(() => {
			Floor();
			Scenes.Crane(new Vector3(0, 6, 0));
			GameObject g = new GameObject("Background");
			g.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			background = g.AddComponent<GUITexture>();
			g.AddComponent<BackgroundMover>();
			Scenes.Player(PlayerScript.GameMode.Reach);
		});
		Camera.main.transform.position = new Vector3(-20, 3, -12);
		Host.Frame();
		// The background, half the screen wide, is expected at viewport x 0.25 for camera x -20
		// and at 0.75 for camera x 20.
		Assert.Equal(0.25f, background.transform.position.x, 2);
		Camera.main.transform.position = new Vector3(20, 3, -12);
		Host.Frame();
		Assert.Equal(0.75f, background.transform.position.x, 2);
		DataStore.SetBackground(false);
		Host.Frame();
		Assert.False(background.enabled);
	}

	[Fact]
	public void BackgroundMusicPlaysWhileTheSoundIsOn()
	{
		MainScript.SetPlaySound(true);
		GameObject g = new GameObject("Music");
		AudioSource music = g.AddComponent<AudioSource>();
		music.clip = (AudioClip)Resources.Load("sounds/button");
		g.AddComponent<BackGroundAudio>();
		Host.Frame();
		Assert.True(music.isPlaying);
		MainScript.SetPlaySound(false);
		Host.Frame();
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void TheWorldBoundingKeepsTheBlocksInside()
	{
		GameObject world = new GameObject("World");
		world.transform.localScale = new Vector3(10, 10, 4);
		world.AddComponent<MeshFilter>().mesh = Scenes.Cube();
		world.AddComponent<WorldBounding>();
		BlockScript block = Block(3, 0);
		block.rigidbody.velocity = new Vector3(20, 0, 0);
		Host.Run(2);
		// With no floor, the unit block is expected to stop by x 4.51 and fall to y -4.5, half a
		// block above -5.
		Assert.InRange(block.transform.position.x, 0, 4.51f);
		Assert.Equal(-4.5f, block.transform.position.y, 1);
	}
}
