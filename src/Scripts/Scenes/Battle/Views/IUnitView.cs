/*
 * Life value and ItemData setup for a unit view.
 */
using Scripts.Common.Data;

namespace Scripts.Scenes.Battle.Views {
    public interface IUnitView {
        int Life { get; }
        void Setup(ItemData u);
    }
}
