/*
 * A tutorial state that, when entered, runs the base state start and then starts the tutorial
 * battle for "phase_1" through the inherited StartTutorialBattle.
 */
using Core.Game.Network;
using Scripts.Common.Data;
using UnityEngine;
using Adic;

namespace Scripts.Common.TutorialSystem
{
    public class State01_StartBattleWithBot1 : TutorialBaseState
    {
        [Adic.Inject]
        private IGameData gameData;

        [Adic.Inject]
        private IPlayerData playerData;

        [InjectAttribute("MetaServer")]
        private INetworkManager metaServer;

        [InjectAttribute("ArenaServer")]
        private INetworkManager arenaServer;

        public override void OnStartState(Scripts.CoreUnity.PatternRealizations.StateMachine.IStateMachine stateMachine, params object[] args)
		{
            base.OnStartState(stateMachine, args);
            this.StartTutorialBattle("phase_1");
        }
    }
}
