/*
 * Plays the lobby shop's bag-opening sequence as a chain of timed iTween animations and
 * coroutines. TakeNowOpenBug slides six UI blocks off screen, recording their start positions in
 * initPositions, and starts _DroppingBag. _DroppingBag drops a cloned bag and opens the first
 * jetton. Each jetton lowers bagJettonsCounter and flies a coin to the centre, then shows
 * fullScreenButton. OnPressedToCoin sends that coin away and opens the next one while the counter
 * is above zero; otherwise _ReturnAllStuffToBack slides the blocks back, destroys the clones and
 * refills the counter. OnEnable and OnDisable keep topPanelFirstLine drawn last while the shop is
 * enabled.
 */
using Adic;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Common.Data;
using Scripts.Common;
using Scripts.Common.Helpers;

namespace Scripts.Scenes.Lobby
{
	public class ShopController : MonoBehaviour
	{
		/// <summary>
		/// Number of jettons in one bag; the counter starts here and is reset to it once the bag
		/// has been put away.
		/// </summary>
		private const int MAX_JETTONS = 5;

		[Inject]
		IGameData gameData;

		[SerializeField] private Transform topPanelFirstLine;
		[SerializeField] private Transform buyCoinsButtonsBlock;
		[SerializeField] private Transform[] reputationButtons;
		[SerializeField] private Transform topBlock;
		[SerializeField] private Transform rightDescBlock;
		[SerializeField] private Transform appearTextBlock;
		[SerializeField] private Transform buttonForDownscale;
		/// <summary>
		/// Copy of buttonForDownscale that shrinks to zero while the original stays hidden;
		/// destroyed in _ReturnAllStuffToBack.
		/// </summary>
		GameObject btnClone;

		[SerializeField] private Transform bagRoot;
		/// <summary>
		/// _DroppingBag fills these four from a fresh clone of bagRoot, and _ReturnAllStuffToBack
		/// destroys that clone.
		/// </summary>
		GameObject bagClone;
		Transform bagImage;
		Animator bagAnimator;
		GameObject lightsRoot;
		[SerializeField] private Transform bagImageFront;
		/// <summary>
		/// Recorded in OnEnable and written back after the return slide has moved bagImageFront
		/// down by 5 units.
		/// </summary>
		Vector3 bagImageFrontStartPos;

		[SerializeField] private Transform flyOutCoinPoint;
		[SerializeField] private GameObject bagCoinPrefab;
		[SerializeField] private Transform rootForNewCoin;
		[SerializeField] private ParticleSystem newCoinParticles;
		[SerializeField] private Transform flyBagCoinFromPos;
		[SerializeField] private Transform flyBagCenterPos;
		[SerializeField] private Transform[] bagCoinPoints;
		[SerializeField] private Texture2D[] bagCoinBacks;
		[SerializeField] private Text bagJettonsCounterText;
		/// <summary>
		/// The coin currently on screen; _TakeCoin animates and destroys whichever coin _OpenJetton
		/// stored here last.
		/// </summary>
		GameObject newFlyCoin;

		private int bagJettonsCounter = MAX_JETTONS;
		[SerializeField] private GameObject fullScreenButton;

		private int topPanelFirstLineSiblingIndex;
		/// <summary>
		/// Order matters: 0 buyCoinsButtonsBlock, 1 and 2 the two reputation buttons, 3 topBlock, 4
		/// rightDescBlock, 5 appearTextBlock, and _ReturnAllStuffToBack reads them back by these
		/// indices.
		/// </summary>
		private List<Vector3> initPositions = new List<Vector3>();

		/// <summary>
		/// Each block's position is stored before its tween starts, then it moves 8 world units
		/// outward over 1.5 s; for example, a buyCoinsButtonsBlock at y 2 goes to y -6 and later
		/// returns to 2.
		/// </summary>
		public void TakeNowOpenBug()
		{
			initPositions.Add (this.buyCoinsButtonsBlock.position);
			Vector3 toMove = this.buyCoinsButtonsBlock.position + new Vector3 (0f, -8f, 0f);
			iTween.MoveTo (this.buyCoinsButtonsBlock.gameObject, iTween.Hash ("position", toMove, "time", 1.5f));

			initPositions.Add (this.reputationButtons [0].position);
			toMove = this.reputationButtons [0].position + new Vector3 (-8f, 0f, 0f);
			iTween.MoveTo (this.reputationButtons [0].gameObject, iTween.Hash ("position", toMove, "time", 1.5f));

			initPositions.Add (this.reputationButtons [1].position);
			toMove = this.reputationButtons [1].position + new Vector3 (8f, 0f, 0f);
			iTween.MoveTo (this.reputationButtons [1].gameObject, iTween.Hash ("position", toMove, "time", 1.5f));

			initPositions.Add (this.topBlock.position);
			toMove = this.topBlock.position + new Vector3 (0f, 8f, 0f);
			iTween.MoveTo (this.topBlock.gameObject, iTween.Hash ("position", toMove, "time", 1.5f));

			initPositions.Add (this.rightDescBlock.position);
			toMove = this.rightDescBlock.position + new Vector3 (8f, 0f, 0f);
			iTween.MoveTo (this.rightDescBlock.gameObject, iTween.Hash ("position", toMove, "time", 1.5f));

			initPositions.Add (this.appearTextBlock.position);
			toMove = this.appearTextBlock.position + new Vector3 (-8f, 0f, 0f);
			iTween.MoveTo (this.appearTextBlock.gameObject, iTween.Hash ("position", toMove, "time", 1.5f));

			// The clone sits under the button's grandparent and the original is hidden, so only
			// the clone's scale reaches zero; the original is shown again unchanged on return.
			btnClone = CommonHelper.Instantiate (buttonForDownscale.parent.parent, buttonForDownscale.gameObject, true, true, true);
			buttonForDownscale.gameObject.SetActive (false);
			iTween.ScaleTo (btnClone.gameObject, iTween.Hash ("scale", Vector3.zero, "time", 0.25f, "easeType", "linear"));

			StartCoroutine (_DroppingBag ());
		}

