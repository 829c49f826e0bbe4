/*
 * Builds what the battle scene shows from server and catalogue data. Entity views come from
 * ActorDto, buttons from ItemData or from actors, and selection, lights, animations, additions and
 * processes are created as Unity objects under a given Transform. GetEntityData looks up a type's
 * catalogue data by typeId, which CreateEntityObject also takes.
 */
using Core.Game.Network.Arena;
using Scripts.Scenes.Battle.Views;
using Scripts.Scenes.Battle.Views.ViewProcesses;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Common.Data;

namespace Scripts.Scenes.Battle {
    public interface IBattleViewFactory {
        EntityData GetEntityData(long typeId);
        IEntityView CreateEntityView(ActorDto ent);
        GameObject CreateEntityObject(long typeId, Transform root = null);
        Button CreateEntityButton(ItemData itemData);
        Button CreateUpgradeButton(ActorDto actor);
        GameObject CreateCellLight(Transform tr);
        GameObject CreateMakingAnimation(Transform tr, string processType);
        GameObject AttachSelectedObject(Transform tr);
        PreBuildingModeController AttachPreBuildingMode(GameObject preBuildingObject);
        GameObject AttachEntityAddition(Transform forEntity, BattleEntityAddition entAddition);
        void PlaySound(BattleSound bSound);
        void ShowCreateMiningBlockInfo(Transform tr, Vector3 pos, int resIndex, int resSize);
        /// <summary>
        /// prStates is a string-keyed map of the same kind that IViewProcess later takes in
        /// UpdateInit and UpdateProcess.
        /// </summary>
        IViewProcess AttachProcess(
            GameObject entityView,
            string processId,
            Dictionary<string, object> prStates);
    }
}
