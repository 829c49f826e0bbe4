using UnityEngine;

namespace Scripts.Core.SfxHelper
{
  /// <summary>
  /// Holds the global music and sound switches and the volumes, and exposes itself through the
  /// static instance and the saved switches, which Awake sets before other components' Start.
  /// </summary>
  public class SoundSystem : MonoBehaviour
  {
    void Awake()
    {
      instance = this;
      // A missing key keeps the default of true. Stored values are 0 for off and anything else for
      // on.
      if ( PlayerPrefs.HasKey( musicToken ) )
      {
        this.MusicOn = ( PlayerPrefs.GetInt( musicToken ) == 0 ) ? false : true;
      }
      if ( PlayerPrefs.HasKey( soundToken ) )
      {
        this.SoundOn = ( PlayerPrefs.GetInt( soundToken ) == 0 ) ? false : true;
      }
    }
    // Use this for initialization
    void Start()
    {
      // Button 0 shows when the setting is off and button 1 when it is on. Arrays shorter than two
      // are ignored.
      if (settingsMusicButtons != null && settingsMusicButtons.Length >= 2)
      {
        settingsMusicButtons[0].SetActive(!MusicOn);
        settingsMusicButtons[1].SetActive(MusicOn);
      }
      if (settingsSoundButtons != null && settingsSoundButtons.Length >= 2)
      {
        settingsSoundButtons[0].SetActive(!SoundOn);
        settingsSoundButtons[1].SetActive(SoundOn);
      }
    }

    /// <summary>
    /// Saves the setting. Playing sounds are not stopped, because SoundWrapper checks SoundOn only
    /// when Play is called.
    /// </summary>
    public void SetSoundMode(bool _on)
    {
      if ( _on == SoundOn )
      {
        return;
      }
      this.SoundOn = _on;
      PlayerPrefs.SetInt( this.soundToken, _on ? 1 : 0 );
    }

    public void SetMusicMode(bool _on)
    {
      if (_on == MusicOn)
      {
        return;
      }
      // MusicOn is set before the loop because MusicWrapper.Play checks it. Setting it afterwards
      // would keep music silent when it is switched on.
      this.MusicOn = _on;
      PlayerPrefs.SetInt( this.musicToken, _on ? 1 : 0 );
      var musicPlayers = FindObjectsOfType<MusicWrapper>();
      foreach ( var mp in musicPlayers )
      {
        if ( _on )
        {
          mp.Play();
        }
        else
        {
          mp.Stop();
        }
      }
    }

    [SerializeField]
    string musicToken;
    [SerializeField]
    string soundToken;

    public bool SoundOn = true;
    public bool MusicOn = true;
    /// <summary>
    /// Read by SoundWrapper in its Start, so later changes do not reach sounds that have already
    /// started.
    /// </summary>
    public float VolumeSfx = 0.2f;
    public float VolumeMusic = 1.0f;

    public static SoundSystem instance = null;
    [SerializeField]
    private GameObject[] settingsMusicButtons;
    [SerializeField]
    private GameObject[] settingsSoundButtons;
  }
}
