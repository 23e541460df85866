/*
 * Simulates a crane hook hanging from the crane body on a short chain of spring-jointed
 * rigidbodies, draws that chain as a ribbon mesh each frame, and grabs or releases blocks as the
 * claw closes and opens. CloseClaw and OpenClaw only set the requested state. FixedUpdate animates
 * the claw angle and, once it passes the closed limit, calls ClawClosed, which asks the contact
 * detector for a block and attaches it either by reparenting or by a HingeJoint. GetGrabbedBlock
 * finds the held block through whichever of those two attachments mGrabbedBecomesChild selects, so
 * the grab, release and force methods all branch on that flag. A kill-zone rate set from outside
 * raises a fade that tints the meshes red and, once it exceeds 1, ends the game and hides the
 * hook.
 */
using UnityEngine;
using System.Collections.Generic;

/* This is the script that goes on the Hook prefab under the Level prefab. It is responsible for controlling the hook.
* NOTE: The hook prefab is referred to as "the crane" in some parts of the code.
* 
* It keeps track of the blocks the hook is colliding with in the mAllContacts set, as opposed to the mContactDetector script that only looks for blocks below the hook.
* The hook can be assigned to mGrabbedBecomesChild which will turn the rigidbody off in the grabbed block and instead create a child transform on the block. If mGrabbedBecomesChild is false
* then we attach a HingeJoint between the hook and the grabbed block. Using a hinge joint has several advantages. It gives rise to realistic rocking using the physics engine. It is also
* easier to work with the grabbed block since it has a rigidbody. 
 */
public class HookScript : MonoBehaviour {
	private const int RopeSegments = 3;
	private const float RopeLength = 3;
	private const int VisSegements = 6;
	private const float RopeThickness = 0.09f;
	private const float SuctionOffMass = 0.1f;
	private const float SuctionOnMass = 0.4f;
	private const float ElementMass = 0.05f;
	private const float ElementDrag = 1.2f;
	private const float ElementAngularDrag = 0.5f;
	/// <summary>
	/// Degrees per second. With a 0.02 s fixed step the claw turns 6 degrees per step, so the 65
	/// degrees between open and closed take about 11 steps.
	/// </summary>
	private const float ClawSpeed = 300f;
	private const float ClawClosedAngle = 5f;
	private const float ClawOpenAngle = 70f;
	private const float UnderWaterDrag = 5;
	private const float AirDrag = 1;
	
	public	AudioClip 			mClawOpen;
	public	AudioClip 			mClawClose;

	// All currently in contact with the claw
	HashSet<BlockScript> 		mAllContacts;
	/// <summary>
	/// Counts colliders per block, because one block can touch the hook with several child
	/// colliders. A block leaves mAllContacts only when its count drops back to zero.
	/// </summary>
	Dictionary<BlockScript, int> mColliderCounts = new Dictionary<BlockScript, int>();
	public	CraneScript			mCrane;
	public	Material 			mRopeMaterial;	
	public	List<GameObject> 	mClaws;
	public	ClawContactDetector mContactDetector;
	public	Collider 			mClawCollider;
	public	bool 				mGrabbedBecomesChild;
	
	// Only for the visualisation of the crane.
	List<Rigidbody> 			mRopeBodies;	
	Mesh 						mRopeMesh;
	/// <summary>
	/// Holds two vertices per rope sample, one on each side of the rope, giving 2 * (VisSegements +
	/// 1) = 14 entries.
	/// </summary>
	Vector3[] 					mRopeVertices;	

	public	GameObject 			mArm;
	
	/// <summary>
	/// Claw angle in degrees, clamped to the range ClawClosedAngle to ClawOpenAngle every fixed
	/// step.
	/// </summary>
	float 						mClawAngle;
	bool 						mCloseClaw;
	/// <summary>
	/// Becomes true once the closing angle passes ClawClosedAngle, so ClawClosed runs only once per
	/// close. OpenClaw clears it.
	/// </summary>
	bool 						mClawReallyClosed;
	Vector3 					mSavedTensor;
	Vector3 					mCenterOfMass;

	Vector3 					mCraneBodyLocalPos;

