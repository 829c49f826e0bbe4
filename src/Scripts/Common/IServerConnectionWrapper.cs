using System;
using Core.Game.Network.Arena.Handlers;
using Core.Game.Network.Meta.Handlers;

namespace Scripts.Common
{
    /// <summary>
    /// Signs in to the meta server and loads the player's data (Init), and joins an arena with a
    /// ticket token (ConnectToArena); each reports through its event.
    /// </summary>
    public interface IServerConnectionWrapper
    {
        event Action<bool, string, GetCurrentArenaResponsePayload> OnInitHandler;
        event Action<string, GetArenaInfoResponsePayload> OnConnectToArenaHandler;
        string ArenaToken { get; set; }
        void Init(string userId);
        void ConnectToArena(string token);
    }
}
