// An event of an animation clip that a scene's Animator plays from the start each time its object is
// enabled (the stand-in Animator plays nothing): `time` seconds into the clip, the method gets the int
// argument on the object's components, as the clip's event would send it.
using UnityEngine;

namespace Example
{
    public class ClipEvent : MonoBehaviour
    {
        [SerializeField] private float time;
        [SerializeField] private string method;
        [SerializeField] private int arg;

        private void OnEnable()
        {
            if (time > 0f)
                Invoke("Raise", time);
            else
                Raise();
        }

        private void OnDisable()
        {
            CancelInvoke("Raise");
        }

        private void Raise()
        {
            gameObject.SendMessage(method, arg);
        }
    }
}
