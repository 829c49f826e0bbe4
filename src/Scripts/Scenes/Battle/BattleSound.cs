/*
 * Sounds that the battle view factory can play through PlaySound.
 */
namespace Scripts.Scenes.Battle {
    public enum BattleSound {
        ConstructionComplete,
        Click,
    }
}
