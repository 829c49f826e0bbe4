/*
 * Attaches a debug marker prefab to each unit view while debug mode is on. Start adds markers when
 * isActive is set, and OnPressedDebugMode toggles between adding markers to every BaseEntityView
 * and destroying all objects tagged DebugView.
 */
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.Views;
using UnityEngine;

namespace Scripts.Debugs
{
  public class DebugFactory : MonoBehaviour, IDebugFactory
  {
    [SerializeField]
    private bool isActive;
    [SerializeField]
    private GameObject debugInfoPrefab;
    [SerializeField]
    private Transform leftDownPos;
    [SerializeField]
    private Transform rightTopPos;

    public bool AddDebugData(IEntityView view)
    {
      if (!isActive)
      {
        return false;
      }
      if (view == null)
      {
        return false;
      }

      // The view must be a MonoBehaviour, or the cast throws.
      Transform trans = ((MonoBehaviour)view).transform;
      GameObject debugData = CommonHelper.Instantiate(trans, debugInfoPrefab, true, false, false);
      // The prefab's own position becomes the marker's local offset from the unit.
      debugData.transform.localPosition = debugInfoPrefab.transform.position;
      return true;
    }

    private void AddDebugData()
    {
      if (!isActive)
      {
        return;
      }

      BaseEntityView[] views = FindObjectsOfType<BaseEntityView>();
      foreach (BaseEntityView view in views)
      {
        AddDebugData(view);
      }
    }

    private void RemoveDebugData()
    {
      // Only markers whose prefab carries the DebugView tag are removed.
      var debugs = GameObject.FindGameObjectsWithTag("DebugView");
      foreach (var debug in debugs)
      {
        DestroyObject(debug);
      }
    }

    private void Start()
    {
      this.AddDebugData();
    }
    public void OnPressedDebugMode()
    {
      if (isActive == false)
      {
        isActive = true;
        AddDebugData();
      }
      else
      {
        // Markers are removed before the flag is cleared; turning the mode on again adds fresh
        // ones.
        RemoveDebugData();
        isActive = false;
      }
    }
  }
}
