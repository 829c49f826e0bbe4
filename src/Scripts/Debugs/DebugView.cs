/*
 * Scales the width and aggro range rings of a marker to the unit it is parented to. It reads
 * widthRadius and aggroRadius from the item data for the parent's TypeId. Buildings get no aggro
 * ring.
 */
using Adic;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Scenes.Battle.Views;
using UnityEngine;

namespace Scripts.Debugs
{
  public class DebugView : MonoBehaviour
  {
    [Inject]
    private IGameData gameData;
    [SerializeField]
    private Transform widthTr;
    [SerializeField]
    private Transform aggroTr;

    private void Start()
    {
      this.Inject();
      // The parent must carry a BaseEntityView, as DebugFactory arranges, or view is null below.
      BuildingView bView = this.transform.parent.gameObject.GetComponent<BuildingView>();
      if (bView != null)
      {
        DestroyObject(aggroTr.gameObject);
        // Cleared so that the aggro scaling below is skipped.
        aggroTr = null;
      }

      BaseEntityView view = this.transform.parent.gameObject.GetComponent<BaseEntityView>();

      ItemData itemData = this.gameData.FindItem(view.TypeId);

      if (itemData == null)
      {
        return;
      }
      // The explicit cast throws if Condition is not a PropsCondition.
      PropsCondition condition = (PropsCondition)itemData.Condition;

      int width = 0;
      int aggro = 0;
      
      // A missing or non-integer value leaves 0, which shrinks the ring to nothing on x and z.
      int.TryParse(condition.GetVarValue("widthRadius"), out width);
      int.TryParse(condition.GetVarValue("aggroRadius"), out aggro);
      if (widthTr != null)
      {
        // Example: a widthRadius of 300 gives x 0.5 and z 0.46.
        widthTr.localScale = new Vector3(width * Constants.RADIUS_SCALE_COEFF_X, 1f, width * Constants.RADIUS_SCALE_COEFF_Y);
      }
      if (aggroTr != null)
      {
        aggroTr.localScale = new Vector3(aggro * Constants.RADIUS_SCALE_COEFF_X, 1f, aggro * Constants.RADIUS_SCALE_COEFF_Y);
      }
    }
  }
}
