/*
 * A BaseStateMachine subclass that adds only a public parameterless constructor; all of its
 * behaviour comes from the base class.
 */
using Adic;
using Scripts.Common.Data;
using UnityEngine;
using Scripts.CoreUnity.PatternRealizations.StateMachine;

namespace Scripts.Scenes.Battle
{
    public class BattleController : BaseStateMachine
    {
        public BattleController() { }
    }
}
