/*
 * Plays or stops one of the assigned SoundWrapper sounds by index. With skipFirstPlay set, the
 * first PlaySound after start is ignored, and so is the first one after each StopSound, because
 * StopSound clears the flag that the skipped call sets.
 */
using UnityEngine;

namespace Scripts.Common
{
    public class PlayToSounds : MonoBehaviour
    {
        [SerializeField]
        private bool skipFirstPlay;
        [SerializeField]
        private Scripts.Core.SfxHelper.SoundWrapper[] sounds;

        private bool skipFlag;

        public void PlaySound(int index)
        {
            if(skipFirstPlay && !skipFlag)
            {
                skipFlag = true;
                return;
            }
            
            // Indexes past the end of the array and empty slots are ignored.
            if( sounds.Length > index && sounds[index] != null )
                sounds[index].Play();
        }
        public void StopSound(int index)
        {
            skipFlag = false;

            if( sounds.Length > index && sounds[index] != null )
                sounds[index].Stop();
        }
    }
}
