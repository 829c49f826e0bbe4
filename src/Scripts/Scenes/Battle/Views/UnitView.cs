/*
 * Unit view that drives its position through a CubicInterpolateMoveController. FirstUpdate places
 * the unit at its server position converted to client space and adds the controller. Every later
 * UpdateView passes the converted position and lookAt to that controller. Own units get a
 * fog-of-war plane at 0.7 scale, and foreign units lose their sound component. A hidden death
 * effect is prepared up front and released on destroy, outliving the unit.
 */
using Core.Game.Network.Arena;
using Scripts.Common.Data;
using Scripts.Common.Helpers;
using Scripts.Core.SfxHelper;
using Scripts.Scenes.Battle.GameFieldData;
using Scripts.Scenes.Battle.States.Views.ViewMoves;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    public class UnitView : BaseEntityView {
        [SerializeField] private Transform aniRoot;

        private BaseMoveController moveController;

        private GameObject unitDieEffect;

        public override void UpdateView(long timestamp, ActorDto ent) {
            Vector3 pos = CommonHelper.PositionServerToClient(Camera.main, ent.x, ent.y, pd.InverseForMe);

            // moveController exists only after FirstUpdate, so FirstUpdate must run before any
            // UpdateView.
            moveController.UpdatePosition(timestamp, pos, ent.lookAt);
            base.UpdateView(timestamp, ent);
        }

        protected override void SetVisible(bool flag) {
            base.SetVisible(flag);
            aniRoot.gameObject.SetActive(flag);
        }

        public override void FirstUpdate(IPlayerData pd, ActorDto ent) {
            base.FirstUpdate(pd, ent);

            transform.position =
                CommonHelper.PositionServerToClient(Camera.main, ent.x, ent.y, pd.InverseForMe);

            // Added after the transform is placed, so its Start seeds the buffer with the correct
            // position.
            moveController = gameObject.AddComponent<CubicInterpolateMoveController>();
            moveController.Init(aniRoot, pd.InverseForMe);

            if (My) {
                fowPlane = battleViewFactory.AttachEntityAddition(transform, BattleEntityAddition.FOWPlane);
            }
            else {
                Destroy(GetComponent<SoundWrapper>());
            }

            if (fowPlane != null) {
                fowPlane.GetComponent<FOWPlaneController>().MyPlane = My;
                fowPlane.GetComponent<FOWPlaneController>().ScaleFactor = 0.7f;
            }

            unitDieEffect = battleViewFactory.AttachEntityAddition(transform, BattleEntityAddition.UnitDieEffect);
            // Kept hidden until the unit is destroyed.
            unitDieEffect.SetActive(false);
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if (unitDieEffect != null) {
                if (fowPlane != null) {
                    // The fog plane is moved under the effect so it survives this object's
                    // destruction, and enabling the controller starts its shrink-and-destroy
                    // sequence.
                    fowPlane.transform.SetParent(unitDieEffect.transform);
                    unitDieEffect.GetComponent<UnitDieEffectController>().FOWPlane = fowPlane;
                    unitDieEffect.GetComponent<UnitDieEffectController>().enabled = true;
                }

                // Reparented to the unit's parent so it is not destroyed together with the unit.
                unitDieEffect.transform.SetParent(transform.parent);
                unitDieEffect.SetActive(true);
            }
        }
    }
}