		/// <summary>
		/// Timeline: grow to full scale and nudge 0.2 right over 0.5 s, then fall 5 units in 0.3 s
		/// while squashing to 0.75 height. At 0.2 s it bounces up to 1.2 height, after 0.9 s the
		/// lights, front image and counter appear, and after 1 s more the first jetton opens.
		/// </summary>
		private IEnumerator _DroppingBag()
		{
			// The original bag stays hidden while its clone animates, so the original transform is
			// never moved; it is reactivated on return.
			bagRoot.gameObject.SetActive (false);

			bagClone = CommonHelper.Instantiate (bagRoot.parent.parent, bagRoot.gameObject, true, true, true);
			bagClone.SetActive (true);
			bagImage = bagClone.GetComponentInChildren<Image> ().transform;
			bagAnimator = bagImage.gameObject.GetComponent<Animator> ();
			lightsRoot = bagClone.transform.Find ("lightsRoot").gameObject;
			bagAnimator.SetInteger ("state", 1);

			iTween.ScaleTo (bagImage.gameObject, iTween.Hash ("scale", new Vector3 (1f, 1f, 1f), "time", 0.5f, "easeType", "linear"));
			Vector3 toMove = bagClone.transform.position + new Vector3 (0.2f, 0f, 0f);
			iTween.MoveTo (bagClone, iTween.Hash ("position", toMove, "time", 0.5f, "easeType", "linear"));

			yield return new WaitForSeconds (0.5f);
			toMove = bagClone.transform.position + new Vector3 (0f, -5f, 0f);
			iTween.MoveTo (bagClone, iTween.Hash ("position", toMove, "time", 0.3f, "easeType", "easeInCubic"));
			iTween.ScaleTo (bagImage.gameObject, iTween.Hash ("scale", new Vector3 (1f, 0.75f, 1f), "time", 0.5f, "easeType", "linear"));
			yield return new WaitForSeconds (0.2f);

			iTween.ScaleTo (bagImage.gameObject, iTween.Hash ("scale", new Vector3 (1f, 1.2f, 1f), "time", 0.75f, "easeType", "easeOutBounce"));
			yield return new WaitForSeconds (0.9f);
			lightsRoot.SetActive (true);
			bagImageFront.gameObject.SetActive (true);
			bagJettonsCounterText.text = string.Empty + bagJettonsCounter;
			yield return new WaitForSeconds (1f);
			OpenJetton ();
		}

		public void OpenJetton()
		{
			StartCoroutine (_OpenJetton ());
		}
		/// <summary>
		/// A zero counter ends at once. Otherwise the count drops before the coin appears, so the
		/// first coin of a full bag shows 4.
		/// </summary>
		private IEnumerator _OpenJetton()
		{
			if (bagJettonsCounter == 0)
				yield break;

			--bagJettonsCounter;
			bagJettonsCounterText.text = string.Empty + bagJettonsCounter;
			// The coin is created under the bag clone, then placed at flyBagCoinFromPos and
			// reparented to rootForNewCoin. It grows from 0.5 to 1.5 scale while it moves to the
			// centre over 0.5 s.
			newFlyCoin = CommonHelper.Instantiate (bagClone.transform, bagCoinPrefab, true, false, false);
			newFlyCoin.SetActive(true);
			newFlyCoin.transform.localScale = Vector3.one * 0.5f;
			newFlyCoin.transform.position = flyBagCoinFromPos.position;
			newFlyCoin.transform.SetParent(rootForNewCoin);
			newCoinParticles = newFlyCoin.GetComponentInChildren<ParticleSystem> ();
			// Every coin uses the first entry of bagCoinBacks, so that array needs at least one
			// texture.
			newFlyCoin.GetComponentInChildren<Image> ().sprite = CommonHelper.CreateSprite (bagCoinBacks [0]);
			Vector3 toPos = flyBagCenterPos.position;
			iTween.MoveTo(newFlyCoin, iTween.Hash("position", toPos, "time", 0.5f, "easeType", "linear"));
			iTween.ScaleTo(newFlyCoin, iTween.Hash("scale", Vector3.one * 1.5f, "time", 0.5f, "easeType", "linear"));
			yield return new WaitForSeconds (0.5f);
			// Shown only once the coin has arrived. Making it last sibling draws it above the
			// other children of its parent.
			fullScreenButton.SetActive(true);
			fullScreenButton.GetComponent<RectTransform>().SetAsLastSibling();
		}

