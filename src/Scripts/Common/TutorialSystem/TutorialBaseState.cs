using Adic;
using Core.Game.Network;
using Core.Game.Network.Arena.Handlers;
using Core.Game.Network.Meta.Handlers;
using Core.Game.Network.Meta.Requests;
using Scripts.Common.Data;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using UnityEngine.SceneManagement;

namespace Scripts.Common.TutorialSystem
{
    /// <summary>
    /// A tutorial state that can start one of the server's scripted tutorial battles.
    /// </summary>
    public class TutorialBaseState : BaseStateMachineState
    {
        [Inject("MetaServer")]
        protected INetworkManager metaNetworkManager;

        [Inject]
        private IServerConnectionWrapper serverConnectionWrapper;

        [Inject]
        private IPlayerData playerData;

        [Inject]
        private IGameData gameData;

        /// <summary>
        /// Gets a ticket for the phase's battle, joins its arena, then moves to the next state
        /// (which waits for the battle scene) and loads the battle scene.
        /// </summary>
        protected void StartTutorialBattle(string phase)
        {
            metaNetworkManager.Send<CreateTutorialTicketRequestPayload, CreateTutorialTicketResponsePayload>(new CreateTutorialTicketRequest(phase),
                (session, millis, payload) =>
                {
                    serverConnectionWrapper.OnConnectToArenaHandler += OnConnectToArenaHandler;
                    serverConnectionWrapper.ConnectToArena(payload.token);
                });
        }

        private void OnConnectToArenaHandler(string session, GetArenaInfoResponsePayload payload)
        {
            serverConnectionWrapper.OnConnectToArenaHandler -= OnConnectToArenaHandler;
            playerData.SetupArena(session, payload, gameData);
            ToNextState();
            SceneManager.LoadScene("battle");
        }
    }
}
