using UnityEngine;

public class RopeSegment : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void OnJointBreak (float force) {
		PlayerScript playerScript = (PlayerScript)FindObjectOfType(typeof(PlayerScript));
	}

	void Update () {
	}
}
