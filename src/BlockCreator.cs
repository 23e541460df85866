/*
 * Spawns a copy of mBlock at an offset from this object whenever the square area around it has
 * stayed free of colliders on other layers for long enough. It also tints its own meshes a
 * see-through green whose alpha pulses over time. Start spawns at once if the area is clear. After
 * that, FixedUpdate checks again every 20 physics steps, adds up the clear time, and spawns once
 * that time passes 0.5 s.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockCreator : MonoBehaviour {
	
	public Transform mBlock;
	
	const int ReallyCheckPeriod = 20;
	int mReallyCheckCounter;
	
	public Vector3 mSpawnOffset;
	public Vector3 mRotation;
	HashSet<BlockScript> mAllContacts;
	
	BlockScript mLastCreated;
	
	void Awake () {
		// Awake renames the parent, so this object needs a parent transform.
		transform.parent.name = "BlockCreator_"+mBlock.name;
		UpdateColors();
	}

	float mCountTime;
	void Start () {
		mAllContacts = new HashSet<BlockScript>();
		if (CheckEmpty() == true) {
			CreateBlock();
		} 
	}
	void CreateBlock () {
		Quaternion r = Quaternion.Euler(mRotation);
		Object.Instantiate(mBlock, transform.position + transform.localToWorldMatrix.MultiplyVector(mSpawnOffset), transform.rotation*r);
	}
	
	/// <summary>
	/// Casts four horizontal rays across the local unit square at heights -0.375, -0.125, 0.125 and
	/// 0.375, in both directions. If a ray starts inside a collider it misses that collider, but
	/// the ray going the other way still finds it.
	/// </summary>
	bool CheckEmpty() {
		// raytrace center
		const int cnt = 4;
		float step = 1.0f/cnt;
		Ray ry = new Ray();
		Ray ry2 = new Ray();
		for (float i = 0; i < cnt; i++) {
			ry.origin = transform.localToWorldMatrix.MultiplyPoint(new Vector3(-0.5f, -0.5f+step*0.5f+i*step, 0));
			Vector3 targetOrigin = transform.localToWorldMatrix.MultiplyPoint(new Vector3(0.5f, -0.5f+step*0.5f+i*step, 0));
			Vector3 diff = targetOrigin - ry.origin;
			ry.direction = diff;
			ry.direction.Normalize();
			
			ry2.origin = targetOrigin;
			ry2.direction = -diff;
			ry2.direction.Normalize();
			
			// The mask leaves out only this object's own layer, so its own marker collider never
			// counts as blocking.
			int layer = ~(1 << gameObject.layer);
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast (ry, out hit, diff.magnitude, layer)) {
				return false;
			}
			if (Physics.Raycast (ry2, out hit, diff.magnitude, layer)) {
				return false;
			}
		}
		return true;
	}
	
	void FixedUpdate() {
		mReallyCheckCounter ++;
		const int checkPeriod = ReallyCheckPeriod;
		if (mReallyCheckCounter % checkPeriod == 0) {
			if (CheckEmpty() == true) {
				// Each clear check adds 20 physics steps of time. With a 0.02 s step that is 0.4 s
				// per check, so a block spawns on the second clear check in a row, at 0.8 s. Any
				// blocked check resets the count.
				mCountTime += Time.fixedDeltaTime*checkPeriod;
			} else {
				mCountTime = 0.0f;
			}
			if (mCountTime > 0.5f) {
				mCountTime = 0.0f;
				CreateBlock();
			}
		}
	}

	void UpdateColors() {
		MeshFilter[] a = GetComponents<MeshFilter>();
		Color c = new Color();
		foreach(MeshFilter f in a) {
			Mesh m = f.mesh;
			Color[] colors = new Color[m.vertexCount];
			// PingPong(t, 0.5)/0.5 swings between 0 and 1, so the alpha moves between 0.2 and 0.4.
			c.a = 0.2f + 0.2f * Mathf.PingPong(Time.time, 0.5f) / 0.5f;
			
			c.r = 0.2f;
			c.g = 1.0f;
			c.b = 0.2f;
			
			for (int i = 0; i < colors.Length; i++) {
				colors[i] = c; 
			}
			m.colors = colors;
			m.RecalculateBounds();
			m.RecalculateNormals();
		}
	}
	
	// Update is called once per frame
	void Update () {
		UpdateColors();
	}
}
