/*
 * Sends a remove-ticket request to the meta server and then tells the preloader that no arena is
 * active. OnStartState takes the PreloaderController from its first argument and starts a
 * coroutine. The coroutine waits each frame for the reply callback, then passes a locally built
 * arena response with the not-active status to that preloader.
 */
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using Scripts.Scenes.Preloader;
using System.Collections;

namespace Scripts.Common.TutorialSystem
{
    public class State07_RemoveCurrentBattle : TutorialBaseState
    {
        private PreloaderController preloaderContr;

        public State07_RemoveCurrentBattle()
        {
        }

        public override void OnStartState(CoreUnity.PatternRealizations.StateMachine.IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            if(args != null && args.Length > 0)
            {
                // Only the first argument is read, and it must be a PreloaderController; the
                // coroutine calls into it once the reply arrives.
                preloaderContr = (PreloaderController)args[0];
            }

            StartCoroutine(_RemoveCurrentBattle());
        }

        public override void OnEndState()
        {
            base.OnEndState();
        }

        private IEnumerator _RemoveCurrentBattle()
        {
            bool removeAlready = false;
            metaNetworkManager.Send<global::Core.Game.Network.Common.EmptyRequestPayload, global::Core.Game.Network.Meta.Requests.RemoveTicketRequestPayload>(new global::Core.Game.Network.Meta.Requests.RemoveTicketRequest(),
                (session, millis, payload) =>
                {
                    // The reply's contents are not read; any callback ends the wait.
                    removeAlready = true;
                }
            );

            while (!removeAlready)
            {
                yield return null;
            }

            // The response is built here, not received, so the preloader handles it as an arena
            // status of not active.
            global::Core.Game.Network.Meta.Handlers.GetCurrentArenaResponsePayload pl = new global::Core.Game.Network.Meta.Handlers.GetCurrentArenaResponsePayload();
            pl.status = Constants.ARENA_STATUS_NOT_ACTIVE;
            preloaderContr.OnGetCurArenaResponse(pl);
        }
    }
}
