/*
 * Offer hint popup whose behaviour all comes from OfferHintPopupBase.
 */
namespace Scripts.Scenes.Lobby
{
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using Core.Format;
    using Core.Helpers;
    using Adic;
    using Common.Helpers;

    public class OfferHintPopup : OfferHintPopupBase
    {
        
    }
}
