/*
 * Plays the AudioSource on this object as music, gated by SoundSystem.instance.MusicOn.
 * SoundSystem.SetMusicMode calls Play or Stop on every wrapper. Both do nothing until Start has
 * cached the source.
 */
using UnityEngine;

namespace Scripts.Core.SfxHelper
{
  public class MusicWrapper : MonoBehaviour
  {
    [SerializeField]
    private bool playOnStart = true;

    private AudioSource meSource;

    public void Play()
    {
      if ( !SoundSystem.instance.MusicOn )
      {
        return;
      }
      if ( meSource == null )
      {
        return;
      }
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
      if (playOnStart)
      {
      Play();
      }
    }
  }
}
