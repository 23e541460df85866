/*
 * Plays the attached audio while sound is enabled and time scale exceeds 0.01, and pauses it
 * otherwise, rechecking every frame.
 */
using UnityEngine;

public class BackGroundAudio : MonoBehaviour
{
  private void Start()
  {
    if (MainScript.GetPlaySound() && Time.timeScale > 0.01f)
    {
      if (!audio.isPlaying)
      {
        audio.Play();
      }
      return;
    }
    audio.Pause();
  }

  private void Update()
  {
    if (MainScript.GetPlaySound() && Time.timeScale > 0.01f)
    {
      if (!audio.isPlaying)
      {
        audio.Play();
      }
      return;
    }
    audio.Pause();
  }
}
