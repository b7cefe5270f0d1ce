// Stand-in for the Unity engine: the player loop driven by the host (EngineHost), coroutines, yield instructions, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public sealed class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForEndOfFrame { }
    public class AsyncOperation { public bool isDone { get; internal set; } public float progress => isDone ? 1 : 0; }
    public sealed class Coroutine { internal MonoBehaviour owner; internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>(); internal object wait; internal double until; internal int frame; internal bool done; }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<(MonoBehaviour mb, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int frame;
        internal static string pendingScene;
        internal static AsyncOperation pendingOp;

        public static Action<string> SceneLoaded;
        public static IEnumerable<GameObject> Objects => objects.Where(g => !g.transform.Root.gameObject.asset).ToList();

        public static void Reset()
        {
            foreach (GameObject g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); invokes.Clear(); destroys.Clear(); coroutines.Clear();
            frame = 0; pendingScene = null; pendingOp = null; SceneLoaded = null;
            Time.now = 0; Time.deltaTime = 0; Time.timeScale = 1;
            PlayerPrefs.DeleteAll(); Resources.assets.Clear(); Input.Clear(); Input.location = new LocationService(); Physics2D.touching.Clear();
            Application.quitCalled = false; Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; Application.platform = RuntimePlatform.Android;
            SceneManager.active = "";
        }

        public static void Run(float seconds)
        {
            for (int n = (int)Math.Ceiling(seconds / 0.02f - 1e-4); n > 0; n--) Step();
        }

        public static void Step(float dt = 0.02f)
        {
            frame++;
            Time.deltaTime = dt * Time.timeScale;
            Time.now += Time.deltaTime;
            if (pendingScene != null) LoadPending();
            foreach (MonoBehaviour mb in Live()) if (!mb.mbStarted && mb.mbOn) { mb.mbStarted = true; Send(mb, "Start"); }
            Physics2D.Simulate();
            // Only Start and Update are sent each step; Unity also calls FixedUpdate and
            // LateUpdate, which this loop never sends.
            foreach (MonoBehaviour mb in Live()) if (mb.mbStarted && mb.mbOn) Send(mb, "Update");
            foreach (var inv in invokes.Where(i => i.at <= Time.now + 1e-6).OrderBy(i => i.at).ToList())
            {
                invokes.Remove(inv);
                if (inv.mb) Call(inv.mb, inv.method, new object[0], true);
            }
            RunCoroutines(false);
            RunCoroutines(true);
            foreach (var d in destroys.Where(d => d.at <= Time.now + 1e-6).ToList()) { destroys.Remove(d); DestroyNow(d.obj); }
            Input.Clear();
        }

        static List<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Live()) if (mb.mbOn) Send(mb, message, args);
        }

        internal static void Send(MonoBehaviour mb, string name, params object[] args) => Call(mb, name, args, false);

        static void Call(MonoBehaviour mb, string name, object[] args, bool must)
        {
            if (!methods.TryGetValue((mb.GetType(), name + args.Length), out MethodInfo m))
            {
                for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= args.Length).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                methods[(mb.GetType(), name + args.Length)] = m;
            }
            if (m == null) { if (must) Debug.LogError($"Invoke: {mb.GetType().Name} has no method {name}"); return; }
            try
            {
                object r = m.Invoke(mb, args.Take(m.GetParameters().Length).ToArray());
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
        }

        static void LogException(Exception ex)
        {
            string at = ex.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            Debug.LogError($"{ex.GetType().Name}: {ex.Message} {at}");
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (!mb.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{mb.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = mb };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb) { foreach (Coroutine c in coroutines) if (c.owner == (object)mb) c.done = true; }

        static void Advance(Coroutine co)
        {
            while (!co.done && co.stack.Count > 0)
            {
                IEnumerator e = co.stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { LogException(ex); break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = e.Current;
                if (y is IEnumerator n) { co.stack.Push(n); continue; }
                co.wait = y; co.frame = frame;
                if (y is WaitForSeconds w) co.until = Time.now + w.seconds;
                return;
            }
            co.done = true;
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            if (co.wait is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (co.wait is WaitForSeconds) return Time.now >= co.until - 1e-6;
            // Any other yielded value, an AsyncOperation included, resumes on the next step; Unity
            // waits until an AsyncOperation is done.
            return frame > co.frame;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                else if (!co.done && Ready(co, endOfFrame)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void DestroyAt(Object obj, double at) => destroys.Add((obj, at));

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject g)
            {
                List<GameObject> tree = g.Tree().ToList();
                foreach (GameObject x in tree) x.destroyed = true;
                foreach (GameObject x in tree)
                    foreach (Component c in x.components) { c.destroyed = true; (c as MonoBehaviour)?.SyncState(); }
                g.transform.parent?.children.Remove(g.transform);
                objects.RemoveAll(x => x.destroyed);
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.destroyed = true;
                (c as MonoBehaviour)?.SyncState();
                c.gameObject.components.Remove(c);
            }
            else if (!(obj is Component)) obj.destroyed = true;
        }

        static void LoadPending()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null; pendingOp = null;
            foreach (GameObject g in objects.ToList())
                if (!g.destroyed && g.transform.parent == null && !g.keep && !g.asset) DestroyNow(g);
            SceneManager.active = name;
            SceneLoaded?.Invoke(name);
            if (op != null) op.isDone = true;
        }

        public static T Fill<T>(T script) where T : Component => Fill(script, new List<Component>());

        static T Fill<T>(T script, List<Component> chain) where T : Component
        {
            chain.Add(script);
            foreach (FieldInfo f in Object.Serialized(script.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(script) != null || !typeof(Object).IsAssignableFrom(t) || t.IsAbstract) continue;
                object v = chain.FirstOrDefault(t.IsInstanceOfType);
                if (v == null && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
                {
                    if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) continue;
                    var asset = t == typeof(Sprite) ? Sprite.Create(new Texture2D(1, 1) { name = f.Name }, new Rect(0, 0, 1, 1), Vector2.zero) : (Object)Activator.CreateInstance(t, true);
                    asset.name = f.Name;
                    v = asset;
                }
                if (v == null)
                {
                    var go = new GameObject(f.Name);
                    go.transform.SetParent(script.transform, false);
                    go.SetActive(false);
                    if (t == typeof(RectTransform)) go.MakeRect();
                    if (t == typeof(GameObject)) v = go;
                    else if (typeof(Transform).IsAssignableFrom(t)) v = go.transform;
                    else
                    {
                        Component c = go.AddComponent(t);
                        if (t.Assembly != typeof(Object).Assembly) Fill(c, chain);
                        v = c;
                    }
                    go.SetActive(true);
                }
                if (v != null) f.SetValue(script, v);
            }
            chain.Remove(script);
            return script;
        }
    }
}
