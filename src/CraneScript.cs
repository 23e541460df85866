using UnityEngine;

/* The crane body that the rope hangs from. The control stick sets its speed; it stays inside the level's crane bounding
* and hands its change of velocity to the hook, so that rope, hook and a grabbed block follow.
 */
public class CraneScript : MonoBehaviour {
	public	float 			mSpeed = 4;

	HookScript 				mHook;
	PlayerScript 			mPlayer;
	Vector3 				mControllerPos;
	Vector3 				mVelocity;

	void Start() {
		mHook 				= (HookScript)FindObjectOfType(typeof(HookScript));
		mPlayer 			= (PlayerScript)FindObjectOfType(typeof(PlayerScript));
	}

	public void SetControllerPos(Vector3 pos) {
		mControllerPos 		= pos;
	}

	void FixedUpdate() {
		Vector3 position 	= rigidbody.position + mControllerPos * mSpeed * Time.fixedDeltaTime;
		position.x 			= Mathf.Clamp(position.x, mPlayer.mCraneMinBounding.x, mPlayer.mCraneMaxBounding.x);
		position.y 			= Mathf.Clamp(position.y, mPlayer.mCraneMinBounding.y, mPlayer.mCraneMaxBounding.y);
		Vector3 velocity 	= (position - rigidbody.position) / Time.fixedDeltaTime;
		mHook.AddAccel((velocity - mVelocity) / Time.fixedDeltaTime);
		mVelocity 			= velocity;
		rigidbody.position 	= position;
	}
}
