// Stand-in for the Unity engine's Transform and RectTransform: the parent/child pose math and UI rect fields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's local position, rotation and scale, a parent pointer and an ordered
    /// child list, and works out world position, rotation, matrix and scale on every read by
    /// walking up the parent chain. World setters turn the value into local terms through the
    /// parent's inverse, then go through the local setters, which raise hasChanged. Reparenting
    /// moves the object between its parent's child list and HeadlessPlayer.roots.
    /// </summary>
    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        public bool hasChanged { get; set; }

        public Vector3 localPosition { get => localPos; set { localPos = value; hasChanged = true; } }
        public Quaternion localRotation { get => localRot; set { localRot = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get => localScl; set { localScl = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Matrix4x4 localToWorldMatrix => parentT ? parentT.localToWorldMatrix * Matrix4x4.TRS(localPos, localRot, localScl) : Matrix4x4.TRS(localPos, localRot, localScl);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => parentT ? parentT.localToWorldMatrix.MultiplyPoint3x4(localPos) : localPos;
            set => localPosition = parentT ? parentT.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => parentT ? parentT.rotation * localRot : localRot;
            set => localRotation = parentT ? Quaternion.Inverse(parentT.rotation) * value : value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT ? Vector3.Scale(parentT.lossyScale, localScl) : localScl;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }

        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentT) t = t.parentT; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) ? parentT == null : p == parentT) return;
            Vector3 wp = position, ws = lossyScale; var wr = rotation;
            var wasLive = go.Live;
            if (parentT) parentT.children.Remove(this); else if (!go.asset) HeadlessPlayer.roots.Remove(go);
            parentT = p ? p : null;
            if (parentT) parentT.children.Add(this);
            else { go.asset = false; HeadlessPlayer.roots.Add(go); }
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = parentT ? parentT.lossyScale : Vector3.one;
                localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
            }
            if (wasLive != go.Live) go.RefreshHierarchy();
        }

        public void SetSiblingIndex(int index)
        {
            var list = parentT ? parentT.children : null;
            if (list == null) { var r = HeadlessPlayer.roots; r.Remove(go); r.Insert(Math.Clamp(index, 0, r.Count), go); return; }
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);


        public void Rotate(Vector3 euler, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(euler);
            if (relativeTo == Space.Self) localRotation = localRot * q;
            else rotation = q * rotation;
        }

        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = localRot * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);
        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
        public void LookAt(Vector3 worldPosition, Vector3 worldUp) { var d = worldPosition - position; if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp); }
    }

    public sealed class RectTransform : Transform
    {
        internal Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f), size = new Vector2(100, 100), piv = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin { get => aMin; set => aMin = value; }
        public Vector2 anchorMax { get => aMax; set => aMax = value; }
        public Vector2 sizeDelta { get => size; set => size = value; }
        public Vector2 pivot { get => piv; set => piv = value; }
        /// <summary>
        /// Here anchoredPosition is just the x and y of localPosition; in Unity it is measured from
        /// the anchor reference point, so the two differ whenever that point is not the parent's
        /// pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => new Vector2(localPos.x, localPos.y); set => localPosition = new Vector3(value.x, value.y, localPos.z); }
        public Vector2 offsetMin { get => anchoredPosition - Vector2.Scale(size, piv); set { var d = value - offsetMin; size -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - piv); } }
        public Vector2 offsetMax { get => anchoredPosition + Vector2.Scale(size, Vector2.one - piv); set { var d = value - offsetMax; size += d; anchoredPosition += Vector2.Scale(d, piv); } }

        Vector2 ParentSize => parentT is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);

        // The rect follows sizeDelta and pivot; stretched anchors add the parent's share.
        public Rect rect
        {
            get
            {
                var s = size + Vector2.Scale(ParentSize, aMax - aMin);
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }
    }
}
