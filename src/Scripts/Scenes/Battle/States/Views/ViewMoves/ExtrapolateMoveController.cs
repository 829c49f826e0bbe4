using UnityEngine;
using Core.Game.Network.Arena;

namespace Scripts.Scenes.Battle.States.Views.ViewMoves {
    /// <summary>
    /// Takes each server position and moves on from it by the last measured velocity until the
    /// next one arrives.
    /// </summary>
    public class ExtrapolateMoveController : BaseMoveController {
        private Vector3 dir;
        private float lastTime;

        Vector3 latestCorrectPos = Vector3.zero;
        Vector3 lastMovement = Vector3.zero;

        public override void UpdatePosition(long timestamp, Vector3 pos, Vector2Dto lookAt) {
            // Updates under 10 ms apart are ignored to avoid dividing by a near-zero interval.
            if (Time.time - lastTime < 0.01f) {
                return;
            }

            // Velocity is measured between client arrival times, not server timestamps.
            lastMovement = (pos - latestCorrectPos) / (Time.time - lastTime);
            lastTime = Time.time;
            latestCorrectPos = pos;
            transform.position = pos;
            dir = lastMovement;
        }

        void Update() {
            transform.position += lastMovement * Time.deltaTime;
        }

        protected override void Start() {
            latestCorrectPos = transform.position;
        }
    }
}