	float 						mKillZoneFactor;
	/// <summary>
	/// Fade value from 0 to 1. It rises at mKillZoneFactor per second while in a kill zone and
	/// drives the red tint and the explosion.
	/// </summary>
	float 						mKillFade;
	bool 						mExploded;
	Quaternion					mGrabbedLocalRot;
	Vector3						mGrabbedLocalPos;

	/// <summary>
	/// ResetGrabbedBlockToPhysicsPosition applies the stored pose only while this flag is set, and
	/// clears it when it does.
	/// </summary>
	bool 						mShouldFixPhysicsPosition;
	Vector3						mGrabbedPhysicsPosition;
	Quaternion					mGrabbedPhysicsRotation;
	
	void Start() {
		mCenterOfMass 	= new Vector3(0, -0.05f, 0); // This variable might be unnecessary as it seem my current mass distribution is quite even.
		mRopeBodies		= new List<Rigidbody>();
		mAllContacts 	= new HashSet<BlockScript>();
		// The chain starts at the hook's own body, so the first spring joins the hook to the first
		// rope element.
		Rigidbody prev 	= rigidbody;
		mClawAngle 		= ClawOpenAngle;
		mRopeBodies.Add(prev);
		mClawReallyClosed = false;
		// Allows only vertical movement and blocks rotation about Z. The same constraints are
		// reapplied after grabbing, releasing and opening.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		transform.position = mCrane.transform.position;
		
		// Construct the rope between the crane body and the crane hook.
		for (int i = 0; i < RopeSegments; i++) {
			Rigidbody rb;
			if (i == RopeSegments - 1) { // Last rope sagment
				rb = mCrane.rigidbody;
			} else {
				GameObject gameobj 			= new GameObject(); // Supposedly faster than creating a primitive
				gameobj.transform.position 	= transform.position;
				rb 							= gameobj.AddComponent<Rigidbody>();
				rb.mass 					= ElementMass;
				rb.interpolation 			= RigidbodyInterpolation.Interpolate;
				rb.angularDrag 				= ElementAngularDrag;
				rb.drag 					= ElementDrag;
				// Elements ignore gravity, so the rope's shape comes from the springs and from the
				// hook's weight.
				rb.useGravity 				= false;
			}
			// Each spring sits on the previous body and pulls toward rb, which builds the chain
			// hook to e1 to e2 to crane.
			SpringJoint j 			= prev.gameObject.AddComponent<SpringJoint>();
			j.spring 				= 5000;
			j.damper 				= 0.5f;
			rigidbody.centerOfMass 	= mCenterOfMass;
			j.minDistance 			= 0;
			j.maxDistance 			= 1; // Always a colides with something at the bottom so a very short rope is desirable.
			j.connectedBody 		= rb;
			if (i == 0) { // First rope segment
				j.anchor 			= new Vector3(0, 0, -0f); // The springs anchors are strangely scaled with the object. Makes it hard to calculate the anchor placement in world coords.
			} else {
				j.anchor 			= new Vector3(0, 0, 0);
			}
			j.axis					= new Vector3(0, 0, 1);
			mRopeBodies.Add(rb);
			prev 					= rb;

			// Saved so RemoveGrabbedBlock can restore the hook's inertia after a grab.
			mSavedTensor			= rigidbody.inertiaTensor;
			rigidbody.drag 			= AirDrag;
		}
		
		
		// Create the rope mesh
		int[] triangles 					= new int[3 * 2 * VisSegements];
		mRopeVertices 						= new Vector3[2 + 1 * 2 * VisSegements];
		Vector2[] uv 						= new Vector2[2 + 1 * 2 * VisSegements];
		uv[0] 								= new Vector2(0, 0);
		uv[1] 								= new Vector2(1, 0);
		// The v coordinate alternates between 1 and 0 at each sample, so the texture is mirrored
		// on every segment instead of being stretched along the whole rope.
		for (int i = 1; i <= VisSegements; i++) {
			int vertnum 					= i * 2;
			if ((i & 1) == 1) {
				uv[vertnum + 0]				= new Vector2(0, 1);
				uv[vertnum + 1]				= new Vector2(1, 1);
			} else {
				uv[vertnum + 0] 			= new Vector2(0, 0);
				uv[vertnum + 1] 			= new Vector2(1, 0);
			}
		}
		
		// Segment i uses vertices 2i to 2i+3. For i = 1 the triangles are (2,3,4) and (3,5,4).
		for (int i = 0; i < VisSegements; i++) {
			int t1 							= i * 2 * 3;
			int t2 							= i * 2 * 3 + 3;
			int vertnum 					= i * 2;
			triangles[t1 + 0] 				= vertnum + 0;
			triangles[t1 + 1] 				= vertnum + 1;
			triangles[t1 + 2]	 			= vertnum + 2;
			triangles[t2 + 0] 				= vertnum + 1;
			triangles[t2 + 1]	 			= vertnum + 3;
			triangles[t2 + 2]	 			= vertnum + 2;

		}
		Color[] vertcolor 					= new Color[mRopeVertices.Length];
		for (int i = 0; i < vertcolor.Length; i++) {
			vertcolor[i] 					= Color.white;
		}
		
		// Create mesh.
		UpdateVertices();
		Mesh mesh 							= new Mesh();
		mesh.vertices 						= mRopeVertices;
		mesh.uv 							= uv;
		mesh.colors 						= vertcolor;
		mesh.triangles 						= triangles;
		mesh.RecalculateNormals();
		mRopeMesh 							= mesh;

		mCraneBodyLocalPos 					= mArm.transform.worldToLocalMatrix.MultiplyPoint(mCrane.transform.position); 
		// Offset of the crane body from the arm, in arm space, that UpdateCraneArm uses to place
		// the arm.
		mCraneBodyLocalPos					= new Vector3(0f, -0.3f, 6.9f);
	}
	
