/*
 * Scene-side view of one server actor: FirstUpdate takes the player data with the first ActorDto,
 * UpdateView takes each later ActorDto with its timestamp, and events report clicks and
 * destruction.
 */
using Core.Game.Network.Arena;
using Scripts.Common.Data;
using System;

namespace Scripts.Scenes.Battle.Views {
    public interface IEntityView {
        int Id { get; }
        long TypeId { get; }
        ActorDto Entity { get; }
        bool Visible { get; }
        bool My { get; }
        bool BuildingNow { get; }

        event Action<IEntityView, ActorDto> OnClick;
        event Action<IEntityView> OnDestroyMe;

        void FirstUpdate(IPlayerData pd, ActorDto servEntity);
        void UpdateView(long timestamp, ActorDto servEntity);
        void Select(bool flag);
    }
}
