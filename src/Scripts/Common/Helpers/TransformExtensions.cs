using UnityEngine;

namespace Scripts.Common.Helpers
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Puts a copy of the prefab under the transform: as its first child if asked; keeping the
        /// prefab's local position, rotation and scale under the new parent if fitted, else at the
        /// parent's origin with scale one; with every object on the parent's layer if asked.
        /// </summary>
        public static GameObject Instantiate(this Transform to, GameObject prefab, bool forcedSiblingFirst, bool forcedWorldTransformFit, bool forceReplaceLayers)
        {
            GameObject newObj = Object.Instantiate(prefab);
            Transform tr = newObj.transform;
            tr.SetParent(to);
            if (forcedWorldTransformFit)
            {
                tr.localPosition = prefab.transform.localPosition;
                tr.localRotation = prefab.transform.localRotation;
                tr.localScale = prefab.transform.localScale;
            }
            else
            {
                tr.localPosition = Vector3.zero;
                tr.localScale = Vector3.one;
            }

            if (forcedSiblingFirst)
            {
                tr.SetSiblingIndex(0);
            }

            if (forceReplaceLayers)
            {
                foreach (Transform child in newObj.GetComponentsInChildren<Transform>(true))
                {
                    child.gameObject.layer = to.gameObject.layer;
                }
            }
            return newObj;
        }
    }
}