		public void OnPressedToCoin()
		{
			// The button is hidden before the coroutine starts, so it cannot be pressed again
			// while this coin is leaving.
			fullScreenButton.SetActive(false);
			StartCoroutine (_TakeCoin ());
		}

		/// <summary>
		/// The coin turns 180 degrees on Y over 2 s; after 0.97 s it flies to flyOutCoinPoint,
		/// shrinks to zero and is destroyed 0.5 s later. The counter then decides between opening
		/// the next jetton and returning everything.
		/// </summary>
		private IEnumerator _TakeCoin()
		{
			Transform tr = newFlyCoin.transform;
			iTween.RotateTo(tr.gameObject, new Vector3(0f, 180f, 0f), 2f);
			yield return new WaitForSeconds (0.22f);

			yield return new WaitForSeconds (0.75f);
			iTween.MoveTo(tr.gameObject, flyOutCoinPoint.position, 0.5f);
			iTween.ScaleTo(tr.gameObject, Vector3.zero, 0.25f);
			// newCoinParticles was taken from this same coin in _OpenJetton.
			newCoinParticles.gameObject.SetActive (false);
			Destroy (tr.gameObject, 0.5f);
			if (bagJettonsCounter > 0)
			{
				OpenJetton ();
				yield break;
			}
			StartCoroutine (_ReturnAllStuffToBack ());
		}

		/// <summary>
		/// After 1 s the bag clone and the front image sink 5 units over 1 s, and 0.2 s later the
		/// six blocks slide back over 1 s. The originals are shown again, and after another second
		/// the state is reset so the next TakeNowOpenBug starts with a full bag.
		/// </summary>
		private IEnumerator _ReturnAllStuffToBack()
		{
			yield return new WaitForSeconds (1f);
			Vector3 toMove = bagClone.transform.position + new Vector3 (0f, -5f, 0f);
			iTween.MoveTo (bagClone, toMove, 1f);
			toMove = bagImageFront.position + new Vector3 (0f, -5f, 0f);
			iTween.MoveTo (bagImageFront.gameObject, toMove, 1f);
			yield return new WaitForSeconds (0.2f);
			toMove = initPositions [0];
			iTween.MoveTo (this.buyCoinsButtonsBlock.gameObject, iTween.Hash ("position", toMove, "time", 1f));
			toMove = initPositions [1];
			iTween.MoveTo (this.reputationButtons [0].gameObject, iTween.Hash ("position", toMove, "time", 1f));
			toMove = initPositions [2];
			iTween.MoveTo (this.reputationButtons [1].gameObject, iTween.Hash ("position", toMove, "time", 1f));
			toMove = initPositions [3];
			iTween.MoveTo (this.topBlock.gameObject, iTween.Hash ("position", toMove, "time", 1f));
			toMove = initPositions [4];
			iTween.MoveTo (this.rightDescBlock.gameObject, iTween.Hash ("position", toMove, "time", 1f));
			toMove = initPositions [5];
			iTween.MoveTo (this.appearTextBlock.gameObject, iTween.Hash ("position", toMove, "time", 1f));

			GameObject.DestroyObject (btnClone);
			btnClone = null;
			buttonForDownscale.gameObject.SetActive (true);
			bagRoot.gameObject.SetActive (true);
			yield return new WaitForSeconds (1f);
			// The sink tween is stopped before the position reset, so it cannot keep moving
			// bagImageFront after the reset.
			iTween.Stop (bagImageFront.gameObject);
			GameObject.DestroyObject (bagClone);
			bagClone = null;
			bagImageFront.gameObject.SetActive (false);
			bagImageFront.position = bagImageFrontStartPos;
			bagJettonsCounter = MAX_JETTONS;
		}

		private void OnEnable()
		{
			// Inject fills the gameData field. The front image, coin template and coin points are
			// hidden until the sequence needs them.
			this.Inject();

			fullScreenButton.SetActive (false);
			bagImageFrontStartPos = new Vector3 ();
			bagImageFrontStartPos.x = this.bagImageFront.position.x;
			bagImageFrontStartPos.y = this.bagImageFront.position.y;
			bagImageFrontStartPos.z = this.bagImageFront.position.z;
			bagImageFront.gameObject.SetActive (false);
			bagCoinPrefab.SetActive (false);
			foreach (Transform point in bagCoinPoints)
				point.gameObject.SetActive (false);

			// The index is saved so OnDisable can put topPanelFirstLine back; while the shop is
			// enabled it draws above its siblings.
			topPanelFirstLineSiblingIndex = topPanelFirstLine.GetSiblingIndex ();
			topPanelFirstLine.SetAsLastSibling ();
		}

		private void OnDisable()
		{
			topPanelFirstLine.SetSiblingIndex (topPanelFirstLineSiblingIndex);
		}
	}
}
