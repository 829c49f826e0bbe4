/*
 * Extra objects that AttachEntityAddition can hang under an entity's Transform.
 */
namespace Scripts.Scenes.Battle {
    public enum BattleEntityAddition {
        ExplosionAndFireMainBuilding,
        FOWPlane,
        BuildingDirt,
        GUI,
        UnitDieEffect
    }
}
