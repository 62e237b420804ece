// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform, with the hierarchy and
// local/world position, rotation and scale composed for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// The hierarchy and local-to-world arithmetic follow Unity's Transform; this stub does less in
    /// two places: root ordering among scene roots, and RectTransform's anchor-based layout.
    /// </summary>
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        Transform parentRef;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => Alive(parentRef) ? parentRef : null; set => SetParent(value); }
        public Transform root { get { Transform t = this; while (t.parent != null) t = t.parent; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        /// <summary>
        /// A root always reports sibling index 0, and SetSiblingIndex leaves it in place. In Unity,
        /// roots are ordered among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parent != null ? parent.children.IndexOf(this) : 0;
        public void SetSiblingIndex(int index) { if (parent == null) return; parent.children.Remove(this); parent.children.Insert(Mathf.Clamp(index, 0, parent.children.Count), this); }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }

        internal IEnumerable<Transform> Walk()
        {
            yield return this;
            foreach (Transform c in children.ToList())
                foreach (Transform d in c.Walk()) yield return d;
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent) return;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;
            int sceneHandle = root.gameObject.sceneHandle;
            parent?.children.Remove(this);
            parentRef = p;
            if (p != null) p.children.Add(this);
            else gameObject.sceneHandle = sceneHandle;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            if (wasActive != gameObject.activeInHierarchy) Engine.ActivationChanged(gameObject, !wasActive);
        }

        internal void TakeHierarchyOf(Transform old)
        {
            parentRef = old.parentRef;
            if (parentRef != null) parentRef.children[parentRef.children.IndexOf(old)] = this;
            foreach (Transform c in old.children) { c.parentRef = this; children.Add(c); }
            old.children.Clear();
        }

        internal void DetachFromParent() { parent?.children.Remove(this); parentRef = null; }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Vector3 position
        {
            get => parent != null ? parent.TransformPoint(localPosition) : localPosition;
            set => localPosition = parent != null ? parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parent != null ? parent.rotation * localRotation : localRotation;
            set => localRotation = parent != null ? Quaternion.Inverse(parent.rotation) * value : value;
        }

        public Vector3 lossyScale => parent != null ? Vector3.Scale(parent.lossyScale, localScale) : localScale;
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parent != null ? parent.TransformPoint(local) : local;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parent != null ? parent.InverseTransformPoint(p) : p;
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        public void Translate(Vector3 t) => Translate(t, Space.Self);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z), Space.Self);
        public void Translate(Vector3 t, Space space) => position += space == Space.Self ? TransformDirection(t) : t;
        public void Translate(Vector3 t, Transform relativeTo) => position += relativeTo != null ? relativeTo.TransformDirection(t) : t;
        public void Rotate(Vector3 euler) => Rotate(euler, Space.Self);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z), Space.Self);
        public void Rotate(float x, float y, float z, Space space) => Rotate(new Vector3(x, y, z), space);

        public void Rotate(Vector3 euler, Space space)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);
        public void Rotate(Vector3 axis, float angle, Space space) { if (space == Space.Self) localRotation = localRotation * Quaternion.AngleAxis(angle, axis); else rotation = Quaternion.AngleAxis(angle, axis) * rotation; }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// anchoredPosition is simply localPosition here, whatever the anchors and parent size. In
        /// Unity it is measured from the anchor reference point, so the two agree only when that
        /// point lies at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(sizeDelta, pivot); set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); } }
        /// <summary>
        /// The rect's size is always sizeDelta here. Unity also adds the parent's size times the
        /// spread between anchorMin and anchorMax.
        /// </summary>
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
        internal void CopyFrom(RectTransform o) { anchorMin = o.anchorMin; anchorMax = o.anchorMax; pivot = o.pivot; sizeDelta = o.sizeDelta; }
    }
}
