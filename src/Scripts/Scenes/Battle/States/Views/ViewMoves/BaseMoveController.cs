/*
 * Empty virtual base for unit movement components: Init receives the animation root and the
 * side-inversion flag, and UpdatePosition receives each server position.
 */
using UnityEngine;
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle.States.Views.ViewMoves {
    public class BaseMoveController : MonoBehaviour {
        protected virtual void Start() {

        }

        public virtual void Init(Transform aniRoot, bool inverseForMe) {

        }

        public virtual void UpdatePosition(long timestamp, Vector3 pos, Vector2Dto lookAt) {

        }
    }
}