	public Color CreateRandColor(){
		float v 						= Random.value;
		return new Color(v, 0, 1-v);
	}
	
	/// <summary>
	/// Maps 0 to 1 along the rope onto the rope bodies and interpolates linearly between
	/// neighbours. With 4 bodies, 0.5 gives idx 1.5 and returns the midpoint of bodies 1 and 2. A
	/// value of 1 gives idx 3, next is clamped to 3, and the result is the crane position. Values
	/// out of range are clamped first.
	/// </summary>
	public Vector3 getRopePos(float parameter) {
		float idx 						= Mathf.Clamp01(parameter);
		idx								*= mRopeBodies.Count - 1;
		int beg 						= (int)idx;
		int next						= beg + 1;
		if (beg == mRopeBodies.Count) {
			beg--;
		}
		if (next >= mRopeBodies.Count) {
			next						= beg;
		}
		Vector3 begv 					= mRopeBodies[beg].position;
		Vector3 nextv 					= mRopeBodies[next].position;
		
		idx								-= beg;
		return begv * (1-idx) + nextv*idx;
	}
	
	public void SetKillZone(float v) {
		mKillZoneFactor 				= v;
	}
	
	/// <summary>
	/// Applies the force a * mass to each body, so every body gets the same acceleration whatever
	/// its mass. In hinge mode the grabbed block is pushed too, but without the vertical part while
	/// it is in water.
	/// </summary>
	public void AddAccel(Vector3 a) {
		// We need to add acceleration to all ropebodies.
		for (int i = 0; i < mRopeBodies.Count; i++) {
			mRopeBodies[i].AddForce(a * mRopeBodies[i].mass);
		}
		if (!mGrabbedBecomesChild) {
			BlockScript bs = GetGrabbedBlock();
			if (bs != null) {
				if (bs.IsInWater()) {
					a.y = 0;
				}
				bs.rigidbody.AddForce(a*bs.rigidbody.mass);
			}
		}
	}
	
	/// <summary>
	/// Splash volume grows with the square of the speed. At speed 10 it is 1.0 on entering and 0.5
	/// on leaving.
	/// </summary>
	public void SetInWater(bool inwater) {
		// Play sound that the claw is setting down into the water
		if (inwater) {
			Vector3 vel 				= rigidbody.velocity;
			float velmag 				= vel.magnitude;
			float vol 					= velmag*velmag*0.01f;
			if (MainScript.GetPlaySound()) AudioSource.PlayClipAtPoint(MainScript.GetWaterSplashSound(), transform.position, vol);
			rigidbody.drag 				= UnderWaterDrag;
		} else {
			float velmag 				= rigidbody.velocity.magnitude;
			float vol 					= velmag*velmag*0.005f;
			if (MainScript.GetPlaySound()) AudioSource.PlayClipAtPoint(MainScript.GetLeaveWaterSound(), transform.position, vol);
			rigidbody.drag 				= AirDrag;
		}
		// Lets the held block update its own physics settings for the new medium.
		BlockScript bs = GetGrabbedBlock();
		if (bs != null) bs.UpdateRigidbodyProperties();
	}
	
