using UnityEngine;

namespace Scripts.Core.Common
{
    /// <summary>
    /// One shared component of type T: the first use finds it in the scene, or makes a game object
    /// for it, and runs its Init once.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        private static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    _instance.Init();
                }
                return _instance;
            }
        }

        public virtual void Init()
        {
        }
    }
}
