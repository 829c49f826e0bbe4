/*
 * Death effect that, when a fog plane was handed over, shrinks the plane to zero over 4 s and
 * destroys itself after 5 s.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    public class UnitDieEffectController : MonoBehaviour {
        public GameObject FOWPlane;

        void Start() {
            if (FOWPlane != null) {
                iTween.ScaleTo(FOWPlane, iTween.Hash("scale", Vector3.zero, "time", 4.0f, "easeType", "linear"));
            }

            Invoke("DestroyMe", 5.0f);
        }

        void DestroyMe() {
            DestroyObject(gameObject);
        }
    }
}