	/// <summary>
	/// Samples VisSegements + 1 points along the rope. At each point it takes the direction between
	/// points 0.1 before and after it, which getRopePos clamps at the ends, and turns that
	/// direction 90 degrees in the XY plane. Two vertices are placed half of RopeThickness to
	/// either side, so the ribbon lies flat in XY.
	/// </summary>
	void UpdateVertices() {
		for (int i = 0; i <= VisSegements; i++) {
			float rl 					= (float)i / VisSegements;
			Vector3 p 					= getRopePos(rl);
			Vector3 p0	 				= getRopePos(rl - 0.1f);
			Vector3 p1 					= getRopePos(rl + 0.1f);
		
			Vector3 dir 				= (p1 - p0);
			dir.Normalize();
			dir 						= new Vector3(-dir.y, dir.x, 0);
		
			int n 						= i * 2;
			mRopeVertices[n + 0] 		= p - dir * RopeThickness * 0.5f;
			mRopeVertices[n + 1] 		= p + dir * RopeThickness * 0.5f;
			
		}
	}
	
	/// <summary>
	/// Called once from FixedUpdate when the closing claw reaches its limit. Nothing is grabbed if
	/// the detector reports no block.
	/// </summary>
	void ClawClosed() {
		// Check what we just might have grabbed
		BlockScript bs 					= mContactDetector.GetBestContact();
		if (bs != null) {
			GrabBlock(bs);
		}
		
		rigidbody.constraints 			= RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
	}
	
	/// <summary>
	/// Writes the stored pose to both the transform and the rigidbody so rendering and physics
	/// agree.
	/// </summary>
	public void ResetGrabbedBlockToPhysicsPosition() {
		BlockScript bs = GetGrabbedBlock();
		if (mShouldFixPhysicsPosition) {
			mShouldFixPhysicsPosition 						= false;
			if (bs != null) {
				bs.transform.position 						= mGrabbedPhysicsPosition;
				bs.transform.rotation 						= mGrabbedPhysicsRotation;
				bs.rigidbody.position 						= mGrabbedPhysicsPosition;
				bs.rigidbody.rotation 						= mGrabbedPhysicsRotation;
			}
		}
	}

	void FixedUpdate() {
		// Animate the claw closing and opening
		if (mCloseClaw) {
			mClawAngle -= ClawSpeed * Time.fixedDeltaTime;
			// This check runs before the clamp below, so the angle can still be under
			// ClawClosedAngle when it is tested.
			if (mClawAngle < ClawClosedAngle && !mClawReallyClosed) {
				mClawReallyClosed = true;
				ClawClosed();
			}
		} else {
			mClawAngle += ClawSpeed * Time.fixedDeltaTime;
		}
		
		mClawAngle 								= Mathf.Clamp(mClawAngle, ClawClosedAngle, ClawOpenAngle);
		foreach (GameObject claw in mClaws) {
			Vector3 euler 						= claw.transform.localEulerAngles;
			euler.x									= mClawAngle;
			claw.transform.localEulerAngles 	= euler;
		}
		
		// When the claw is closed on nothing and nothing is below it, the claws become solid
		// colliders. OpenClaw turns them back into triggers.
		if (mClawReallyClosed && GetGrabbedBlock() == null && mContactDetector.mAllContacts.Count == 0) {
			foreach (GameObject claw in mClaws) {
				claw.collider.isTrigger 		= false;
			}
		}
		
		// Check if we are in the kill zone
		if (mKillZoneFactor > 0) {
			// mKillZoneFactor is 1 / kill time. A kill time of 2 s gives 0.5 per second, so the
			// fade reaches 1 after 2 s.
			mKillFade							+= Time.fixedDeltaTime * mKillZoneFactor;
			// mExploded makes the game-lost call and the explosion happen only once.
			if (mKillFade > 1 && !mExploded) {
				PlayerScript ps 				= (PlayerScript)FindObjectOfType(typeof(PlayerScript));
				ps.SetGameLost(PlayerScript.LostReason.CraneDestroyed);
				Renderer[] rs					= GetComponentsInChildren<Renderer>();
				mExploded 						= true;
				foreach (Renderer r in rs) {
					r.enabled					= false;
				}
				Collider[] cs 					= GetComponentsInChildren<Collider>();
				foreach (Collider c in cs) {
					c.enabled 					= false;
				}
				CreateExposion();
			}
		} else {
			// Outside a kill zone the fade decays at 0.5 per second, so a full fade clears in 2 s.
			mKillFade							-= Time.fixedDeltaTime * 0.5f;
		}
		mKillFade 								= Mathf.Clamp01(mKillFade);

		
		

	}
	
