/*
 * Base for one step of a state machine. The machine passes itself into OnStartState, which stores
 * it and calls Inject. ToNextState then moves to State + 1, so the order of the states' numbers
 * sets the order of the steps.
 */
using UnityEngine;

namespace Scripts.CoreUnity.PatternRealizations.StateMachine
{
  public class BaseStateMachineState :
    MonoBehaviour,
    IStateMachineState
  {
    [SerializeField]
    protected IStateMachine stateMachine;

    public virtual void OnStartState( IStateMachine stateMachine, params object[] args )
    {
      this.stateMachine = stateMachine;
      this.Inject();
    }

    public virtual void OnEndState()
    {
      // nothing
    }

    public void ToNextState()
    {
      // Passes null as the args array to the virtual overload.
      this.ToNextState( null );
    }

    public virtual void ToNextState( params object[] args )
    {
      int nextState = this.stateMachine.State + 1;
      this.stateMachine.SetState( nextState, args );
    }
  }
}
