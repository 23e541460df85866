/*
 * Counts, for each block, the other blocks it touches per collider pair, fed by both collision and
 * trigger events, and answers connectivity by a breadth-first search over those counts. A count of
 * its colliders in water switches the rigidbody drag between a water value and the drag saved in
 * Start. In a kill zone a fade rises until, past 1, it hides the block, disables its colliders,
 * reports the loss to the PlayerScript and spawns an explosion once. Flashing tints every vertex
 * in Update.
 */
using UnityEngine;
using System.Collections.Generic;

/* This script goes on every block. Moveable blocks have a rigidbody, scenery and targets don't.
* It keeps track of the blocks it touches, counts its colliders in water and fades it out in a kill zone.
 */
public class BlockScript : MonoBehaviour {
	/// <summary>
	/// Replaces the block's own drag while any of its colliders is in water.
	/// </summary>
	private const float WaterDrag = 3;

	public enum RotationMatchType {
		None,
		Equivalence180,
		Equivalence90,
	}

	public	bool 				mNotNeededForWinning;
	public	bool 				mIsMatchHelper;
	public	bool 				mIsAtBottom;
	public	bool 				mNoWindAttack;
	public	bool 				mCanNotGrab;
	public	RotationMatchType 	mRotationMatchType;

	Dictionary<BlockScript, int> mContacts = new Dictionary<BlockScript, int>(); // each touching block, with the number of collider pairs that touch
	/// <summary>
	/// Raised and lowered by SetColliderInWater; the block is in water while this is above zero.
	/// </summary>
	int 						mCollidersInWater;
	/// <summary>
	/// Mass and drag as they were at Start; UpdateRigidbodyProperties writes them back, so it must
	/// run after Start.
	/// </summary>
	float 						mMass;
	float 						mDrag;
	/// <summary>
	/// Fade rate per second set by SetKillZone; at zero or below the fade falls back.
	/// </summary>
	float 						mKillZoneFactor;
	float 						mKillFade;
	/// <summary>
	/// Keeps the loss report and the explosion to one time.
	/// </summary>
	bool 						mExploded;
	bool 						mFlashing;

	void Start() {
		if (rigidbody != null) {
			mMass 				= rigidbody.mass;
			mDrag 				= rigidbody.drag;
		}
	}

	// the block of a collider: on its object, or on its parent
	public static BlockScript GetBlock(Collider ci) {
		BlockScript bi 			= ci.gameObject.GetComponent<BlockScript>();
		// Only one level up is checked, so a collider on a grandchild finds no block.
		if (bi == null && ci.transform.parent != null) {
			bi 					= ci.transform.parent.GetComponent<BlockScript>();
		}
		return bi;
	}

	void AddContact(Collider ci) {
		BlockScript bi 			= GetBlock(ci);
		// A block never lists itself, even when one of its own child colliders is reported.
		if (bi != null && bi != this) {
			// Counting pairs keeps a contact while any pair still touches; for example, two
			// children touching give 2, and one exit leaves 1.
			mContacts[bi] 		= (mContacts.ContainsKey(bi) ? mContacts[bi] : 0) + 1;
		}
	}

	void RemoveContact(Collider ci) {
		BlockScript bi 			= GetBlock(ci);
		// An exit for a block that is not in the map is ignored, and a stored count never drops
		// below 1.
		if (bi != null && mContacts.ContainsKey(bi) && --mContacts[bi] == 0) {
			mContacts.Remove(bi);
		}
	}

	void OnCollisionEnter(Collision ci) {
		AddContact(ci.collider);
	}
	void OnCollisionExit(Collision ci) {
		RemoveContact(ci.collider);
	}
	void OnTriggerEnter(Collider ci) {
		AddContact(ci);
	}
	void OnTriggerExit(Collider ci) {
		RemoveContact(ci);
	}

	public bool HasContact() {
		return mContacts.Count > 0;
	}

	public bool HasContactWith(BlockScript b) {
		return mContacts.ContainsKey(b);
	}

	// b is reached through a chain of touching blocks
	public bool IsConnectedTo(BlockScript b) {
		// Breadth-first search where seen queues each block once, so cycles end. For example, if A
		// touches B and B touches C, A.IsConnectedTo(C) visits A, B, C and returns true; a block
		// counts as connected to itself.
		HashSet<BlockScript> seen 	= new HashSet<BlockScript>();
		Queue<BlockScript> open 	= new Queue<BlockScript>();
		open.Enqueue(this);
		seen.Add(this);
		while (open.Count > 0) {
			BlockScript current 	= open.Dequeue();
			if (current == b) {
				return true;
			}
			foreach (BlockScript next in current.mContacts.Keys) {
				if (seen.Add(next)) {
					open.Enqueue(next);
				}
			}
		}
		return false;
	}