	/// <summary>
	/// In child mode the block is reparented, its mass is added to the hook and its rigidbody is
	/// removed. Otherwise a HingeJoint on the hook holds the block's body, which gets the hook's
	/// constraints, and the block's pose relative to the hook is stored.
	/// </summary>
	void GrabBlock(BlockScript bs) {
		if (mGrabbedBecomesChild) {
			bs.transform.parent					= transform;
			rigidbody.mass						+= bs.rigidbody.mass;
			bs.ClearContacts();
			Destroy(bs.rigidbody);
		} else {
			HingeJoint hj						= gameObject.AddComponent<HingeJoint>();

			Rigidbody brb 						= bs.rigidbody;
			brb.constraints 					= rigidbody.constraints;
			hj.connectedBody 					= brb;
			
			mGrabbedLocalPos 					= transform.worldToLocalMatrix.MultiplyPoint(bs.transform.position);
			mGrabbedLocalRot 					= Quaternion.Inverse(transform.rotation) * bs.transform.rotation;
			
			// Rigidbody of grabbed block makes changes.
			bs.UpdateRigidbodyProperties();
		}
		for (int i = 0; i < mRopeBodies.Count; i++) { 
			// Rope masses scale with the load. A block of mass 3 with 4 rope bodies gives 3 / 6 =
			// 0.5 each, never less than ElementMass.
			mRopeBodies[i].mass = Mathf.Max(ElementMass, bs.rigidbody.mass/(mRopeBodies.Count * 1.5f)); // System explodes otherwise.
		}

	}
	
	void CreateExposion() {
		GameObject g 						= (GameObject)Instantiate(MainScript.GetExplodePrefab(), transform.position, transform.rotation);
		g.transform.localScale 				= transform.localScale;
		g.particleEmitter.Emit();

		if (MainScript.GetPlaySound()) AudioSource.PlayClipAtPoint(MainScript.GetExplodeClip(), transform.position);
	}
	
	/// <summary>
	/// Finds the BlockScript on the collider's object or on its parent, since a block's colliders
	/// can sit on child objects.
	/// </summary>
	void OnCollisionEnter(Collision ci) {
		BlockScript bi 					= ci.gameObject.GetComponent<BlockScript>();
		if (bi == null) {
			if (ci.transform.parent != null) {
				bi 						= ci.transform.parent.GetComponent<BlockScript>();
			}
		}
		if (bi == null) {
			return;
		}
		mAllContacts.Add(bi);
		mColliderCounts[bi] 			= (mColliderCounts.ContainsKey(bi) ? mColliderCounts[bi] : 0) + 1;
	}
	void OnCollisionExit(Collision ci) {
		BlockScript bi 					= ci.gameObject.GetComponent<BlockScript>();
		if (bi == null) {
			if (ci.transform.parent != null) {
				bi 						= ci.transform.parent.GetComponent<BlockScript>();
			}
		}
		if (bi == null) {
			return;
		}
		// An exit with no matching enter is ignored. Otherwise the block is forgotten once its
		// last collider leaves.
		if (mColliderCounts.ContainsKey(bi) && --mColliderCounts[bi] == 0) {
			mColliderCounts.Remove(bi);
			mAllContacts.Remove(bi);
		}
	}
	
