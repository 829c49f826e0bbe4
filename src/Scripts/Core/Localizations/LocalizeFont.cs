/*
 * Sets the font of the Text on the same object to the font listed for the current language, or to
 * fontForOther when no entry matches. It runs on Start and on each OnEnable, so a language change
 * shows when the object is reactivated.
 */
using Scripts.Core.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Core.Localizations
{
  [RequireComponent(typeof(Text))]
  public class LocalizeFont : MonoBehaviour
  {
    [Serializable]
    public class FontData
    {
      public SystemLanguage lang;
      public Font font;
    }

    public FontData[] fonts;
    public Font fontForOther;

    private void Start()
    {
      Refresh();
    }

    public void Refresh()
    {
      Font curFont = fontForOther;

#pragma warning disable 252
      // The first entry whose lang equals the current language wins, and later duplicates are
      // ignored.
      var val = Array.Find(fonts, obj => obj.lang == MonoSingleton<LocalizationManager>.instance.GetCurrentLanguage());
      if (val != null)
#pragma warning restore 252
      {
        curFont = val.font;
      }

      if (GetComponent<Text>() != null)
      {
        GetComponent<Text>().font = curFont;
      }
    }

    private void OnEnable()
    {
      Refresh();
    }
  }
}