	public void ClearContacts() {
		mContacts.Clear();
	}

	public bool IsMoveable() {
		return rigidbody != null;
	}

	Bounds GetBounds() {
		Collider[] cs 				= GetComponentsInChildren<Collider>();
		// Starts from the first collider, so the block needs at least one collider in itself or
		// its children.
		Bounds b 					= cs[0].bounds;
		foreach (Collider c in cs) {
			b.Encapsulate(c.bounds);
		}
		return b;
	}

	public bool IsInsideBounding(BlockScript other) {
		Bounds outer 				= GetBounds();
		Bounds inner 				= other.GetBounds();
		// Only x and y are compared; for example, inner x 3..4 inside outer x 2..6 passes whatever
		// z is.
		return inner.min.x >= outer.min.x && inner.max.x <= outer.max.x && inner.min.y >= outer.min.y && inner.max.y <= outer.max.y;
	}

	public void SetColliderInWater(bool inwater) {
		// Each collider calls this once on entering and once on leaving water, so two wet
		// colliders give 2, and the block stays wet until both leave.
		mCollidersInWater 			+= inwater ? 1 : -1;
		UpdateRigidbodyProperties();
	}

	public bool IsInWater() {
		return mCollidersInWater > 0;
	}

	public void UpdateRigidbodyProperties() {
		if (rigidbody == null) {
			return;
		}
		rigidbody.mass 				= mMass;
		rigidbody.drag 				= IsInWater() ? WaterDrag : mDrag;
	}

	public void SetKillZone(float factor) {
		mKillZoneFactor 			= factor;
	}

	void FixedUpdate() {
		if (mKillZoneFactor > 0) {
			// The clamp comes after this test, so the sum can pass 1 here; for example, a rate of
			// 1 with a 0.02 step passes 1 after just over 50 steps.
			mKillFade 				+= Time.fixedDeltaTime * mKillZoneFactor;
			if (mKillFade > 1 && !mExploded) {
				mExploded 			= true;
				// Needs a PlayerScript in the scene.
				PlayerScript ps 	= (PlayerScript)FindObjectOfType(typeof(PlayerScript));
				ps.SetGameLost(PlayerScript.LostReason.BlockDestroyed);
				foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
					r.enabled 		= false;
				}
				foreach (Collider c in GetComponentsInChildren<Collider>()) {
					c.enabled 		= false;
				}
				CreateExposion();
			}
		} else {
			// Outside a kill zone a full fade drains in 2 seconds.
			mKillFade 				-= Time.fixedDeltaTime * 0.5f;
		}
		mKillFade 					= Mathf.Clamp01(mKillFade);
	}

	public void CreateExposion() {
		GameObject g 				= (GameObject)Instantiate(MainScript.GetExplodePrefab(), transform.position, transform.rotation);
		g.transform.localScale 		= transform.localScale;
		g.particleEmitter.Emit();

		if (MainScript.GetPlaySound()) AudioSource.PlayClipAtPoint(MainScript.GetExplodeClip(), transform.position);
	}

	public void SetBackgroundMatchFlashing(bool flashing) {
		// White is written back only on the change from flashing to not; otherwise Update keeps
		// tinting.
		if (mFlashing && !flashing) {
			SetVertexColor(Color.white);
		}
		mFlashing 					= flashing;
	}

	void Update() {
		if (mFlashing) {
			// Alpha swings between 0.2 and 0.4; for example, at time 0.25 PingPong gives 0.25,
			// divided by 0.5 that is 0.5, and alpha is 0.3.
			SetVertexColor(new Color(0.2f, 1.0f, 0.2f, 0.2f + 0.2f * Mathf.PingPong(Time.time, 0.5f) / 0.5f));
		}
	}

	void SetVertexColor(Color c) {
		foreach (MeshFilter f in GetComponentsInChildren<MeshFilter>()) {
			// Every vertex of each mesh in the block and its children gets the same colour from a
			// new array.
			Color[] colors 			= new Color[f.mesh.vertexCount];
			for (int i = 0; i < colors.Length; i++) {
				colors[i] 			= c;
			}
			f.mesh.colors 			= colors;
		}
	}
}
