/*
 * Closes the generic IUnifiedContainer over IBattleViewFactory as a non-generic, Serializable
 * type.
 */
using System;
using UnityEngine;

namespace Scripts.Scenes.Battle
{
    [Serializable]
    public class IBattleViewFactoryContainer : IUnifiedContainer<IBattleViewFactory>
    {
    }
}
