/*
 * Makes the generic IUnifiedContainer<IStateMachine> a concrete [Serializable] type.
 */
using System;

namespace Scripts.CoreUnity.PatternRealizations.StateMachine
{
  [Serializable]
  public class IStateMachineContainer : IUnifiedContainer<IStateMachine> { }
}
