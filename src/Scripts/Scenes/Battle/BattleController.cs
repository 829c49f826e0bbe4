/*
 * A BaseStateMachine subclass that adds only a public parameterless constructor; all of its
 * behaviour comes from the base class.
 */
using Adic;
using Scripts.Common.Data;
using Scripts.CoreUnity.Helpers;
using UnityEngine;
using Scripts.CoreUnity.PatternRealizations.StateMachine;
using Scripts.Scenes.Battle.Controllers.StateMachines;

namespace Scripts.Scenes.Battle
{
    public class BattleController : BaseStateMachine
    {
        public BattleController() { }
    }
}
