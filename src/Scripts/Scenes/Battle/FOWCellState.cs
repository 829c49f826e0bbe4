/*
 * Visibility of a fog cell, which rises with how much is shown; Unknown at -1 sits below all the
 * others.
 */
namespace Scripts.Scenes.Battle {
    public enum FOWCellState {
        Unknown = -1,
        DontShow = 0,
        ShowOnlyEnemyBuildings = 1,
        ShowAll = 2
    }
}
