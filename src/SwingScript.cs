/*
 * Each physics step pushes the rigidbody along x, the way it already moves, with acceleration
 * mFactor whatever its mass.
 */
using UnityEngine;

public class SwingScript : MonoBehaviour {
	public float mFactor;
	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate () {
		Vector3 moveDirection = rigidbody.velocity;
		moveDirection.y = 0;
		moveDirection.z = 0;
		// Below about 0.03 x speed, push toward +x.
		if (moveDirection.sqrMagnitude < 0.001) {
			moveDirection.x = 1.0f;
		}		
		moveDirection.Normalize ();
		rigidbody.AddForce (moveDirection * rigidbody.mass * mFactor);
	}

	void Update () {
	
	}
}
