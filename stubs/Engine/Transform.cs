// Stand-in for UnityEngine.Transform: the parent/child tree with local TRS values; world values composed through the parents.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentPart;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentPart == null ? localPosition : parentPart.TransformPoint(localPosition); }
            set { localPosition = parentPart == null ? value : parentPart.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentPart == null ? localRotation : parentPart.rotation * localRotation; }
            set { localRotation = parentPart == null ? value : Quaternion.Inverse(parentPart.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        internal Vector3 lossyScale
        {
            get { return parentPart == null ? localScale : Vector3.Scale(parentPart.lossyScale, localScale); }
        }

        /// <summary>
        /// TransformPoint, InverseTransformPoint, lossyScale and root are internal here, while
        /// Unity makes them public.
        /// </summary>
        internal Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parentPart == null ? local : parentPart.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = Quaternion.Inverse(localRotation) * ((parentPart == null ? p : parentPart.InverseTransformPoint(p)) - localPosition);
            return new Vector3(Div(local.x, localScale.x), Div(local.y, localScale.y), Div(local.z, localScale.z));
        }

        static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }
        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }


        public Transform parent { get { return parentPart; } set { SetParent(value, true); } }
        internal Transform root { get { return parentPart == null ? this : parentPart.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == parentPart)
                return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            bool was = Runtime.Live(owner);
            if (parentPart != null)
                parentPart.children.Remove(this);
            parentPart = newParent;
            if (newParent != null)
                newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            Runtime.Reparented(owner, was);
        }

        public int GetSiblingIndex() { return parentPart == null ? Runtime.RootIndex(this) : parentPart.children.IndexOf(this); }

        /// <summary>
        /// A root object is not reordered here: with no parent this returns at once, where Unity
        /// reorders the scene's root objects.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            if (parentPart == null)
                return;
            parentPart.children.Remove(this);
            parentPart.children.Insert(Mathf.Clamp(index, 0, parentPart.children.Count), this);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => c.owner.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

        internal Transform ReplaceWithRect()
        {
            RectTransform rt = new RectTransform();
            rt.owner = owner;
            rt.localPosition = localPosition;
            rt.localRotation = localRotation;
            rt.localScale = localScale;
            rt.parentPart = parentPart;
            rt.children = children;
            if (parentPart != null)
                parentPart.children[parentPart.children.IndexOf(this)] = rt;
            foreach (Transform c in children)
                c.parentPart = rt;
            owner.ReplaceTransform(rt);
            destroyed = true;
            return rt;
        }
    }
}
