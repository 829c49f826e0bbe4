/*
 * Opens a popup for one fraction and rebuilds its unit list. ShowForFraction fills the two
 * counters, destroys the previous rows and creates one SpellUnitLineInfo row per unit found by
 * GetUnitsMyFraction, then scrolls the list back to the top.
 */
using UnityEngine;
using UnityEngine.UI;
using Adic;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Scripts.Scenes.Lobby
{
	public class UpgradeFractionPopup : MonoBehaviour
	{
		[Inject]
		private IGameData gameData;

		[SerializeField] private Image fractionIco;
		[SerializeField] private Text fractionName;
		[SerializeField] private Text spellsSpent;
		[SerializeField] private Text spellsFree;
		[SerializeField] private Transform unitListRoot;
		[SerializeField] private GameObject unitInfoPrefab;
		[SerializeField] private RectTransform listContent;

		private int selFraction;

		public void ShowForFraction(int frIndex)
		{
			this.Inject ();
			selFraction = frIndex;
			this.gameObject.SetActive (true);
			// Unity's integer Random.Range excludes its maximum, so these show 3 to 22 and 120 to
			// 169; neither value comes from game data.
			int spentCount = Random.Range (3, 23);
			int freeCount = Random.Range (120, 170);
			spellsSpent.text = string.Empty + spentCount;
			spellsFree.text = string.Empty + freeCount;
			ItemData[] unitsItems = GetUnitsMyFraction (selFraction);
			// The template is activated only while cloning, so the clones start active, and hidden
			// again afterwards so it does not appear in the list.
			unitInfoPrefab.SetActive (true);
			if (unitObjs != null)
			{
				foreach (GameObject unitObj in unitObjs)
					GameObject.DestroyObject (unitObj);
			}
			unitObjs = new GameObject[unitsItems.Length];
			for (int i = 0; i < unitObjs.Length; i++)
			{
				GameObject unitObj = CommonHelper.Instantiate (unitListRoot, unitInfoPrefab, false, false, false);
				unitObjs [i] = unitObj;
				// The row index i drives the row's alternating background.
				unitObj.GetComponent<SpellUnitLineInfo> ().Setup (unitsItems[i], i);
			}
			unitInfoPrefab.SetActive (false);
			listContent.anchoredPosition = Vector2.zero;
		}

		GameObject[] unitObjs;

		/// <summary>
		/// Looks up the fraction alias on the scene's FractionSelectorController, keeps BUILDING
		/// items whose "fraction" variable equals that alias, and follows each produce receipt to
		/// the item it produces. Receipts that are not found and produced buildings are skipped,
		/// and a unit made by two buildings is listed twice.
		/// </summary>
		private ItemData[] GetUnitsMyFraction (int fractionIndex)
		{
			string frAlias = FindObjectOfType<FractionSelectorController> ().fractionsData [fractionIndex].Alias;
			List<ItemData> buildings = new List<ItemData>();
			foreach (var item in gameData.Items)
			{
				if(item.Type != "BUILDING")
					continue;
				buildings.Add (item);
			}

			List<ItemData> units = new List<ItemData>();
			foreach (var building in buildings)
			{
				string fra = ((PropsCondition)building.Condition).GetVarValue ("fraction");
				if(fra != frAlias)
					continue;
				long[] prodRecs = ((BuildingCondition)building.Condition).produceReceipts;
				foreach (var prodRecId in prodRecs)
				{
					ItemData unitRecept = gameData.FindReceipt (prodRecId);
					if (unitRecept == null)
						continue;
					ItemData unit = gameData.FindItem (((ReceiptCondition)unitRecept.Condition).produceTypeId);
					if (unit.Type == "BUILDING")
						continue;
					units.Add (unit);
				}
			}
			return units.ToArray ();
		}
	}
}
