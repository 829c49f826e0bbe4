/*
 * Adds debug data to an entity view, and the bool reports the outcome.
 */
using Scripts.Scenes.Battle.Views;

namespace Scripts.Debugs {
    public interface IDebugFactory {
        bool AddDebugData(IEntityView view);
    }
}
