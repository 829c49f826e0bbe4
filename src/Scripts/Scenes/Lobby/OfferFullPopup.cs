/*
 * Full offer popup that destroys itself when close is pressed, taking its purchase flow from
 * OfferFullPopupBase.
 */
namespace Scripts.Scenes.Lobby
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using Core.IAPWrapper;
    using Adic;
    using Core.Helpers;
    using Core.Format;

    public class OfferFullPopup : OfferFullPopupBase
    {
        public void OnPressedClose()
        {
            DestroyObject(this.gameObject);
        }
    }
}
