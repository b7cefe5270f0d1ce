// Stand-in for the Unity engine: Object (null-on-destroy, Destroy, DontDestroyOnLoad) and Instantiate as a deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => (object)o == null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object u ? this == u : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj, float t = 0) { if (obj) EngineHost.DestroyAt(obj, Time.now + t); }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject g = obj as GameObject ?? (obj as Component)?.gameObject;
            // Unity's DontDestroyOnLoad works only on root objects or components on them and warns
            // otherwise; this stub instead marks the root of whatever hierarchy the object is in.
            if (g) g.transform.Root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, position, rotation);

        static T Clone<T>(T original, Transform parent, Vector3? pos, Quaternion? rot) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(src, map);
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
            copy.name = src.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            if (pos.HasValue) { copy.transform.position = pos.Value; copy.transform.rotation = rot.Value; }
            foreach (var pair in map) if (pair.Key is GameObject g) ((GameObject)pair.Value).activeSelf = g.activeSelf;
            copy.Activate();
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag };
            g.activeSelf = false;
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            if (st is RectTransform sr)
            {
                var r = new RectTransform { anchorMin = sr.anchorMin, anchorMax = sr.anchorMax };
                g.components[0] = r; r.gameObject = g; t = r;
            }
            t.localPosition = st.localPosition; t.rot = st.rot; t.localScale = st.localScale;
            map[st] = t;
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = g;
                if (c is Behaviour b) ((Behaviour)n).enabledField = b.enabledField;
                InitSerializable(n);
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in st.children) CopyTree(ch.gameObject, map).transform.SetParent(t, false);
            return g;
        }

        static readonly object Skip = new object();

        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            // Unity serializes non-public fields only when they carry SerializeField; this stub
            // also copies every non-public field declared in the engine's own assembly.
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || engine || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
            }
        }

        static bool IsPlain(Type t) => t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsAbstract && !t.IsArray
            && !typeof(Delegate).IsAssignableFrom(t) && (t.IsDefined(typeof(SerializableAttribute), false) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !t.IsGenericTypeDefinition && !(t.Namespace ?? "").StartsWith("System");

        internal static void InitSerializable(object o)
        {
            foreach (FieldInfo f in Serialized(o.GetType()))
                if (f.GetValue(o) == null && IsPlain(f.FieldType)) f.SetValue(o, Activator.CreateInstance(f.FieldType, true));
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in Serialized(from.GetType()))
            {
                object v = CopyValue(f.GetValue(from), f.FieldType, map, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        static object CopyValue(object v, Type t, Dictionary<object, object> map, int depth)
        {
            if (v == null) return IsPlain(t) ? Skip : null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type vt = v.GetType();
            if (vt.IsValueType || v is string) return v;
            // Unity's serialization depth limit is ten levels; this stub skips a value once the
            // depth passes 8, so deeper plain objects keep their fresh defaults.
            if (v is Delegate || depth > 8) return Skip;
            // Unity keeps an event's persistent listeners when it instantiates; this stub gives
            // the copy a new empty event, so all listeners are lost.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(vt, true);
            if (v is Array a)
            {
                Type et = vt.GetElementType();
                if (a.Rank != 1 || typeof(Delegate).IsAssignableFrom(et)) return Skip;
                Array r = Array.CreateInstance(et, a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopyValue(a.GetValue(i), et, map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et)) return Skip;
                var r = (IList)Activator.CreateInstance(vt);
                foreach (object e in (IList)v) { object c = CopyValue(e, et, map, depth + 1); r.Add(c == Skip ? null : c); }
                return r;
            }
            if (!IsPlain(vt)) return Skip;
            object n = Activator.CreateInstance(vt, true);
            CopyFields(v, n, map, depth + 1);
            return n;
        }
    }
}
