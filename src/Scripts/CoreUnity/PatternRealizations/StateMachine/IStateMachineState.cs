/*
 * Hooks for one state: OnStartState receives the machine and the arguments, and OnEndState closes
 * the state.
 */
namespace Scripts.CoreUnity.PatternRealizations.StateMachine {
    public interface IStateMachineState {
        void OnStartState(IStateMachine stateMachine, params object[] args);
        void OnEndState();
    }
}
