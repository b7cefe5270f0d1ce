// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour (activation, messages, components).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keep, asset;
        bool self = true;
        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when a tag that is not defined is
        /// assigned.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public GameObject(string name) { this.name = name; components.Add(new Transform { gameObject = this }); EngineHost.objects.Add(this); }

        internal bool Chain => self && (transform.parent == null || transform.parent.gameObject.Chain);
        public bool activeSelf { get => self; internal set => self = value; }
        public bool activeInHierarchy => !destroyed && Chain && !transform.Root.gameObject.asset;
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public void SetActive(bool value) { if (self == value) return; self = value; Activate(); }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform c in transform.children.ToArray())
                foreach (GameObject g in c.gameObject.Tree()) yield return g;
        }

        internal void Activate()
        {
            foreach (GameObject g in Tree().ToList())
                foreach (Component c in g.components.ToList()) (c as MonoBehaviour)?.SyncState();
        }

        internal void MakeRect()
        {
            if (transform is RectTransform) return;
            Transform old = transform;
            var r = new RectTransform { gameObject = this, localPosition = old.localPosition, rot = old.rot, localScale = old.localScale };
            components[0] = r;
            old.parent?.children.Insert(old.parent.children.IndexOf(old), r);
            old.parent?.children.Remove(old);
            r.parentField = old.parentField;
            foreach (Transform c in old.children) { c.parentField = r; r.children.Add(c); }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform)) { MakeRect(); return transform; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.type == typeof(RectTransform)) MakeRect();
                else if (GetComponent(rc.type) == null) AddComponent(rc.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            InitSerializable(c);
            components.Add(c);
            (c as MonoBehaviour)?.SyncState();
            return c;
        }

        public T GetComponent<T>() => (T)(object)components.FirstOrDefault(c => c is T);
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => Tree().Where(g => g.Chain).SelectMany(g => g.components).OfType<T>().ToArray();

        static IEnumerable<GameObject> Live => EngineHost.objects.Where(g => g.activeInHierarchy);
        public static GameObject Find(string name) => Live.FirstOrDefault(g => g.name == name);
        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Live.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Live.Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;
        public bool enabled { get => enabledField; set { if (enabledField == value) return; enabledField = value; (this as MonoBehaviour)?.SyncState(); } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mbAwake, mbOn, mbStarted;

        internal void SyncState()
        {
            bool live = !destroyed && gameObject.activeInHierarchy;
            if (live && !mbAwake) { mbAwake = true; EngineHost.Send(this, "Awake"); }
            bool should = !destroyed && gameObject.activeInHierarchy && enabled;
            if (should != mbOn) { mbOn = should; EngineHost.Send(this, should ? "OnEnable" : "OnDisable"); }
            if (!live) EngineHost.StopCoroutines(this);
            if (destroyed && mbAwake) { mbAwake = false; EngineHost.Send(this, "OnDestroy"); }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.now + time));
        public static void print(object message) => Debug.Log(message);
    }
}
