/*
 * Controls a smiley block's face and gives it a restless sideways push. At fixed intervals
 * FixedUpdate picks a new random horizontal acceleration and applies it once the game has started.
 * It then chooses one of four face materials using a fixed priority: water, speed, being held by
 * the hook, something resting on top, and finally the goal of the current game mode. The
 * PlayerScript and HookScript found in the scene at Start, plus the block on this object, are
 * shared by all these checks. IsHappyInShelter gives other code the shelter test without the water
 * and speed checks.
 */
using UnityEngine;

public class SmileyScript : MonoBehaviour
{
    #region Swing player

    public Material mMatHappy;
    public Material mMatIndifferent;
    public Material mMatShocked;
    public Material mMatUnhappy;
    public bool mHappyInWater = false;

    /// <summary>
    /// Starts at zero, so the first physics step already picks an acceleration.
    /// </summary>
    float mTimeToChangeAccel = 0;
    float mCurrentAccel = 0;
    public float mRandomAccel;
    public float mConstantAccel;
    public float mChangeIntervall;

    PlayerScript mPlayerScript;
    HookScript mHookScript;
    BlockScript mBlock;

    // Use this for initialization
    void Start()
    {
        mPlayerScript = (PlayerScript)FindObjectOfType(typeof(PlayerScript));
        mHookScript = (HookScript)FindObjectOfType(typeof(HookScript));
        mBlock = GetComponent<BlockScript>();
    }

    public bool mLowDrag = false;
    // Update is called once per frame
    void Update()
    {
    }

    void SetMaterial(Material m)
    {
		// Skips the assignment when the face already shows this material.
		if (renderer.sharedMaterial == m) {
			return;
		}
        renderer.material = m;
    }
    public bool IsHappyInShelter()
    {
        // Fails when something rests on top or the hook's contact set holds this block, before the
        // raycast test.
        if (CheckIsSomethingOnTop())
        {
            return false;
        }

        if (mHookScript.mContactDetector.mAllContacts.Contains(mBlock))
        {
            return false;
        }
        return HasCover();
    }
    
    bool HasCover()
    {
        // Only the length of dirs is used, as the loop bound; the directions come from
        // originOffsets.
        Vector3[] dirs = new Vector3[5];
        Vector3[] originOffsets = new Vector3[5];
        originOffsets[0] = Vector3.up;
        originOffsets[1] = Vector3.up;
        originOffsets[2] = Vector3.up;
        originOffsets[3] = new Vector3(1, 0, 0);
        originOffsets[4] = new Vector3(-1, 0, 0);
        RaycastHit hitOut = new RaycastHit();
        // Ignores colliders on the smiley's own layer.
        int layerMask = ~(1 << this.gameObject.layer);
        for (int i = 0; i < dirs.Length; i++)
        {
            // Casts five rays up to 10 units from the body: three straight up, one toward +x and
            // one toward -x. Cover holds only if every ray hits something carrying a BlockScript.
            if (Physics.Raycast(new Ray(rigidbody.position, originOffsets[i]), out hitOut, 10f, layerMask))
            {
                BlockScript hitBlock = hitOut.collider.gameObject.GetComponent<BlockScript>();

                if (hitBlock == null)
                {
                    // Nur kein Holz und kein Wasser. Wasser hat keinen Block.
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        return true;
    }

    bool CheckIsSomethingOnTop()
    {
        float sphereRadius = 0.01f;
        float additionalGap =  0; 
        // Three tiny probe spheres sit just above the top edge, at the centre and 0.3 of the x
        // scale to each side. localScale.x also sets their height, so the body is treated as
        // round.
        Vector3 topPos = rigidbody.position + new Vector3(0, transform.localScale.x*0.5f + sphereRadius + additionalGap, 0);
        Vector3 topLeftPos = rigidbody.position + new Vector3(transform.localScale.x * 0.3f, transform.localScale.x * 0.5f + sphereRadius + additionalGap, 0);
        Vector3 topRightPos = rigidbody.position + new Vector3(-transform.localScale.x * 0.3f, transform.localScale.x * 0.5f + sphereRadius + additionalGap, 0);
        int layerMask = ~(1 << this.gameObject.layer);
        return Physics.CheckSphere(topPos, sphereRadius, layerMask) || Physics.CheckSphere(topLeftPos, sphereRadius, layerMask) || Physics.CheckSphere(topRightPos, sphereRadius, layerMask);
    }
    
    private void FixedUpdate()
    {
        mTimeToChangeAccel -= Time.fixedDeltaTime;
        if (mTimeToChangeAccel < 0)
        {
            // 2 * (value - 0.5) falls in -1..1, so the acceleration falls in mConstantAccel plus
            // or minus mRandomAccel. For example, constant 0, random 2 and value 0.75 give 1.
            mCurrentAccel = mConstantAccel + 2 * (-0.5f + UnityEngine.Random.value) * mRandomAccel;
            mTimeToChangeAccel = mChangeIntervall;
        }
        if (rigidbody != null && mPlayerScript.IsGameStarted())
        {
            // Multiplying by mass turns the chosen value into an acceleration that does not depend
            // on mass.
            rigidbody.AddForce(new Vector3(mCurrentAccel * rigidbody.mass, 0, 0));
        }

        // Faces change even before the game starts; only the push waits for it.
        if (mBlock.IsInWater())
        {
            if (mPlayerScript.mGameMode == PlayerScript.GameMode.SmileyInWater)
            {
                SetMaterial(mMatHappy);            
            }
            else if (mHappyInWater)
            {
                SetMaterial(mMatHappy);
            }
            else
            {
                SetMaterial(mMatUnhappy);
            }
        }
        else
        {
            if (rigidbody != null)
            {
                // Above 1 unit per second the face is shocked, and the return skips every later
                // check.
                if (rigidbody.velocity.magnitude > 1.0f)
                {
                    SetMaterial(mMatShocked);
                    return;
                }
            }

            // While the hook touches this block, the face is unhappy if the block cannot be
            // grabbed, otherwise shocked.
            if (mHookScript.mContactDetector.mAllContacts.Contains(mBlock))
            {
                if (mBlock.mCanNotGrab)
                {
                    SetMaterial(mMatUnhappy);
                }
                else
                {
                    SetMaterial(mMatShocked);
                }
            }
            else
                if (CheckIsSomethingOnTop())
                {
                    SetMaterial(mMatUnhappy);
                }
                else
                    if (mPlayerScript.mGameMode == PlayerScript.GameMode.SmileyInShelter)
                    {
                        if (HasCover())
                        {
                            SetMaterial(mMatHappy);
                        }
                        else
                        {
                            SetMaterial(mMatIndifferent);
                        }
                    }
                    else if (mPlayerScript.mGameMode == PlayerScript.GameMode.SmileyTouchingGreen)
                    {
                        if (mPlayerScript.IsSmileyTouchingGreen(this))
                        {
                            SetMaterial(mMatHappy);
                        }
                        else
                        {
                            SetMaterial(mMatIndifferent);
                        }
                    }
                    else
                    {
                        SetMaterial(mMatIndifferent);
                    }
        }
    }
    #endregion
}
