/*
 * Shows a language-specific sprite on a SpriteRenderer or, failing that, on an Image, depending on
 * whether the current language equals lang. When the language differs, the checks run in order:
 * hide the whole object, disable only this component, or show spriteIfElse. If none of these
 * applies, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Core.Localizations
{
  public class LocalizeSprite : MonoBehaviour
  {
    [SerializeField]
    private SystemLanguage lang;
    [SerializeField]
    private Sprite sprite;
    [SerializeField]
    private Sprite spriteIfElse;
    [SerializeField]
    private bool disableIfElse;
    [SerializeField]
    private bool disableComponentIfElse;

    /// <summary>
    /// Makes Action run once; only Refresh clears it, so a later language change needs a Refresh
    /// call.
    /// </summary>
    private bool actionNow;

    /// <summary>
    /// Used by LocalizeSpriteDefault. It applies the rule first, then reports whether this object
    /// ended up inactive.
    /// </summary>
    public bool Disabled()
    {
      Action();
      return !gameObject.activeSelf;
    }

    private void Start()
    {
      Action();
    }

    private void Action()
    {
      if (actionNow)
      {
        return;
      }

      if (LocalizationManager.instance.GetCurrentLanguage() == lang)
      {
        gameObject.SetActive(true);
        if (GetComponent<SpriteRenderer>() != null)
        {
          GetComponent<SpriteRenderer>().sprite = sprite;
        }
        else if (GetComponent<Image>() != null)
        {
          GetComponent<Image>().sprite = sprite;
          // SetNativeSize resizes the Image to the new sprite's pixel size.
          GetComponent<Image>().SetNativeSize();
        }
      }
      else if (disableIfElse)
      {
        gameObject.SetActive(false);
      }
      else if (disableComponentIfElse)
      {
        enabled = false;
      }
      else if (spriteIfElse != null)
      {
        gameObject.SetActive(true);
        if (GetComponent<SpriteRenderer>() != null)
        {
          GetComponent<SpriteRenderer>().sprite = spriteIfElse;
        }
        else if (GetComponent<Image>() != null)
        {
          GetComponent<Image>().sprite = spriteIfElse;
          GetComponent<Image>().SetNativeSize();
        }
      }

      actionNow = true;
    }

    public void Refresh()
    {
      actionNow = false;
      Action();
    }
  }
}
