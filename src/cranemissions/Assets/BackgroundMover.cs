using System;
using UnityEngine;

public class BackgroundMover : MonoBehaviour
{
  private PlayerScript mPlayerScript;

  private void Start()
  {
    this.mPlayerScript = (PlayerScript) UnityEngine.Object.FindObjectOfType(typeof(PlayerScript));
  }

  private void Update()
  {
    if (!DataStore.GetBackground())
    {
      base.gameObject.guiTexture.enabled = false;
      return;
    }
    base.gameObject.guiTexture.enabled = true;
    Vector2 cameraPos = Camera.main.transform.position;
    Vector2 minBounds = this.mPlayerScript.mCraneMinBounding;
    Vector2 maxBounds = this.mPlayerScript.mCraneMaxBounding;
    minBounds[1] = minBounds[1] - 10f;
    Vector2 relative = cameraPos - minBounds;
    Vector2 range = maxBounds - minBounds;
    relative[0] /= range[0];
    relative[1] /= range[1];
    relative[0] = Mathf.Clamp01(relative[0]);
    relative[1] = Mathf.Clamp01(relative[1]);
    Vector2 halfScale = base.transform.localScale * 0.5f;
    Vector2 maxPos = new Vector2(1f, 1f) - halfScale;
    Vector2 span = maxPos - halfScale;
    Vector3 position = base.transform.position;
    position[0] = halfScale[0] + relative[0] * span[0];
    position[1] = halfScale[1] + relative[1] * span[1];
    base.transform.position = position;
  }
}
