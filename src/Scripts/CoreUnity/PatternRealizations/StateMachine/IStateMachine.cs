/*
 * An integer-keyed state machine: SetState switches state with optional arguments, and
 * OnChangeState reports the previous and current state.
 */
using System;

namespace Scripts.CoreUnity.PatternRealizations.StateMachine {
    public interface IStateMachine {
        int State { get; }
        void SetState(int state, params object[] args);
        event Action<int/*lastState*/, int/*currentState*/> OnChangeState;
    }
}
