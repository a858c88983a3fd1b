// Stand-in for Unity's UnityEngine.GameObject (stubs/Unity): components, activity and the scene/prefab split the lifecycle follows.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new();
        internal bool asset, live, isOn = true;
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, typeof(Transform), false) { }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }

        internal GameObject(string name, Type transformType, bool asset)
        {
            this.name = name;
            this.asset = asset;
            live = !asset;
            transform = (Transform)Activator.CreateInstance(transformType, true);
            transform.gameObject = this;
            comps.Add(transform);
            if (!asset) PlayerLoop.Roots.Add(transform);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && transform is not RectTransform) ToRect();
                return transform;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            comps.Add(c);
            if (live && c is MonoBehaviour m) PlayerLoop.Activate(m);
            return c;
        }

        void ToRect()
        {
            var o = transform;
            var r = new RectTransform { gameObject = this, parent_ = o.parent_ };
            var l = o.Siblings;
            if (l != null) l[l.IndexOf(o)] = r;
            r.children.AddRange(o.children);
            foreach (var c in r.children) c.parent_ = r;
            r.localRotation = o.localRotation;
            r.localScale = o.localScale;
            r.localPosition = o.localPosition;
            comps[0] = transform = r;
            o.destroyed = true;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => comps.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree(includeInactive).SelectMany(g => g.comps.OfType<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            // includeInactive is ignored, so inactive parents are searched too; Unity skips
            // inactive objects unless includeInactive is true.
            for (var t = transform; t is not null; t = t.parent_)
                if (t.gameObject.GetComponent<T>() is { } c) return c;
            return default;
        }

        internal IEnumerable<GameObject> Tree(bool inactive)
        {
            if (!inactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var c in transform.children.ToArray())
                foreach (var g in c.gameObject.Tree(inactive)) yield return g;
        }

        public bool activeSelf => isOn;
        public bool activeInHierarchy => isOn && (transform.parent_ is null || transform.parent_.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (isOn == value) return;
            isOn = value;
            PlayerLoop.Refresh(this);
        }

        /// <summary>
        /// Matches the name only; Unity treats a name containing '/' as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => PlayerLoop.All().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }
}
