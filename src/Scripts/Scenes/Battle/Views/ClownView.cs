/*
 * Clown unit view that can launch its clown out of the cannon that produced it. When a process
 * initializes, it takes the animator from that process and looks up the producing building by
 * producedFromId. A CANNON_BUILDING producer sets animator state 0, plays the cannon's burst and
 * seeds the move controller. A coroutine then flies the clown from the building to its server
 * position over 0.5 s, and server updates are ignored while it runs. Any other known producer sets
 * state -1.
 */
using System.Collections;
using System.Linq;
using Scripts.Common;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using Core.Game.Network.Arena;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    public class ClownView : UnitView {
        private const float CLOWN_FLYOUT_TIME = .5f;
        private const float CLOWN_FLY_ALTITUDE = 1f;


        private bool skipUpdateView;
        private Animator ani;

        public override void UpdateView(long timestamp, ActorDto ent) {
            // True only while the launch coroutine runs, so server positions do not fight the
            // flight path.
            if (skipUpdateView) {
                return;
            }

            base.UpdateView(timestamp, ent);
        }

        /// <summary>
        /// Moves in the plane from start to target while the animated child follows an arc, with z
        /// = -sin(normT * pi), which is -1 at half time and 0 at both ends.
        /// </summary>
        private IEnumerator _FlyFromCannon(Vector2 fromPos, Vector2 toPos, float time) {
            skipUpdateView = true;
            float t = 0;
            while (t < time) {
                t += Time.deltaTime;
                float normT = t / time;
                // On the last frame normT can exceed 1; Lerp clamps it to the target.
                var pos = Vector2.Lerp(fromPos, toPos, normT);
                transform.position = new Vector3(pos.x, pos.y, transform.position.z);
                var aniPos = ani.transform.localPosition;

                float z = -Mathf.Sin(normT * Mathf.PI) * CLOWN_FLY_ALTITUDE;
                ani.transform.localPosition = new Vector3(aniPos.x, aniPos.y, z);

                yield return null;
            }

            // Resets the arc offset, because the loop can end with z slightly off 0.
            ani.transform.localPosition = Vector3.zero;
            skipUpdateView = false;
        }

        public override void FirstUpdate(IPlayerData pd, ActorDto ent) {
            base.FirstUpdate(pd, ent);
            // Both branches reduce to ownership, so the collider is mirrored for every foreign
            // clown, whichever side is inverted.
            bool inv =
                (pd.InverseForMe && ent.ownerId != pd.ArenaMeID) ||
                (!pd.InverseForMe && ent.ownerId != pd.ArenaMeID);

            if (inv) {
                var sphere = gameObject.GetComponent<SphereCollider>();
                if (sphere != null) {
                    sphere.center = new Vector3(sphere.center.x, -sphere.center.y, sphere.center.z);
                }
            }
        }

        protected override void OnInitProcess(IViewProcess process) {
            var ent = entity;
            // Expects the process to be a UnitBasicLogicProcess so the animator can be read from
            // it.
            ani = (process as UnitBasicLogicProcess).Ani;

            if (ent.typeId == Constants.ENTITY_TYPE_ID_UNIT_CLOWN) {
                TestFlyFromCannon(ent, ani);
            }
        }

        private bool TestFlyFromCannon(ActorDto ent, Animator ani) {
            // A missing producer id becomes 0.
            long id = ent.producedFromId ?? 0;
            var buildings = FindObjectsOfType<BuildingView>();
            // Searches every BuildingView in the scene and takes the first one with a matching id.
            var building = buildings.Where(b => b.Id == id).FirstOrDefault();

            if (building != null) {
                bool b = false;
                var itemData = gameData.FindItem(building.TypeId);
                if (itemData != null) {
                    b = (itemData.SubType == "CANNON_BUILDING");
                    int state = b ? 0 : -1;
                    ani.SetInteger("state", state);
                }

                if (b) {
                    // A CANNON_BUILDING producer is handled as a ClownCannonView.
                    var clownCannonView = building as ClownCannonView;
                    clownCannonView.PlayBoom();
                    // Feeds the same state twice, at timestamps 0 and 1, before the coroutine sets
                    // skipUpdateView and blocks further updates.
                    UpdateView(0, ent);
                    UpdateView(1, ent);

                    Vector2 posFrom = building.transform.position;
                    // The flight ends at the clown's server position converted to client space.
                    Vector2 posTo = CommonHelper.PositionServerToClient(Camera.main, ent.x, ent.y, pd.InverseForMe);

                    float time = CLOWN_FLYOUT_TIME;
                    StartCoroutine(_FlyFromCannon(posFrom, posTo, time));
                }

                // Returns true only when the launch was started.
                return b;
            }

            return false;
        }
    }
}
