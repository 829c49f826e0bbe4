/*
 * Non-generic, serializable form of IUnifiedContainer holding an IBuildingView.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    [System.Serializable]
    public class IBuildingViewContainer : IUnifiedContainer<IBuildingView> {
    }
}
