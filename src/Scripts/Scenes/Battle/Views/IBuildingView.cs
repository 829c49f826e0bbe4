/*
 * Life value and ItemData setup for a building view.
 */
using Core.Game.Network.Arena;
using Scripts.Common.Data;

namespace Scripts.Scenes.Battle.Views {
    public interface IBuildingView {  
        int Life { get; }      
        void Setup(ItemData b);
    }
}