	/// <summary>
	/// Returns false at once if no contacts are recorded. Otherwise it widens the claw bounds by
	/// 0.01 in X and Y and by 100 in Z, so depth is ignored, and tests them against the bounds of
	/// every collider of every block.
	/// </summary>
	public bool IsTouchingBlock() {
		if (mAllContacts.Count == 0) {
			return false;
		}
		BlockScript[] blocks 			= (BlockScript[])FindObjectsOfType(typeof(BlockScript));
		Bounds c 						= mClawCollider.bounds;
		float r							= 0.01f;
		c.max							+= new Vector3(r, r, 100);
		c.min							-= new Vector3(r, r, 100);
		
		foreach (BlockScript bs in blocks) {
			Collider[] cs 				= bs.GetComponentsInChildren<Collider>();
			foreach (Collider bsc in cs) {
				if (c.Intersects(bsc.bounds)) {
					return true;
				}
			}
		}
		// When no bounds overlap, the recorded contacts are treated as stale and cleared.
		mAllContacts.Clear();
		mColliderCounts.Clear();
		return false;
	}
	
	public bool IsClawClosed() {
		// Reports the requested state, not whether the closing animation has finished.
		return mCloseClaw;
	}
	
	public void CloseClaw() {
		// After the explosion the claw no longer responds.
		if (mExploded) return;
		if (MainScript.GetPlaySound()) AudioSource.PlayClipAtPoint(mClawClose, transform.position, 1);
		mCloseClaw 					= true;
	}
	
	/// <summary>
	/// In child mode the held block is found among the children. In hinge mode it is the hinge's
	/// connected body, and the result is null if there is no hinge or no connected body.
	/// </summary>
	public BlockScript GetGrabbedBlock() {
		if (mGrabbedBecomesChild) {
			return transform.GetComponentInChildren<BlockScript>();
		}
		
		HingeJoint j 				= GetComponent<HingeJoint>();
		if (j == null) {
			return null;
		}
		if (j.connectedBody == null) {
			return null;
		}
		// With a finite break force a hard pull breaks the hinge, and OnJointBreak then releases
		// the block.
		j.breakForce				= 30; // Sets the break force so we find out if joint has broken. Hinge joints are strong.
		return j.connectedBody.gameObject.GetComponent<BlockScript>();
	}
	
	public void OnJointBreak(float force) {
		RemoveGrabbedBlock();
	}
	
	/// <summary>
	/// Restores the hook's constraints, inertia and centre of mass, then detaches the block. In
	/// child mode a new rigidbody takes over the hook's velocity. In hinge mode the joint is
	/// destroyed. With no child block in child mode the method returns before resetting the rope
	/// masses.
	/// </summary>
	public void RemoveGrabbedBlock() {
		rigidbody.constraints 				= RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		rigidbody.inertiaTensor 			= mSavedTensor;
		rigidbody.centerOfMass 				= mCenterOfMass;
		if (mGrabbedBecomesChild) {
			BlockScript crb 				= transform.GetComponentInChildren<BlockScript>();
			if (crb == null) {
				return;
			}
			crb.transform.parent 			= null;
			
			crb.gameObject.AddComponent<Rigidbody>();

			crb.UpdateRigidbodyProperties();
			
			crb.rigidbody.velocity 			= rigidbody.velocity;
			crb.rigidbody.angularVelocity 	= rigidbody.angularVelocity;
		} else {
			HingeJoint hj 					= GetComponent<HingeJoint>();
			if (hj != null) {

				BlockScript bi 				= hj.connectedBody.gameObject.GetComponent<BlockScript>();
				hj.connectedBody 			= null;
				DestroyObject(hj);
				if (bi != null) bi.UpdateRigidbodyProperties();
			}
		}		
		for (int i = 0; i < mRopeBodies.Count; i++) { 
			mRopeBodies[i].mass 			= SuctionOffMass;
		}
	}
	
	public void OpenClaw() {
		if (mExploded) return;
		if (MainScript.GetPlaySound()) AudioSource.PlayClipAtPoint(mClawOpen,  transform.position, 1);

		mClawReallyClosed 					= false;
		mCloseClaw 							= false;
		// Claws go back to triggers so they pass through blocks while open.
		rigidbody.constraints 				= RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		foreach (GameObject claw in mClaws) {
			claw.collider.isTrigger 		= true;
		}
		RemoveGrabbedBlock();
	}
	
