using UnityEngine;
using System.Collections.Generic;

/* The trigger under the hook. It only looks for blocks below the hook, the ones the claw can grab when it closes.
 */
public class ClawContactDetector : MonoBehaviour {
	public	HashSet<BlockScript> 	mAllContacts = new HashSet<BlockScript>();
	/// <summary>
	/// Colliders are counted per block, so a block with several colliders stays listed until its
	/// last one leaves.
	/// </summary>
	Dictionary<BlockScript, int> 	mColliderCounts = new Dictionary<BlockScript, int>();

	void OnTriggerEnter(Collider ci) {
		BlockScript bi 				= BlockScript.GetBlock(ci);
		if (bi != null) {
			mAllContacts.Add(bi);
			mColliderCounts[bi] 	= (mColliderCounts.ContainsKey(bi) ? mColliderCounts[bi] : 0) + 1;
		}
	}

	void OnTriggerExit(Collider ci) {
		BlockScript bi 				= BlockScript.GetBlock(ci);
		if (bi != null && mColliderCounts.ContainsKey(bi) && --mColliderCounts[bi] == 0) {
			mColliderCounts.Remove(bi);
			mAllContacts.Remove(bi);
		}
	}

	// The nearest block that can be grabbed.
	public BlockScript GetBestContact() {
		BlockScript best 			= null;
		float bestDistance 			= float.MaxValue;
		foreach (BlockScript bs in mAllContacts) {
			// Skips blocks destroyed while inside, scenery with no rigidbody and blocks marked
			// mCanNotGrab. Returns null when nothing is left.
			if (bs == null || bs.rigidbody == null || bs.mCanNotGrab) {
				continue;
			}
			float distance 			= Vector3.Distance(bs.transform.position, transform.position);
			if (distance < bestDistance) {
				best 				= bs;
				bestDistance 		= distance;
			}
		}
		return best;
	}
}
