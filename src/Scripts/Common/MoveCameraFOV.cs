/*
 * Animates this camera's field of view from fovStart to fovEnd over time seconds once the object
 * starts, then raises OnOver.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Scripts.Common
{
    [RequireComponent(typeof(Camera))]
    public class MoveCameraFOV : MonoBehaviour
    {
        [SerializeField]
        private float fovStart;
        [SerializeField]
        private float fovEnd;
        [SerializeField]
        private float time;

        /// <summary>
        /// Starting with an empty handler lets OnOver be invoked without a null check.
        /// </summary>
        public event System.Action OnOver = () => { };

        private Camera camera;

        void Start()
        {
            camera = this.GetComponent<Camera>();
            this.camera.fieldOfView = fovStart;

            this.StartCoroutine(this._Move());
        }

        private IEnumerator _Move()
        {
            var timer = 0.0f;

            while (timer < time)
            {
                timer += Time.deltaTime;
                var k = timer / time;
                // Cubic ease-out: fast at first and slowing toward the end. At half the time, k =
                // 1 - 0.5³ = 0.875.
                k = 1 - (1 - k) * (1 - k) * (1 - k);
                var curFOV = fovStart + (fovEnd - fovStart) * k;
                camera.fieldOfView = curFOV;
                yield return null;
            }

            // The last frame can push timer past time, so the exact end value is set here. With a
            // time of zero or less, the loop is skipped and the camera jumps straight to fovEnd.
            camera.fieldOfView = fovEnd;

            OnOver();
        }
    }
}
