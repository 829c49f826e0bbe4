/*
 * Keeps only the first instance's game object alive across scene loads. Any later copy, such as
 * one in a reloaded scene, destroys itself in Awake, so only one set of global objects exists.
 */
using UnityEngine;

namespace Scripts.Common
{
    public class GlobalObjects : MonoBehaviour
    {
        private static GlobalObjects _instance = null;

        private void Awake()
        {
            // Make the game object and its children persist over loading of new scenes.
            // This can be removed (then the game object has same lifetime as scene).
            if( _instance != null )
            {
                DestroyObject( gameObject );
                return;
            }

            _instance = this;
            DontDestroyOnLoad( gameObject );
        }
    }
}
