using UnityEngine;

public class BackGroundAudio : MonoBehaviour
{
  private void Start()
  {
    if (MainScript.GetPlaySound() && Time.timeScale > 0.01f)
    {
      if (!base.audio.isPlaying)
      {
        base.audio.Play();
      }
      return;
    }
    base.audio.Pause();
  }

  private void Update()
  {
    if (MainScript.GetPlaySound() && Time.timeScale > 0.01f)
    {
      if (!base.audio.isPlaying)
      {
        base.audio.Play();
      }
      return;
    }
    base.audio.Pause();
  }
}
