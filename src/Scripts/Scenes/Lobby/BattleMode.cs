/*
 * Kinds of battle offered in the lobby: online, local and training.
 */
namespace Scripts.Scenes.Lobby {
    public enum BattleMode {
        PVP,
        Coop,
        LocalPVP,
        LocalCoop,
        Training
    }
}
