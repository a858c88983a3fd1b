// Stand-in for Unity's UnityEngine.Object and ScriptableObject (stubs/Unity): lifetime, == null, Instantiate with re-pointed references, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;
        internal virtual string NameImpl { get => _name ?? ""; set => _name = value; }
        public string name { get => NameImpl; set => NameImpl = value; }

        internal static bool Alive(Object o) => o is not null && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => a is null || b is null ? !Alive(a) && !Alive(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var g = original as GameObject ?? (original as Component)?.gameObject;
            if (g is null)
            {
                var c = (Object)Activator.CreateInstance(original.GetType(), true);
                // Keeps the name as it is; Unity appends (Clone) to the name of any instantiated
                // object.
                c.name = original.name;
                CopyFields(original, c, map);
                return (T)c;
            }
            var root = CloneTree(g, map);
            root.name = g.name + "(Clone)";
            foreach (var (s, d) in map) CopyFields(s, d, map);
            var t = root.transform;
            root.asset = false;
            t.Attach(parent);
            if (worldPositionStays) { t.rotation = g.transform.rotation; t.position = g.transform.position; }
            PlayerLoop.Refresh(root);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject s, Dictionary<Object, Object> map)
        {
            var d = new GameObject(s.name, s.transform.GetType(), true) { isOn = s.isOn };
            map[s] = d;
            map[s.transform] = d.transform;
            foreach (var c in s.comps.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = d;
                d.comps.Add(n);
                map[c] = n;
            }
            foreach (var c in s.transform.children) CloneTree(c.gameObject, map).transform.Attach(d.transform);
            return d;
        }

        // Unity's rule: serialized values are copied (collections as new ones), references into the cloned hierarchy are re-pointed;
        // delegates, [NonSerialized] fields and objects the constructor already made (events, token sources...) stay the clone's own.
        static void CopyFields(Object s, Object d, Dictionary<Object, Object> map)
        {
            object Map(object o) => o is Object x && map.TryGetValue(x, out var c) ? c : o;
            // Private fields without [SerializeField] are copied too; Unity leaves them at the
            // values the clone's constructor gave.
            for (var t = s.GetType(); t != typeof(Component) && t != typeof(Object) && t != typeof(GameObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var v = f.GetValue(s);
                    if (v is Delegate || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (v is Object) v = Map(v);
                    else if (v is Array a)
                    {
                        var n = (Array)a.Clone();
                        for (int i = 0; i < n.Length; i++) n.SetValue(Map(n.GetValue(i)), i);
                        v = n;
                    }
                    else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
                    {
                        var n = (IList)Activator.CreateInstance(v.GetType());
                        foreach (var e in l) n.Add(Map(e));
                        v = n;
                    }
                    else if (v != null && v is not string && !f.FieldType.IsValueType && f.GetValue(d) != null) continue;
                    f.SetValue(d, v);
                }
        }

        public static void Destroy(Object obj)
        {
            if (Alive(obj)) PlayerLoop.Pending.Add(obj);
        }

        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object =>
            PlayerLoop.All().Where(g => g.activeInHierarchy).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// Only runs the constructor; Unity's CreateInstance also calls Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);
    }
}
