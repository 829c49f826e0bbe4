/*
 * Plays the SoundWrapper on the object named soundObjectName when the Button on this object is
 * clicked. The object is looked up once in Start, and GameObject.Find sees only active objects, so
 * the sound object must be active at that point.
 */
using Scripts.Core.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scripts.Core.SfxHelper
{
  public class SoundButtonPlayByName : MonoBehaviour
  {
    [SerializeField]
    private string soundObjectName;
    private SoundWrapper snd;

    private void Start()
    {
      var btn = GetComponent<Button>();
      if (btn != null)
      {
        btn.onClick.AddListener(() => Btn_OnPointerClick());
      }

      if (soundObjectName != string.Empty)
      {
        var go = GameObject.Find(soundObjectName);
        if (go != null)
        {
          snd = go.GetComponent<SoundWrapper>();
        }
      }
    }

    private void Btn_OnPointerClick()
    {
      if (snd != null)
      {
        snd.Play();
      }
    }
  }
}
