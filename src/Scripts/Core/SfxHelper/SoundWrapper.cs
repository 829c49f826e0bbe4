/*
 * Plays the AudioSource on this object as a sound effect, optionally after a delay, gated by
 * SoundSystem.instance.SoundOn. Its volume comes from SoundSystem.VolumeSfx unless
 * ignoreSystemVolume is set.
 */
using UnityEngine;

namespace Scripts.Core.SfxHelper
{
  public class SoundWrapper : MonoBehaviour
  {
    [SerializeField]
    private bool playOnStart = false;
    [SerializeField]
    private bool ignoreSystemVolume = false;
    
    private AudioSource meSource;

    public void Play( float afterSeconds = 0.0f )
    {
      if ( !SoundSystem.instance.SoundOn )
      {
        return;
      }
      if ( meSource == null )
      {
        return;
      }
      // SoundOn is checked when Play is called, not when the delayed sound starts. Invoke finds
      // PlaySound by name, so renaming that method breaks playback.
      this.Invoke( "PlaySound", afterSeconds );
    }

    private void PlaySound()
    {
      meSource.Play();
    }

    public void Stop()
    {
      if ( meSource == null )
      {
        return;
      }
      meSource.Stop();
    }

    void Start()
    {
      meSource = GetComponent<AudioSource>();
      if ( !ignoreSystemVolume )
      {
        meSource.volume = SoundSystem.instance.VolumeSfx;
      }
      if ( this.playOnStart )
      {
        this.Play();
      }
    }
  }
}
