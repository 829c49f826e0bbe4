/*
 * Shows construction progress for an entity. UpdateInit builds the animation for this process type
 * and finds its two images, stripping sounds for foreign entities. It takes the duration in
 * seconds from the startedAt and finishedAt milliseconds. Each fixed step advances a timer capped
 * at that duration, draining the circle and filling the bar. On destroy the animation is removed
 * and the owner hears the completion sound.
 */
using System.Collections.Generic;
using Adic;
using Scripts.Common.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Scenes.Battle.Views.ViewProcesses {
    public class UnderConstructionProcess : BaseViewProcess {
        [Inject] private IBattleViewFactory battleViewFactory;

        private GameObject makingObj;
        private Image makingImg;
        private Image makingImg2;

        private float timer;
        private float time;

        public override void UpdateInit(global::Core.Game.Network.Arena.ActorDto ent, Dictionary<string, object> prms) {
            base.UpdateInit(ent, prms);
            this.Inject();

            makingObj = battleViewFactory.CreateMakingAnimation(transform, Type);
            makingImg = makingObj.transform.Find("progressCircle").GetComponent<Image>();
            makingImg2 = makingObj.transform.Find("rootForLife/life_front").GetComponent<Image>();
            if (!My) {
                CommonHelper.DestroyAllSoundsFrom(makingObj);
            }

            string startedAt = prms["startedAt"].ToString();
            string finishedAt = prms["finishedAt"].ToString();
            ulong sa = ulong.Parse(startedAt);
            ulong fa = ulong.Parse(finishedAt);
            // For example, 10000 to 25000 ms gives 15 s.
            time = (float)(fa - sa) / 1000f;
            // Sets the images right away instead of waiting for the first physics step.
            FixedUpdate();
        }

        private void FixedUpdate() {
            if (makingImg == null) {
                return;
            }

            // Progress counts from when this component was initialized, not from startedAt.
            timer += Time.deltaTime;
            if (timer > time) {
                timer = time;
            }

            // After 6 of 15 s, the circle is at 0.6 and the bar at 0.4.
            makingImg.fillAmount = 1.0f - timer / time;
            makingImg2.fillAmount = timer / time;
            // The animation is hidden whenever the entity view is not visible.
            makingObj.SetActive(entityView.Visible);
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            DestroyObject(makingObj);
            makingObj = null;

            if (My) {
                battleViewFactory.PlaySound(BattleSound.ConstructionComplete);
            }
        }
    }
}
