/*
 * Entering the state starts a coroutine that waits 2 seconds and then switches the state machine
 * to PlayingBattle; no other work is done.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using System.Collections.Generic;
using System.Collections;
using Scripts.Common.Data;

namespace Scripts.Scenes.Battle.States
{
    public class ConnectingState : BaseStateMachineState
    {
        #region IState

        public override void OnStartState(IStateMachine stateMachine, params object[] args)
        {
            base.OnStartState(stateMachine, args);

            StartCoroutine(_ConnectingEmulate());
        }

        public override void OnEndState()
        {
            base.OnEndState();
        }
        #endregion

        IEnumerator _ConnectingEmulate()
        {
            // WaitForSeconds counts scaled time, so a changed Time.timeScale stretches or shortens
            // this wait.
            yield return new WaitForSeconds(2);
            stateMachine.SetState(GeneralStates.PlayingBattle);
        }
    }
}
