/*
 * Simulates a drifting wind that pushes the crane hook. Unless mJustCrane is set, it also pushes
 * every BlockScript rigidbody not flagged mNoWindAttack, once the game has started or straight
 * away if mBlowBeforeStart is set. A target direction is picked around mMainDir at random
 * intervals, capped to mMaxChangeDist from the current direction, and the current direction eases
 * toward it on each physics step. Force grows with a body's area facing the wind and with its
 * mass. Wind speed also sets the volume of the attached audio.
 */
using UnityEngine;

public class Wind : MonoBehaviour {
	public Vector2 mMainDir = new Vector2(0,0);
	public Vector2 mRandomComponent = new Vector2(0,0);
	public float mMinChangeTime = 2.0f;
	public float mMaxChangeTime = 15.0f;
	public float mMaxChangeDist = 0.1f;
	
	public bool mJustCrane;
	public bool mBlowBeforeStart = false;
	
	HookScript mHookScript;
	
	Vector2 mCurrentWindDirection;
	Vector2 mNextWindDirection;
	
	Vector2 mNormalWindDir;
	
	float mNextDirectionTTL;
	
	PlayerScript mPlayerScript;
	
	void Start() {
		mHookScript = (HookScript)FindObjectOfType(typeof(HookScript));
		mPlayerScript = (PlayerScript)FindObjectOfType(typeof(PlayerScript));
		
		UpdateWindDirection();	
	}

	void UpdateWindDirection() {
		float dice = Random.value;
		// Uniform dice between the two limits. For example, dice 0.25 with the defaults gives
		// 0.25*2 + 0.75*15 = 11.75 s.
		mNextDirectionTTL = dice*mMinChangeTime + (1.0f-dice)*mMaxChangeTime;
		// Each axis moves by up to ±mRandomComponent, since 2*(value-0.5) spans -1 to 1.
		mNextWindDirection = mMainDir + 2.0f*new Vector2(mRandomComponent.x*(Random.value-0.5f), mRandomComponent.y*(Random.value-0.5f));
		
		Vector2 difference = mNextWindDirection - mCurrentWindDirection;
		// Caps the step toward the new target. With mMaxChangeDist 0.1, a difference of (0.3,0.4),
		// length 0.5, becomes (0.06,0.08).
		if (difference.magnitude > mMaxChangeDist) {
			difference.Normalize();
			difference *= mMaxChangeDist;
		}
		mNextWindDirection = mCurrentWindDirection + difference;
	}
	
	float mLastSoundUpdateTime;
	void UpdateSound() {
		// Limits audio updates to at most four per second.
		if (Time.time - mLastSoundUpdateTime < 0.25f) {
			return;
		}
		mLastSoundUpdateTime = Time.time;
		if (MainScript.GetPlaySound() == true) {
			if (!audio.isPlaying) {
				audio.Play();
			}
			float speed = mCurrentWindDirection.magnitude;
			audio.pitch = 1.0f;
			// Volume grows with speed squared: speed 2 gives 0.2+0.05 = 0.25.
			audio.volume = speed*speed*0.05f + 0.05f;	
		} else {
			if (audio.isPlaying) {
				audio.Stop();
			}
		}
	}
	
	void Update() {
		// IF THE GAME HAS BEEN PAUSED
		// WE NEED TO UPDATE THE SOUND MANUALLY HERE
		if (Time.timeScale < 0.01) {
			// Unity does not run FixedUpdate when timeScale is zero, so audio would stop
			// responding to the sound setting without this call.
			UpdateSound();
		}
	}
	
	void FixedUpdate () {
		
		UpdateSound();
		
		// update wind direction
		
		mNextDirectionTTL -= Time.fixedDeltaTime;
		if (mNextDirectionTTL < 0.0f) {
			UpdateWindDirection();
		}
		
		float windChange = 0.97f;
		// Exponential smoothing moves 3% of the remaining gap each step, so about half the gap
		// closes in 23 steps (0.97^23 ≈ 0.5).
		mCurrentWindDirection = windChange * mCurrentWindDirection + (1.0f-windChange) * mNextWindDirection;
		
		// Unit direction ApplyWind uses to project collider bounds. A near-zero wind normalizes to
		// zero, so no area and no force result.
		mNormalWindDir = mCurrentWindDirection.normalized;
		
		// apply wind to the hook
		ApplyWind(mHookScript.rigidbody);
		
		if (mBlowBeforeStart || mPlayerScript.IsGameStarted()) {
			// apply wind to all physically simulated rigidbodies
			if (!mJustCrane) {
				// Looked up again on every step, so blocks spawned later also feel the wind.
				BlockScript[] allObjects = (BlockScript[]) FindSceneObjectsOfType(typeof(BlockScript));
				foreach(BlockScript a in allObjects) {
					if (a.mNoWindAttack) {
						continue;
					}
					if (a.rigidbody != null) {
						ApplyWind(a.rigidbody);
					}
				}
			}
		}
	}
	
	void ApplyWind(Rigidbody r) {
		Collider[] colliders = r.GetComponentsInChildren<Collider>();
		if (colliders != null && colliders.Length > 0) {
			// sum the projections of the bounding boxes
			float window = 0.0f;
			foreach(Collider c in colliders) {
				// Wind along x meets an object's height and wind along y its width. For example,
				// direction (1,0) on a 2-wide, 3-tall box adds 3.
				window += Mathf.Abs(mNormalWindDir.x * c.bounds.size.y) + Mathf.Abs(mNormalWindDir.y * c.bounds.size.x);
			}
			
			{
				float extraForce = 1.0f;
				// With nothing grabbed, force scales directly with mass. While a block is held,
				// the factor is m/(1+m), which stays below 1; mass 3 gives 0.75.
				if (mHookScript.GetGrabbedBlock() == null) {
					extraForce = r.mass / 1.0f;
				} else {
					extraForce = r.mass / (1.0f+r.mass);
				}
				r.AddForce(mCurrentWindDirection * window * extraForce);
			}
		}
	}
}
