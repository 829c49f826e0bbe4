/*
 * Main-building view that keeps a ruin to show after destruction. On its first update it copies
 * its own object under the same parent and removes this component from the copy. It then attaches
 * the explosion-and-fire effect to the copy and hides it. On destroy, the copy is discarded if the
 * life view still reports life above zero; otherwise it is activated in place.
 */
using Core.Game.Network.Arena;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    public class BuildingMainView : BuildingView {
        [HideInInspector] public GameObject expAndFireEffect;

        private GameObject meCloneForDestroyView;

        public override void FirstUpdate(IPlayerData pd, ActorDto ent) {
            base.FirstUpdate(pd, ent);
            CloneMeWithLoosingFire();
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if (meCloneForDestroyView != null) {
                if (lifeView != null && lifeView.Life > 0) {
                    DestroyObject(meCloneForDestroyView);
                }
                else {
                    meCloneForDestroyView.SetActive(true);
                }
            }

            // The life view's object is destroyed here explicitly rather than left behind.
            if (lifeView != null) {
                DestroyObject(lifeView.gameObject);
            }
        }

        private void CloneMeWithLoosingFire() {
            // The copy is taken after base.FirstUpdate, so it reflects the fully set-up building.
            meCloneForDestroyView = transform.parent.Instantiate(gameObject, true, true, true);
            var bmv = meCloneForDestroyView.GetComponent<BuildingMainView>();
            if (bmv != null) {
                // The copy keeps the visuals but none of this view's logic.
                Destroy(bmv);
            }

            expAndFireEffect = battleViewFactory.AttachEntityAddition(meCloneForDestroyView.transform,
                BattleEntityAddition.ExplosionAndFireMainBuilding);

            meCloneForDestroyView.SetActive(false);
        }
    }
}
