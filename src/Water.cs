/*
 * Simulates a body of water that bobs and makes floating blocks rise and settle. Each physics step
 * FixedUpdate animates its height with two summed sine waves, then pushes every tracked collider
 * up in proportion to how much of it is below the surface. It also slows each collider's vertical
 * motion. The trigger callbacks keep the set of tracked colliders and tell the hook and blocks
 * when they enter or leave. A static cache holds per-collider sample points and is shared by all
 * water objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class Water : MonoBehaviour {

    #region Position und Größenanimation

	private const int FloatSegmentCount = 3;
	private HashSet<Collider> mAllContacts;

	#region ColliderData inner class
	class ColliderData
	{
		/// <summary>
		/// One grid cell's extent along local X and Y, a third of the mesh's half-size.
		/// </summary>
		public Vector3 mSegmentXExtent;
		public Vector3 mSegmentYExtent;
		public float mSegmentVolume;
		/// <summary>
		/// Local grid points that lie inside the collider's outline.
		/// </summary>
		public List<Vector3> mPoints = new List<Vector3>();
	}
	#endregion
	static Dictionary<Collider, ColliderData> mColliderData = new Dictionary<Collider, ColliderData>();

	Vector3 mOrigin;
	Vector3 mStartScale;
	float mStartTime;
	HookScript mHookScript;
	public float mSwingSpeed;
	public float mSwingAmplitude;
	public float mSwingSpeed2;
	public float mSwingAmplitude2;
	
	// Use this for initialization
	void Start () {
		// The body is frozen and ignores gravity, so the water moves only through the transform
		// writes in FixedUpdate.
		Rigidbody body = gameObject.AddComponent<Rigidbody> ();
		body.useGravity = false;
		body.constraints = RigidbodyConstraints.FreezeAll;
		mAllContacts = new HashSet<Collider> ();
		mOrigin = transform.position;
		mStartScale = transform.localScale;
		mHookScript = (HookScript)FindObjectOfType(typeof(HookScript));
		mStartTime = Time.fixedTime;
	}

	#region Interaktion mit dem Spieler-Charakter
	static ColliderData CreateColliderData(Collider ci)
	{
		ColliderData data = new ColliderData ();
		// The collider's object must have a MeshFilter; its mesh bounds define the sampling grid.
		MeshFilter filter = ci.GetComponent<MeshFilter> ();
		Bounds box = filter.mesh.bounds;
		Vector3 localExtent = box.extents;
		data.mSegmentXExtent = new Vector3 (localExtent.x / FloatSegmentCount, 0, 0);
		data.mSegmentYExtent = new Vector3 (0, localExtent.y / FloatSegmentCount, 0);
		Vector3 sx = ci.transform.localToWorldMatrix.MultiplyVector (data.mSegmentXExtent);
		Vector3 sy = ci.transform.localToWorldMatrix.MultiplyVector (data.mSegmentYExtent);
		data.mSegmentVolume = sx.magnitude * sy.magnitude;

		for (int i = 0; i < FloatSegmentCount; i++) {
			// Samples a 3 by 3 grid at 1/4, 2/4 and 3/4 of the bounds.
			float xterm = (i + 1) / (float)(FloatSegmentCount + 1);
			float xpos = box.min.x * (1 - xterm) + box.max.x * xterm;
			for (int j = 0; j < FloatSegmentCount; j++) {
				float yterm = (j + 1) / (float)(FloatSegmentCount + 1);
				float ypos = box.min.y * (1 - yterm) + box.max.y * yterm;
				Vector3 local = new Vector3 (xpos, ypos, 0);
				Vector3 test = ci.transform.localToWorldMatrix.MultiplyPoint (local);
				RaycastHit hit = new RaycastHit ();
				// A point is kept only if a ray starting 10 units in front of it along +z hits the
				// collider within 20 units, so points outside irregular shapes are dropped.
				test.z -= 10;
				if (ci.Raycast (new Ray(test,  new Vector3(0,0,1)), out hit, 20)) {
					data.mPoints.Add (local);
				}
			}
		}
		return data;
	}
	#endregion

	static ColliderData GetColliderData(Collider ci)
	{
		ColliderData cd = null;
		// Sample data is built on first use per collider and reused afterwards.
		if (!mColliderData.ContainsKey (ci)) {
			cd = CreateColliderData(ci);
			mColliderData.Add (ci, cd);
		} else {
			cd = mColliderData [ci];
		}
		return cd;
	}
	
	void FixedUpdate () {
		Vector3 p = transform.position;
		float waterHeight = p.y + transform.localScale.y * 0.5f;
		float density = 5;
		float relativeTime = Time.fixedTime - mStartTime;
		float waterAnimation = -Mathf.Sin(relativeTime * Mathf.PI * mSwingSpeed) * mSwingAmplitude + -Mathf.Sin(relativeTime * Mathf.PI * mSwingSpeed2) * mSwingAmplitude2;

		// Moving the centre by half the added height keeps the bottom of a centred box fixed while
		// its top rises and falls.
		transform.position = mOrigin + new Vector3(0, waterAnimation * 0.5f, 0);
		transform.localScale = mStartScale + new Vector3(0, waterAnimation, 0);

		List<Collider> toBeRemoved = null;
		foreach (Collider ci in mAllContacts) {
			// Destroyed colliders compare equal to null. They are collected first because a
			// HashSet cannot be changed while it is being enumerated.
			if (ci == null) {
				if(toBeRemoved == null) {
					toBeRemoved = new List<Collider>();
				}
				toBeRemoved.Add(ci);
			}
		}
		if (toBeRemoved != null) {
			foreach(Collider ci in toBeRemoved) {
				mAllContacts.Remove(ci);
			}
		}

		foreach (Collider ci in mAllContacts) {
			ColliderData cd = GetColliderData(ci);
			// Vertical reach of one cell, whatever the collider's rotation; it widens the band in
			// which a point counts as partly submerged.
			float xs = Mathf.Abs(ci.transform.localToWorldMatrix.MultiplyVector(cd.mSegmentXExtent).y);
			float ys = Mathf.Abs(ci.transform.localToWorldMatrix.MultiplyVector(cd.mSegmentYExtent).y);
			float extent = Mathf.Max(xs, ys);
			Vector3 average = Vector3.zero;
			float count = 0;
			foreach(Vector3 pl in cd.mPoints) {
				Vector3 p2 = ci.transform.localToWorldMatrix.MultiplyPoint(pl);
				float dy = (p2.y - waterHeight);
				// Submersion weight per point: 0.5 at the surface, 1 at extent below, 0 at extent
				// above. With extent 0.2, a point 0.1 below gives (0.1 + 0.2) / 0.4 = 0.75.
				float factor = Mathf.Clamp01((-dy + extent) / (2 * extent));
				if (factor > 0) {
					average += p2 * factor;
					count += factor;
				}
			}
			if (count > 0) {
				average /= count;
				Rigidbody br = GetRigidbody(ci);
				// The force point is flattened onto z = 0.
				average.z = 0;
				Vector3 v = br.GetPointVelocity(average);
				// Drag opposes only vertical motion, scaled by submerged amount and cell area.
				v.x = 0;
				v.z = 0;
				float mag = v.magnitude;
				// Lift points against gravity, with the fixed density of 5, and is proportional to
				// the submerged weight count times the cell area.
				Vector3 lift = -Physics.gravity * count * cd.mSegmentVolume * density;
				Vector3 lift2 = v.normalized;
				Vector3 dragforce = -mag * lift2 *count * cd.mSegmentVolume * 3.0f;
				br.AddForceAtPosition(lift + dragforce, average);
			}
		}
	}

	private Rigidbody GetRigidbody(Collider ci) 
	{
		Rigidbody body = ci.gameObject.GetComponent<Rigidbody> ();
		if (body == null && ci.transform.parent != null) {
			// Falls back to the first Rigidbody in the parent's hierarchy when the collider's own
			// object has none.
			body = ci.transform.parent.GetComponentInChildren<Rigidbody> ();
		}
		return body;
	}

	private BlockScript GetBlockScript(Collider ci) 
	{
		BlockScript blockScript = null;
		if (ci.transform.parent != null) {
			// A BlockScript found through the parent's hierarchy takes precedence over one on the
			// collider itself.
			blockScript = ci.transform.parent.GetComponentInChildren<BlockScript> ();
		} 
		if (blockScript == null) {
			blockScript = ci.gameObject.GetComponent<BlockScript> ();
		}
		return blockScript;
	}

	private bool IsHookCollider(Collider ci)
	{
		if (mHookScript.mClawCollider == ci) {
			return true;
		}
		return false;
	}

	void OnTriggerEnter(Collider ci)
	{
		// Static colliders never float and are ignored.
		if (ci.gameObject.isStatic) {
			return;
		}

		// The hook claw only toggles the hook's water state and is never tracked for buoyancy.
		if (IsHookCollider(ci)) {
			mHookScript.SetInWater(true);
		} else {
			BlockScript blockScript = GetBlockScript(ci);
			// Only blocks that have a Rigidbody are marked as in water and receive buoyancy.
			if (blockScript != null && blockScript.rigidbody != null) {
				blockScript.SetColliderInWater(true);
				mAllContacts.Add (ci);
			}
		}
	}

	void OnTriggerExit(Collider ci)
	{
		if (ci.gameObject.isStatic) {
			return;
		}

		if (IsHookCollider(ci)) {
			mHookScript.SetInWater(false);
		} else {
			BlockScript blockScript = GetBlockScript(ci);
			if (blockScript != null && blockScript.rigidbody != null) {
				blockScript.SetColliderInWater(false);
				mAllContacts.Remove (ci);
			}
		}
	}
	#endregion
	// Update is called once per frame
	void Update () {
	
	}
}
