/*
 * On Start, injects its dependencies, collapses the object to zero scale, then uses iTween over 3
 * s to grow it to ScaleFactor, with x stretched by a screen-ratio factor. ScaleFactor must be set
 * before Start runs. OnDestroy stops the object's tweens.
 */
using Adic;
using UnityEngine;
using Scripts.Common;
using Scripts.Common.Helpers;

namespace Scripts.Scenes.Battle
{
    public class FOWPlaneController : MonoBehaviour
    {
        [HideInInspector]
        public bool MyPlane;

        [Inject]
        private IBattleViewFactory battleViewFactory;

        [HideInInspector]
        public float ScaleFactor;

        void Start()
        {
            MonoInjectionExtension.Inject(this);
            transform.localScale = Vector3.zero;
            // The helper result is divided by 100, so a result of 150 gives k = 1.5.
            float k = (float)CommonHelper.GetValueFromScreenRatio(150, 120) / 100.0f;
            Vector3 targetScale = new Vector3(k, 1, 1) * ScaleFactor;
            iTween.ScaleTo(this.gameObject, iTween.Hash("scale", targetScale, "time", 3f));



        }


        void OnDestroy()
        {
            iTween.Stop(this.gameObject);
        }
    }
}
