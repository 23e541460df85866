/*
 * Trigger volume that starts a countdown on any block or hook entering it and cancels the
 * countdown when they leave. It also pulses its own meshes in translucent red.
 */
using UnityEngine;

public class KillZone : MonoBehaviour {
	public float 			mKillTime;
	PlayerScript 			mPlayerScript;

	void Start () {
		mPlayerScript 		= (PlayerScript)(FindObjectOfType(typeof(PlayerScript)));
	}
	
	void OnTriggerEnter(Collider ci) {
		BlockScript b 			= ci.gameObject.GetComponent<BlockScript>();
		if (b == null) {
			if (ci.transform.parent != null) {
				b 						= ci.transform.parent.GetComponent<BlockScript>();
			}
		}
		
		if (b != null) {
			// The rate is 1 / mKillTime. With mKillTime of 4 the receiver's fade grows 0.25 per
			// second and reaches 1 after 4 s.
			b.SetKillZone(1.0f/mKillTime);
		}
		
		// The hook is searched for in the children of the collider's object and then of its
		// parent.
		HookScript h 			= ci.gameObject.GetComponentInChildren<HookScript>();
		if (h == null && ci.transform.parent != null) {
			h 						= ci.transform.parent.GetComponentInChildren<HookScript>();
		}
		
		if (h != null) {
			h.SetKillZone(1.0f/mKillTime);
		}
	}
	
	void OnTriggerExit(Collider ci) {
		BlockScript b 			= ci.gameObject.GetComponent<BlockScript>();
		if (b == null) {
			if (ci.transform.parent != null) {
				b 						= ci.transform.parent.GetComponent<BlockScript>();
			}
		}
		
		if (b != null) {
			b.SetKillZone(0);
		}
		
		HookScript h 			= ci.gameObject.GetComponentInChildren<HookScript>();
		if (h == null && ci.transform.parent != null) {
			h 						= ci.transform.parent.GetComponentInChildren<HookScript>(); // This is on purpose. HookScripts can be under BlockScripts.
		}
		
		if (h != null) {
			h.SetKillZone(0);
		}
	}
	
	void Update() {
		MeshFilter[] allmf 					= GetComponentsInChildren<MeshFilter>();
		Color clr							= new Color();
		foreach (MeshFilter m in allmf) {
			Mesh mesh 						= m.mesh;
			Color[] c 						= new Color[mesh.vertexCount];
		
			// PingPong(t, 1.5) / 1.5 goes from 0 to 1 and back every 3 s, so the alpha pulses
			// between 0.10 and 0.35.
			clr.a 							= 0.10f + 0.25f * Mathf.PingPong(Time.time, 1.5f) / 1.5f;
			clr.r 							= 1;
			clr.g 							= 0;
			clr.b 							= 0;	

			for (int i = 0; i < c.Length; i++) {
				c[i] 						= clr;
			}
			mesh.colors 					= c;
		}
	}
}
