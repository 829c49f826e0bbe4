/*
 * A draggable faction card. Setup fills it from a FractionData. Dragging moves it sideways with
 * the pointer, and on release it raises OnSwap with -1, 1 or 0 depending on how far from its
 * parent's origin it ended.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using Scripts.Core.Common;
using Scripts.Core.Localizations;

namespace Scripts.Scenes.Lobby
{
    using UnityEngine.UI;

    public class FractionView : MonoBehaviour, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        Image img;

        [SerializeField]
        Text title;

        [SerializeField]
        Text titleComingSoon;

        Vector3 startPos;

        public event Action<int> OnSwap = delegate { };

        public void OnDrag(PointerEventData ev)
        {
            Vector3 wp = ev.enterEventCamera.ScreenToWorldPoint(ev.position);
            // Keeps the card's height and depth from where it stood at Start, so only x follows
            // the pointer.
            wp.z = this.startPos.z;
            wp.y = this.startPos.y;
            transform.position = wp;
        }

        public void OnEndDrag(PointerEventData ev)
        {
            Debug.Log("FractionView->OnEndDrag-> localPos - " + transform.localPosition);

            // Ending more than 100 local units left or right of centre counts as a swipe; anything
            // closer reports 0 so the listener can recentre the card.
            if(transform.localPosition.x < -100f)
            {
                OnSwap(-1);
            }
            else if(transform.localPosition.x > 100f)
            {
                OnSwap(1);
            }
            else
            {
                OnSwap(0);
            }
        }

        public void Setup(FractionData fData)
        {
            img.sprite = (fData.Enable) ? fData.IconColor : fData.IconBW;
            img.SetNativeSize();

            img.transform.localScale = Vector3.one * fData.Scale;

            // "Coming soon" is shown only for disabled factions that are not for sale.
            titleComingSoon.gameObject.SetActive(!fData.Enable && !fData.ForBuy);
            title.gameObject.SetActive(fData.Enable);
            title.text = LocalizationManager.instance.GetText(fData.Title);
        }

        void Start()
        {
            startPos = transform.position;
        }
    }
}
