/*
 * Shows or hides a GUITexture background per DataStore, and slides it in step with the camera's
 * place within the PlayerScript's crane bounds.
 */
using UnityEngine;

public class BackgroundMover : MonoBehaviour
{
  private PlayerScript mPlayerScript;

  private void Start()
  {
    mPlayerScript = (PlayerScript)FindObjectOfType(typeof(PlayerScript));
  }

  private void Update()
  {
    if (!DataStore.GetBackground())
    {
      gameObject.guiTexture.enabled = false;
      return;
    }
    gameObject.guiTexture.enabled = true;
    Vector2 cameraPos = Camera.main.transform.position;
    Vector2 minBounds = mPlayerScript.mCraneMinBounding;
    Vector2 maxBounds = mPlayerScript.mCraneMaxBounding;
    minBounds.y -= 10f;
    Vector2 relative = cameraPos - minBounds;
    Vector2 range = maxBounds - minBounds;
    relative.x /= range.x;
    relative.y /= range.y;
    relative.x = Mathf.Clamp01(relative.x);
    relative.y = Mathf.Clamp01(relative.y);
    // Positions run from halfScale to 1 minus halfScale: with scale 1.5, halfScale is 0.75 and
    // span is -0.5, so relative 0 gives 0.75 and 1 gives 0.25, moving against the camera.
    Vector2 halfScale = transform.localScale * 0.5f;
    Vector2 maxPos = new Vector2(1f, 1f) - halfScale;
    Vector2 span = maxPos - halfScale;
    Vector3 position = transform.position;
    position.x = halfScale.x + relative.x * span.x;
    position.y = halfScale.y + relative.y * span.y;
    transform.position = position;
  }
}