	Vector3 ToVector3(Color c) {
		return new Vector3(c.r, c.g, c.b);
	}
	
	Color ToColor(Vector3 c) {
		return new Color(c.x, c.y, c.z);
	}
	
	void Update() {
		UpdateVertices();

		mRopeMesh.vertices 					= mRopeVertices;
		mRopeMesh.RecalculateNormals();
		mRopeMesh.RecalculateBounds();
		// The vertices are already in world space, so the mesh is drawn with the identity matrix.
		Graphics.DrawMesh(mRopeMesh, Matrix4x4.identity, mRopeMaterial, 0); // Draws the rope.

		
		UpdateCraneArm();
		UpdateVertexColors();
		
		BlockScript bs 						= GetGrabbedBlock();
		
	}
	
	/// <summary>
	/// Aims the arm's Z axis from a point near the camera, with x set to 0, toward the crane body.
	/// It then places the arm so the crane body sits at mCraneBodyLocalPos in arm space.
	/// </summary>
	void UpdateCraneArm() {
		Transform craneBody 				= mCrane.transform;
		Vector3 camPos 						= Camera.main.transform.position + new Vector3(0, 4, -1);
		camPos.x							= 0;
		
		Vector3 craneDir 					= craneBody.transform.position - camPos;
		// A slightly tilted up vector keeps the cross product from being zero when craneDir points
		// straight up.
		Vector3 crossPrev					= new Vector3(0.01f, 1, 0.01f); // Something very close to up.

		Vector3 right 						= Vector3.Cross(crossPrev, craneDir);
		Vector3 up 							= Vector3.Cross(craneDir, right);
		
		right.Normalize();
		up.Normalize();
		craneDir.Normalize();

		Matrix4x4 rot 						= new Matrix4x4();
		rot.SetColumn(0, right);
		rot.SetColumn(1, up);
		rot.SetColumn(2, craneDir);
		Vector3 craneArmPos					= craneBody.transform.position - rot.MultiplyVector(mCraneBodyLocalPos);
		
		mArm.transform.rotation 			= QuaternionFromMatrix(rot);
		mArm.transform.position				= craneArmPos;
	}
	
	/// <summary>
	/// Gives every vertex of each child mesh one colour. When mKillFade is above 0 the colour is
	/// red with alpha equal to the fade. Otherwise it stays at the default all-zero colour.
	/// </summary>
	void UpdateVertexColors() {
		MeshFilter[] allmf 					= GetComponentsInChildren<MeshFilter>();
		Color clr							= new Color();
		foreach (MeshFilter m in allmf) {
			Mesh mesh 						= m.mesh;
			Color[] c 						= new Color[mesh.vertexCount];
			
			if (mKillFade > 0) {
				clr.a 						= mKillFade;
				clr.r 						= 1;
				clr.g 						= 0;
				clr.b 						= 0;	
			}
			for (int i = 0; i < c.Length; i++) {
				c[i] 						= clr;
			}
			mesh.colors 					= c;
		}
	}

	/// <summary>
	/// Gets each quaternion component's size from sums of the diagonal of the rotation matrix, then
	/// gets the x, y and z signs from differences of the off-diagonal entries. For the identity
	/// matrix this gives w = 1 and x = y = z = 0.
	/// </summary>
	public static Quaternion QuaternionFromMatrix(Matrix4x4 m) {
	    Quaternion q 						= new Quaternion();
	    q.w 								= Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] + m[1,1] + m[2,2] ) ) / 2; 
	    q.x 								= Mathf.Sqrt( Mathf.Max( 0, 1 + m[0,0] - m[1,1] - m[2,2] ) ) / 2; 
	    q.y 								= Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] + m[1,1] - m[2,2] ) ) / 2; 
	    q.z 								= Mathf.Sqrt( Mathf.Max( 0, 1 - m[0,0] - m[1,1] + m[2,2] ) ) / 2; 
	    q.x 								*= Mathf.Sign( q.x * ( m[2,1] - m[1,2] ) );
	    q.y 								*= Mathf.Sign( q.y * ( m[0,2] - m[2,0] ) );
	    q.z 								*= Mathf.Sign( q.z * ( m[1,0] - m[0,1] ) );
	    return q;
	}
}
