/*
 * Shows one faction at a time in a swipe carousel and keeps playerData.CurrentFractionAlias set to
 * the shown one. The prev/next buttons and the swipes reported by each FractionView's OnSwap
 * change the shown entry. The old view slides toward a side point while a new view, created at the
 * opposite point, slides to the centre; the old one is destroyed after the same 0.35 s.
 * prevFraction doubles as a lock, so presses during that slide are ignored. Enable, refreshed by
 * BuyedUpdate, decides whether the manage and play buttons are interactive.
 */
using UnityEngine;
using UnityEngine.UI;
using Adic;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using System;

namespace Scripts.Scenes.Lobby
{
	[Serializable]
	public class FractionData
	{
		public int Id;
		public string Title;

		public Sprite IconColor;
		public Sprite IconBW;
		public Sprite IconCoin;

		public string Alias;
		public bool Enable;

		public bool ForBuy;
		public string BuyToken;

		public float Scale;
	}

	public class FractionSelectorController : MonoBehaviour
	{
		const float CHANGE_FRACTION_SPEED = 0.35f;

		[Inject]
		IPlayerData playerData;

		[SerializeField]
		public FractionData[] fractionsData;

		[SerializeField]
		GameObject fractionPrefab;

		[SerializeField]
		Transform fractionRoot;

		[SerializeField]
		Transform[] prevNextFractionPoints;

		[SerializeField]
		Button manageCurrentFraction;

		[SerializeField]
		Button buttonRedPlay;

		[SerializeField]
		Texture2D[] fractionIcons;

		GameObject curFraction;
		GameObject prevFraction;

		int curFractionIndex;

		void Start ()
		{
			this.Inject ();

			BuyedUpdate ();
			UpdateCurSelected ();
		}

		public void UpdateCurSelected()
		{
			if (curFraction != null)
			{
				DestroyObject(curFraction);

				curFraction = null;
			}

			BuyedUpdate();

			RemovePrevFractionObject();

			// When no entry matches the saved alias, FindIndex returns -1, which
			// CreateCurrentFraction wraps to the last entry.
			curFractionIndex = Array.FindIndex(fractionsData, fd => playerData.CurrentFractionAlias == fd.Alias);

			// The prefab stays inactive; CreateCurrentFraction activates each object it gets back
			// from Instantiate.
			fractionPrefab.SetActive(false);
			curFractionIndex = CreateCurrentFraction(curFractionIndex, pos: 1);

			RemovePrevFractionObject();
		}

		public void OnPressedPrev()
		{
			if((prevFraction != null))
			{
				return;
			}

			prevFraction = curFraction;
			iTween.MoveTo(prevFraction,  iTween.Hash(
				"position", prevNextFractionPoints[1].position,
				"time", CHANGE_FRACTION_SPEED,
				"easeType", "easeOutSine"
			));

			curFractionIndex = CreateCurrentFraction(curFractionIndex - 1, pos: 0);

			iTween.MoveTo(curFraction,  iTween.Hash(
				"position", fractionRoot.position,
				"time", CHANGE_FRACTION_SPEED,
				"easeType", "easeOutSine"
			));

			// Clearing prevFraction after the slide ends releases the lock taken above.
			Invoke("RemovePrevFractionObject", CHANGE_FRACTION_SPEED);
		}

		public void OnPressedNext()
		{
			if((prevFraction != null))
			{
				return;
			}

			prevFraction = curFraction;
			iTween.MoveTo(prevFraction,  iTween.Hash(
				"position", prevNextFractionPoints[0].position,
				"time", CHANGE_FRACTION_SPEED,
				"easeType", "easeOutSine"
			));

			curFractionIndex = CreateCurrentFraction(curFractionIndex + 1, pos: 2);

			iTween.MoveTo(curFraction,  iTween.Hash(
				"position", fractionRoot.position,
				"time", CHANGE_FRACTION_SPEED,
				"easeType", "easeOutSine"
			));

			Invoke("RemovePrevFractionObject", CHANGE_FRACTION_SPEED);
		}

		void BuyedUpdate()
		{
			for(int i = 0; i < fractionsData.Length; i++)
			{
				bool state = fractionsData[i].Enable;

				if(fractionsData[i].ForBuy)
				{
					// An absent BuyToken key reads as 0, so an unbought faction is disabled;
					// factions not for sale keep their serialized Enable.
					state = (PlayerPrefs.GetInt(fractionsData[i].BuyToken) != 0) ? true : false;
				}

				fractionsData[i].Enable = state;
			}
		}

		void MoveCurrentFractionToCenter()
		{
			iTween.MoveTo(curFraction,  iTween.Hash(
				"position", fractionRoot.position,
				"time", CHANGE_FRACTION_SPEED,
				"easeType", "easeOutSine"
			));
		}

		int CreateCurrentFraction(int curFractionIndex, int pos)
		{
			// Wraps by one step only: with 4 entries, -1 becomes 3 and 4 becomes 0.
			if (curFractionIndex >= fractionsData.Length)
			{
				curFractionIndex = 0;
			}
			else if( curFractionIndex < 0)
			{
				curFractionIndex = fractionsData.Length - 1;
			}

			string fractAlias = fractionsData[curFractionIndex].Alias;

			// The alias is stored even for a disabled faction; such factions are held back only
			// through the two buttons below.
			if(fractAlias != string.Empty)
			{
				playerData.CurrentFractionAlias = fractionsData[curFractionIndex].Alias;
			}

			curFraction = CommonHelper.Instantiate(fractionRoot, fractionPrefab);
			curFraction.SetActive(true);
			curFraction.GetComponent<FractionView>().Setup(fractionsData[curFractionIndex]);
            // A swipe right (sign 1) shows the previous faction, a swipe left (-1) the next one,
            // and a short drag slides the view back to the centre.
            curFraction.GetComponent<FractionView>().OnSwap += (int sign) => {

                if (sign == 1)
                {
                    OnPressedPrev();
                }
                else if (sign == -1)
                {
                    OnPressedNext();
                }
                else
                {
                    MoveCurrentFractionToCenter();
                }
            };

            bool enabled = fractionsData[curFractionIndex].Enable;

			manageCurrentFraction.interactable = enabled;
			buttonRedPlay.interactable = enabled;

			// pos 0 starts the new view at the first side point and pos 2 at the second, opposite
			// the side the old view leaves toward; pos 1 places it at the centre.
			if(pos == 0)
			{
				curFraction.transform.position = prevNextFractionPoints[0].position;
			}
			else if(pos == 2)
			{
				curFraction.transform.position = prevNextFractionPoints[1].position;
			}
			else
			{
				curFraction.transform.position = fractionRoot.position;
			}

			return curFractionIndex;
		}

		void RemovePrevFractionObject()
		{
			if(prevFraction != null)
			{
				DestroyObject(prevFraction);

				prevFraction = null;
			}
		}
	}
}
