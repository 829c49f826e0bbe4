/*
 * Plays or stops one of the assigned particle systems by index. With skipFirstPlay set, the first
 * Play after start is ignored, and so is the first Play after each Stop, because Stop clears the
 * flag that the skipped call sets.
 */
using UnityEngine;

namespace Scripts.Common
{
    public class PlayToParticles : MonoBehaviour
    {
        [SerializeField]
        private bool skipFirstPlay;
        [SerializeField]
        private ParticleSystem[] systems;

        private bool skipFlag;

        public void Play(int index)
        {
            if(skipFirstPlay && !skipFlag)
            {
                skipFlag = true;
                return;
            }
            // Indexes past the end of the array and empty slots are ignored.
            if( systems.Length > index && systems[index] != null )
                systems[index].Play();
        }
        public void Stop(int index)
        {
            skipFlag = false;
            if( systems.Length > index && systems[index] != null )
                systems[index].Stop();
        }
    }
}
