/*
 * An integer-keyed state machine on a game object: state N is the component at index N of states
 * (an empty slot is a state with no behaviour). Start enters state 0; SetState ends the running
 * state, reports the change and starts the new one with the arguments.
 */
using System;
using UnityEngine;

namespace Scripts.CoreUnity.PatternRealizations.StateMachine
{
    public class BaseStateMachine : MonoBehaviour, IStateMachine
    {
        [SerializeField]
        protected BaseStateMachineState[] states;

        private BaseStateMachineState current;

        public int State { get; private set; }

        public event Action<int, int> OnChangeState = (lastState, currentState) => { };

        protected virtual void Start()
        {
            SetState(0);
        }

        public void SetState(int state, params object[] args)
        {
            if (current != null)
            {
                current.OnEndState();
            }

            int lastState = State;
            State = state;
            current = states != null && state >= 0 && state < states.Length ? states[state] : null;
            OnChangeState(lastState, state);

            if (current != null)
            {
                current.OnStartState(this, args);
            }
        }
    }
}
