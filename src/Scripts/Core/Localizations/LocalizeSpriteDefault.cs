/*
 * Activates this object only when every listed LocalizeSprite has hidden its own object, meaning
 * no language variant applies, and deactivates it otherwise. An empty array counts as all hidden
 * (0 == 0).
 */
using UnityEngine;

namespace Scripts.Core.Localizations
{
  public class LocalizeSpriteDefault : MonoBehaviour
  {
    [SerializeField]
    private LocalizeSprite[] localizeSprites;

    private void Start()
    {
      Refresh();
    }

    public void Refresh()
    {
      int sum = 0;
      for (int i = 0; i < localizeSprites.Length; i++)
      {
        sum += (localizeSprites[i].Disabled()) ? 1 : 0;
      }

      if (sum == localizeSprites.Length)
      {
        gameObject.SetActive(true);
      }
      else
      {
        gameObject.SetActive(false);
      }
    }
  }
}
