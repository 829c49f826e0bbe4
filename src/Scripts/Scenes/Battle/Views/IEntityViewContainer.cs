/*
 * Non-generic, serializable form of IUnifiedContainer holding an IEntityView.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    [System.Serializable]
    public class IEntityViewContainer : IUnifiedContainer<IEntityView> {
    }
}
