/*
 * Building view adding PlayBoom, which ClownView calls to fire the cannon's particle burst.
 */
using UnityEngine;

namespace Scripts.Scenes.Battle.Views {
    public class ClownCannonView : BuildingView {
        [SerializeField] private ParticleSystem boomParticles;

        public void PlayBoom() {
            boomParticles.Play();
        }
    }
}
