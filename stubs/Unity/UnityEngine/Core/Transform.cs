// Stand-in for Unity's UnityEngine.Transform and RectTransform (stubs/Unity): hierarchy, sibling order, poses; world units are screen pixels.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component
    {
        [NonSerialized] internal Transform parent_;
        [NonSerialized] internal readonly List<Transform> children = new();
        Vector3 lp;
        Quaternion lr = Quaternion.identity;
        Vector3 ls = Vector3.one;

        public Transform parent { get => parent_; set => SetParent(value); }
        public Transform root => parent_ is null ? this : parent_.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform Find(string n)
        {
            var t = this;
            foreach (var p in n.Split('/'))
                if ((t = t.children.FirstOrDefault(c => c.name == p)) is null) return null;
            return t;
        }

        internal List<Transform> Siblings => parent_ is not null ? parent_.children : PlayerLoop.Roots.Contains(this) ? PlayerLoop.Roots : null;

        internal void Attach(Transform p)
        {
            Siblings?.Remove(this);
            parent_ = p;
            if (p is not null) p.children.Add(this);
            else if (!gameObject.asset) PlayerLoop.Roots.Add(this);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_) return;
            Vector3 wp = position, ws = lossyScale;
            var wr = rotation;
            Attach(p);
            if (worldPositionStays)
            {
                var s = p is null ? Vector3.one : p.lossyScale;
                static float D(float a, float b) => b == 0 ? a : a / b;
                rotation = wr;
                localScale = new Vector3(D(ws.x, s.x), D(ws.y, s.y), D(ws.z, s.z));
                position = wp;
            }
            PlayerLoop.Refresh(gameObject);
        }

        public int GetSiblingIndex() => Siblings?.IndexOf(this) ?? 0;

        public void SetSiblingIndex(int index)
        {
            var l = Siblings;
            if (l == null) return;
            l.Remove(this);
            l.Insert(Math.Clamp(index, 0, l.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public virtual Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// Multiplies the scales component by component and ignores rotation, unlike Unity, which
        /// derives lossyScale from the world matrix, so a rotated parent with non-uniform scale
        /// gives other values there.
        /// </summary>
        public Vector3 lossyScale => parent_ is null ? ls : Vector3.Scale(parent_.lossyScale, ls);

        public Vector3 position
        {
            get => parent_ is null ? localPosition : parent_.localToWorldMatrix.MultiplyPoint3x4(localPosition);
            set => localPosition = parent_ is null ? value : parent_.worldToLocalMatrix.MultiplyPoint3x4(value);
        }

        public Quaternion rotation
        {
            get => parent_ is null ? lr : parent_.rotation * lr;
            set => lr = parent_ is null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(localPosition, lr, ls);
                return parent_ is null ? m : parent_.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 amin = new(.5f, .5f), amax = new(.5f, .5f), pos, size = new(100, 100), piv = new(.5f, .5f);

        // A root object with a Canvas is the screen (screen-space overlay).
        bool Root => parent_ is null && gameObject.GetComponent<Canvas>() != null;
        static Vector2 ScreenSize => new(Screen.width, Screen.height);

        public Vector2 anchorMin { get => amin; set => amin = value; }
        public Vector2 anchorMax { get => amax; set => amax = value; }
        public Vector2 pivot { get => Root ? new Vector2(.5f, .5f) : piv; set => piv = value; }
        public Vector2 sizeDelta { get => Root ? ScreenSize : size; set => size = value; }
        public Vector2 anchoredPosition { get => Root ? ScreenSize * .5f : pos; set => pos = value; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                var o = value - offsetMin;
                sizeDelta -= o;
                anchoredPosition += Vector2.Scale(o, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                var o = value - offsetMax;
                sizeDelta += o;
                anchoredPosition += Vector2.Scale(o, pivot);
            }
        }

        Rect ParentRect => parent_ is RectTransform p ? p.rect : default;

        public Rect rect
        {
            get
            {
                var p = ParentRect;
                var s = new Vector2(p.width * (amax.x - amin.x), p.height * (amax.y - amin.y)) + sizeDelta;
                var v = pivot;
                return new Rect(-v.x * s.x, -v.y * s.y, s.x, s.y);
            }
        }

        // Where the pivot sits in the parent's space when anchoredPosition is zero.
        Vector2 AnchorPoint
        {
            get
            {
                var p = ParentRect;
                var v = pivot;
                return new Vector2(p.x + (amin.x + (amax.x - amin.x) * v.x) * p.width, p.y + (amin.y + (amax.y - amin.y) * v.y) * p.height);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var a = anchoredPosition + AnchorPoint;
                return new Vector3(a.x, a.y, base.localPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y) - AnchorPoint;
                base.localPosition = new Vector3(0, 0, value.z);
            }
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            var r = rect;
            var m = localToWorldMatrix;
            // A null array or one shorter than four elements throws here, whereas Unity logs an
            // error and returns without writing any corner.
            corners[0] = m.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
            corners[1] = m.MultiplyPoint3x4(new Vector3(r.x, r.y + r.height, 0));
            corners[2] = m.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y + r.height, 0));
            corners[3] = m.MultiplyPoint3x4(new Vector3(r.x + r.width, r.y, 0));
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            var p = ParentRect;
            var s = sizeDelta;
            if (axis == Axis.Horizontal) s.x = value - p.width * (amax.x - amin.x);
            else s.y = value - p.height * (amax.y - amin.y);
            sizeDelta = s;
        }
    }
}
