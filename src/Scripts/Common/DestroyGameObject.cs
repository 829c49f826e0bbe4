/*
 * Destroys the game object assigned in the inspector when DestroyNow is called; an unassigned
 * field is ignored.
 */
using UnityEngine;

namespace Scripts.Common
{
    public class DestroyGameObject : MonoBehaviour
    {
        [SerializeField]
        private GameObject _gameObject;

        public void DestroyNow()
        {
            if( _gameObject != null )
                DestroyObject( _gameObject );
        }
    }
}
