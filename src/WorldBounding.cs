/*
 * At Awake, reverses the winding of every mesh triangle by swapping its second and third index, so
 * all faces point the other way. It then adds a MeshCollider built from the flipped mesh.
 */
using UnityEngine;

public class WorldBounding : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		MeshFilter meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		
		// reversed
        int[] t = meshFilter.mesh.triangles;
        int len = t.Length;
        int[] newT = new int[len];
        // Holds the triangle count, len/3; for example, 12 indices give 4 triangles.
        int half = len/3;
        int index; int idx0; int idx1; int idx2;
        for (index=0; index<half; index++) {
            idx0 = index*3; idx1 = idx0+1; idx2 = idx0+2;
            newT[idx0] = t[idx0]; newT[idx1] = t[idx2]; newT[idx2] = t[idx1];
        }
        // mesh.triangles returns a copy, so the flipped array must be assigned back as a whole.
        meshFilter.mesh.triangles = newT;
		
		MeshCollider mc = (MeshCollider) gameObject.AddComponent(typeof(MeshCollider));
		// Assigned after the flip so collisions use the reversed faces.
		mc.sharedMesh = meshFilter.mesh;
	}
	
	void Start () {
	}
	
	void OnCollisionEnter(Collision ci) {
		if (ci.collider.GetComponent(typeof(BlockScript)) != null) {
		}
	}
	
	// Update is called once per frame
	void Update () {

	}
}
