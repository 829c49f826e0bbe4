/*
 * Shows a unit popup with a live copy of the unit's prefab. OnShowUnitUpgradeData takes the prefab
 * from the row's entity data, places it at unitTr and removes its BaseEntityView. It then cycles
 * the model's Animator between move and attack states every 2 s until OnDisable stops the loop,
 * destroys the copy and hides the camera root.
 */
using UnityEngine;
using UnityEngine.UI;
using Adic;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle;
using Scripts.Scenes.Battle.Views;
using System.Collections;

namespace Scripts.Scenes.Lobby
{
	public class UpgradeUnitPopup : MonoBehaviour
	{
		[Inject]
		private IGameData gameData;
		[Inject]
		private IBattleViewFactory battleViewFactory;

		[SerializeField] private Text unitTitle;
		[SerializeField] private Text unitDesc;
		[SerializeField] private GameObject cameraRoot;
		[SerializeField] private Transform rootForUnitView;
		[SerializeField] private Transform unitTr;
		private GameObject unitViewObj;
		Coroutine aniCoroutine;

		public void OnShowUnitUpgradeData(SpellUnitLineInfo unitInfo)
		{
			this.Inject ();
			this.gameObject.SetActive (true);
			cameraRoot.SetActive (true);
			EntityData entityData = battleViewFactory.GetEntityData (unitInfo.item.Id);
			UnitCondition entityCondition = unitInfo.item.Condition as UnitCondition;
			unitTitle.text = entityCondition.GetVarValue ("name");
			unitViewObj = CommonHelper.Instantiate (rootForUnitView, entityData.prefab, false, false, false);
			// aniRoot is a child of the copy found by name; when present it is activated and its
			// rotation is reset to identity before the copy takes unitTr's pose.
			Transform aniRoot = unitViewObj.transform.Find ("aniRoot");
			if (aniRoot != null)
			{
				aniRoot.gameObject.SetActive (true);
				Quaternion q = Quaternion.identity;
				q.eulerAngles = Vector3.zero;
				aniRoot.rotation = q;
			}
			unitViewObj.transform.position = unitTr.position;
			unitViewObj.transform.rotation = unitTr.rotation;
			unitViewObj.transform.localScale = unitTr.localScale;
			// Only the BaseEntityView component is removed; the model and its Animator stay on the
			// copy.
			Destroy (unitViewObj.GetComponent<BaseEntityView> ());
			if (aniRoot != null)
			{
				Animator ani = aniRoot.gameObject.GetComponentInChildren<Animator> ();
				if (ani != null)
				{
					aniCoroutine = StartCoroutine (_UnitViewAnimation (ani));
				}
			}
		}

		/// <summary>
		/// One full cycle takes 4 s. The loop ends once unitViewObj becomes null, which includes
		/// after it has been destroyed.
		/// </summary>
		private IEnumerator _UnitViewAnimation(Animator ani)
		{
			while (unitViewObj != null)
			{
				ani.SetInteger ("state", Constants.ANIMATION_INDEX_MOVE);
				yield return new WaitForSeconds (2f);
				ani.SetInteger ("state", Constants.ANIMATION_INDEX_ATTACK);
				yield return new WaitForSeconds (2f);
			}
		}

		private void OnDisable ()
		{
			if (aniCoroutine != null)
				StopCoroutine (aniCoroutine);
			aniCoroutine = null;
			GameObject.DestroyObject (unitViewObj);
			unitViewObj = null;
			cameraRoot.SetActive (false);
		}
	}
}
