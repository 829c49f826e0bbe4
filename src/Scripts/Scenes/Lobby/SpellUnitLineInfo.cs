/*
 * Fills one unit row in a list: an alternating background, the unit's colour icon from its entity
 * data, and its upper-cased "name" variable.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Common.Data;
using Scripts.Scenes.Battle;
using Scripts.Common.Helpers;
using Adic;

namespace Scripts.Scenes.Lobby
{
	public class SpellUnitLineInfo : MonoBehaviour
	{
		[Inject]
		IBattleViewFactory battleViewFactory;

		public ItemData item;

		[SerializeField] private GameObject[] backs;
		[SerializeField] private Image icon;
		[SerializeField] private Text unitTitle;

		[SerializeField] private Text unitLevel;
		[SerializeField] private Text unitSpentValue;

		public void Setup(ItemData item, int index)
		{
			this.Inject ();
			this.item = item;
			// With a 1-based index every third row uses backs[1], for example index 2 becomes 3
			// and 3 % 3 == 0. The title requires item.Condition to be a UnitCondition.
			index += 1;
			backs [0].SetActive (index % 3 != 0);
			backs [1].SetActive (index % 3 == 0);
			EntityData entityData = battleViewFactory.GetEntityData (item.Id);
			icon.sprite = CommonHelper.CreateSprite (entityData.colorIcon);
			UnitCondition entityCondition = item.Condition as UnitCondition;
			unitTitle.text = entityCondition.GetVarValue ("name").ToUpper ();
		}
	}
}
