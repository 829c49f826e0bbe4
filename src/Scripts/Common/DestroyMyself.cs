/*
 * Destroys the game object that carries this component when DestroyNow is called.
 */
using UnityEngine;

namespace Scripts.Common
{
    public class DestroyMyself : MonoBehaviour
    {
        public void DestroyNow()
        {
            DestroyObject(gameObject);
        }
    }
}
