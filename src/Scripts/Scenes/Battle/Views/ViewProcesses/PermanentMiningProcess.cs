/*
 * Watches a mining stack between updates. Each update shifts the current stack size and next
 * production time into the last values, then reads the new ones. When the production time changes
 * while the previous stack was non-empty, that previous stack counts as a finished block. The
 * block is shown at this object for the owner's visible entities.
 */
using System.Collections.Generic;
using Adic;
using Scripts.Common.Data;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views.ViewProcesses {
    public class PermanentMiningProcess : BaseViewProcess {
        [Inject] private IBattleViewFactory battleViewFactory;
        [Inject] private IPlayerData playerData;

        private int lastResStackSize;
        private long lastNextStackProdTime;

        private int curResStackSize;
        private long curNextStackProdTime;

        private void OnCompleteMiningBlock(int size) {
            if (entityView.Visible && entityView.Entity.ownerId == playerData.ArenaMeID) {
                battleViewFactory.ShowCreateMiningBlockInfo(transform.parent, transform.position,
                    0,
                    size);
            }
        }

        public override void UpdateProcess(long timestamp, Dictionary<string, object> prms) {
            base.UpdateProcess(timestamp, prms);
            lastResStackSize = curResStackSize;
            lastNextStackProdTime = curNextStackProdTime;

            curResStackSize = int.Parse(prms["resourceStackSize"].ToString());
            curNextStackProdTime = long.Parse(prms["nextStackProductionTime"].ToString());

            // For example, size 3 at time T1 and then size 0 at time T2 shows a block of 3; on the
            // first update the last size is 0, so nothing is shown.
            if (curNextStackProdTime != lastNextStackProdTime && lastResStackSize > 0) {
                OnCompleteMiningBlock(lastResStackSize);
            }
        }

        public override void UpdateInit(global::Core.Game.Network.Arena.ActorDto ent, Dictionary<string, object> prms) {
            base.UpdateInit(ent, prms);
            // Injection happens after the base init, so the injected fields are null until
            // UpdateInit has run.
            this.Inject();
        }
    }
}
