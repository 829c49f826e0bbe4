/*
 * Cannon variant of the unit-making process that also parses buildingId from the init parameters;
 * updates go straight to the base.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Scenes.Battle.Views.ViewProcesses {
    public class MakingUnitCannonProcess : UnitMakingProcess {
        [SerializeField] private long buildingId;

        public override void UpdateInit(global::Core.Game.Network.Arena.ActorDto ent, Dictionary<string, object> prms) {
            base.UpdateInit(ent, prms);

            // long.Parse throws if the value is not a whole number.
            buildingId = long.Parse(prms["buildingId"].ToString());
        }

        public override void UpdateProcess(long timestamp, Dictionary<string, object> prms) {
            base.UpdateProcess(timestamp, prms);
        }
    }
}
