/*
 * Phases of the battle scene: initializing, playing, then showing results.
 */
namespace Scripts.Scenes.Battle {
    public enum GameStates {
        Init,
        Game,
        ShowResults
    }
}
