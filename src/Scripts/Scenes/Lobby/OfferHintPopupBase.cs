/*
 * Small offer hint that shows a countdown restarting every 24 hours. The countdown's start time is
 * stored in PlayerPrefs so it survives restarts. Start works out the remaining seconds, and
 * OnTimer then ticks once a second, passing the countdown to the full popup if one is open.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Common;
using Scripts.Common.Helpers;
using Scripts.Core.Format;
using Scripts.Core.Helpers;
using Adic;

namespace Scripts.Scenes.Lobby
{

    public class OfferHintPopupBase : MonoBehaviour
    {
        [SerializeField]
        protected OfferFullPopup myFullPopupPrefab;

        [SerializeField]
        protected Text countDownTimer;
        [SerializeField]
        protected Image countDownTimerCircle;

        /// <summary>
        /// Full popup opened from this hint, updated on each tick while it exists.
        /// </summary>
        OfferFullPopupBase meFullPopup;

        int timerCounter;

        public void OnPressedShowFullPopup()
        {
            int nowSeconds = PlayerPrefs.GetInt(Constants.OFFER_FRACTION_TIME_TOKEN_CIRCUS);
            // Creates the full popup under this hint's parent and centres it on the camera at z 0.
            GameObject popup = CommonHelper.Instantiate(this.transform.parent, this.myFullPopupPrefab.gameObject, true, true, true);
            meFullPopup = popup.GetComponent<OfferFullPopupBase>();
            Vector3 position = Camera.main.transform.position;
            position.z = 0;
            popup.transform.position = position;
            popup.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Remaining time is 86400 minus the seconds since the stored start; for example, a start
        /// stored 3600 s ago gives 82800. With no stored start, the current time is stored and the
        /// full 86400 is used.
        /// </summary>
        protected virtual void Start()
        {
            int diffTimer = 24 * 60 * 60;

            if (PlayerPrefs.HasKey(Constants.OFFER_FRACTION_TIME_TOKEN_CIRCUS))
            {
                int nowSeconds = DateTimeHelper.GetNowSeconds();
                int lastEnterSeconds = PlayerPrefs.GetInt(Constants.OFFER_FRACTION_TIME_TOKEN_CIRCUS);
                diffTimer = (24 * 60 * 60) - (nowSeconds - lastEnterSeconds);
            } else
            {
                int nowSeconds = DateTimeHelper.GetNowSeconds();
                PlayerPrefs.SetInt(Constants.OFFER_FRACTION_TIME_TOKEN_CIRCUS, nowSeconds);
            }

            timerCounter = diffTimer;
            // One tick runs at once, so the text is set before the first repeat one second later.
            this.OnTimer();
            this.InvokeRepeating("OnTimer", 1f, 1f);
        }

        private void OnTimer()
        {
            timerCounter = timerCounter - 1;
            this.countDownTimer.text = Converter.SecondsToTimeString(timerCounter);
            // The fill is the remaining share of a day; for example, 43200 seconds gives 0.5.
            this.countDownTimerCircle.fillAmount = timerCounter / (24 * 60 * 60f);

            if (meFullPopup != null)
            {
                meFullPopup.Setup(countDownTimerCircle, countDownTimer);
            }

            // At zero or below, which includes a start more than a day old, the count resets to
            // 86400 and the start time is stamped again.
            if (timerCounter <= 0)
            {
                timerCounter = 24 * 60 * 60;
                int nowSeconds = DateTimeHelper.GetNowSeconds();
                PlayerPrefs.SetInt(Constants.OFFER_FRACTION_TIME_TOKEN_CIRCUS, nowSeconds);
            }
        }

        protected virtual void OnDestroy()
        {
            this.CancelInvoke("OnTimer");
        }
    }
}
