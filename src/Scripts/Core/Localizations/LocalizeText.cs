/*
 * Fills the sibling Text with the current language's string for stringID. This happens on Start,
 * on each OnEnable and whenever Id is assigned. An unknown ID shows "<not defined>".
 */
using Scripts.Core.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Core.Localizations
{
  [RequireComponent(typeof(Text))]
  public class LocalizeText : MonoBehaviour
  {
    [SerializeField]
    private string stringID;

    public string Id
    {
      set
      {
        stringID = value;
        Refresh();
      }
    }

    private void Start()
    {
      Refresh();
    }

    private void OnEnable()
    {
      Refresh();
    }

    public void Refresh()
    {
      if (GetComponent<Text>() != null)
      {
        GetComponent<Text>().text = LocalizationManager.instance.GetText(stringID);
      }
    }
  }
}
