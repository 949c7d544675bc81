// Stand-in for the engine's player loop: lifecycle messages, the frame loop, coroutines, Invoke, cloning and destruction,
// and a SynchronizationContext that runs await continuations on the main loop. Engine is the host's and tests' handle on it.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly Scene DontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        /// <summary>While true, new GameObjects are assets (prefab templates): not in any scene, their components get no messages.</summary>
        public static bool BuildingAssets;
        public static bool QuitRequested { get; private set; }
        public static int Frame { get; private set; }

        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static MainLoopContext context = new MainLoopContext();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Builds the scene at <paramref name="buildIndex"/> and runs frames until Application.Quit or <paramref name="maxFrames"/>.</summary>
        public static void Run(int buildIndex = 0, int maxFrames = int.MaxValue)
        {
            SceneManager.LoadScene(buildIndex);
            for (int i = 0; i < maxFrames && !QuitRequested; i++) Step();
        }

        /// <summary>Runs frames until <paramref name="condition"/> holds; false if it did not within <paramref name="maxFrames"/>.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames && !QuitRequested; i++)
            {
                if (condition()) return true;
                Step();
            }
            return condition();
        }

        /// <summary>One frame: scene load, Start, Update, coroutines and await continuations, LateUpdate, destruction.</summary>
        public static void Step()
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                SceneManager.ProcessPendingLoad();
                foreach (var b in Behaviours().Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
                // Neither FixedUpdate nor OnGUI is ever sent in this loop, unlike Unity's player
                // loop.
                foreach (var b in Behaviours()) if (b.started) Send(b, "Update");
                // Only enabled behaviours on active objects advance their coroutines, so disabling
                // a component pauses them; Unity keeps them running and stops them only when the
                // GameObject is deactivated.
                foreach (var b in Behaviours().OfType<MonoBehaviour>()) RunCoroutines(b);
                context.Drain();
                foreach (var b in Behaviours()) if (b.started) Send(b, "LateUpdate");
                ProcessDestroy();
                Input.EndFrame();
                Time.Advance();
                Frame++;
                if (Application.quitting)
                {
                    foreach (var b in Behaviours()) Send(b, "OnApplicationQuit");
                    PlayerPrefs.Save();
                    QuitRequested = true;
                }
            }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        /// <summary>Destroys every object and forgets quit, time and input: a fresh start for the next test.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToList()) DestroyNow(go);
            Objects.Clear();
            pendingDestroy.Clear();
            // A fresh loop: work still running from before (a save on its thread) posts its continuation to the old one.
            context = new MainLoopContext();
            QuitRequested = false;
            Application.quitting = false;
            Frame = 0;
            Time.Reset();
            Input.EndFrame();
            SceneManager.Reset();
            PlayerPrefs.Reload();
            Localization.Settings.LocalizationSettings.Instance.Reset();
            Unity.Services.Core.UnityServices.Reset();
        }

        static List<Behaviour> Behaviours() =>
            Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>())
                .Where(b => b.enabled && b.awoken && !b.destroyed).ToList();

        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
            return messages[(type, name)] = m;
        }

        /// <summary>Calls a message such as Awake or Update if the component has it; an IEnumerator Start runs as a coroutine.</summary>
        internal static void Send(Component c, string message)
        {
            var m = FindMessage(c.GetType(), message);
            if (m == null) return;
            try
            {
                var result = m.Invoke(c, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (!go.isAsset && go.activeInHierarchy && !SceneManager.building) Awaken(c);
            return c;
        }

        /// <summary>After a scene is built, with its serialized fields set, every component gets Awake and OnEnable.</summary>
        internal static void AwakenScene()
        {
            foreach (var go in Objects.Where(g => g.activeInHierarchy).ToList())
                foreach (var c in go.components.ToList()) if (!c.destroyed) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.awoken) return;
                b.awoken = true;
            }
            Send(c, "Awake");
            if (c is Behaviour be && be.enabled && !c.destroyed) Send(c, "OnEnable");
        }

        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) { var copy = (Object)CloneMembers(so); copy.name = so.name + "(Clone)"; return copy; }
            var source = original is Component comp ? comp.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            if (position.HasValue) clone.transform.position = position.Value;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            foreach (var c in map.Values.OfType<Component>())
                foreach (var f in Fields(c.GetType()))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var mapped)) f.SetValue(c, mapped);
            if (clone.activeInHierarchy)
                foreach (var t in clone.transform.SelfAndDescendants().ToList())
                    foreach (var c in t.gameObject.components.ToList()) Awaken(c);
            return original is Component ? map[original] : clone;
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool assets = BuildingAssets;
            BuildingAssets = true;
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            BuildingAssets = assets;
            go.isAsset = false;
            Objects.Add(go);
            go.SetActiveSilently(source.activeSelf);
            map[source] = go;
            var st = source.transform;
            go.transform.position = st.position;
            go.transform.rotation = st.rotation;
            go.transform.localScale = st.localScale;
            map[st] = go.transform;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)CloneMembers(c);
                copy.go = go;
                if (copy is Behaviour b) b.awoken = b.started = false;
                if (copy is MonoBehaviour mb) mb.coroutines.Clear();
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in st.children)
                CloneTree(child.gameObject, map).transform.SetParent(go.transform, true);
            return go;
        }

        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static object CloneMembers(object o)
        {
            // Every field is copied, serialized or not, and a field holding a plain class instance
            // stays shared with the original; Unity's Instantiate copies only serialized fields
            // and gives serializable class fields their own copy.
            var copy = memberwiseClone.Invoke(o, null);
            // Lists and arrays held by a component are its own in each copy, as the engine serializes them.
            foreach (var f in Fields(o.GetType()))
            {
                var v = f.GetValue(o);
                if (v is Array a) f.SetValue(copy, a.Clone());
                else if (v is IList l && v.GetType().IsGenericType && v.GetType().GetConstructor(new[] { typeof(IEnumerable<>).MakeGenericType(v.GetType().GetGenericArguments()) }) is ConstructorInfo ctor)
                    f.SetValue(copy, ctor.Invoke(new object[] { l }));
            }
            return copy;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (var t = type; t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) yield return f;
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            pendingDestroy.Add((obj, Time.time + t));
        }

        static void ProcessDestroy()
        {
            var due = pendingDestroy.Where(p => p.time <= Time.time).ToList();
            foreach (var p in due) { pendingDestroy.Remove(p); DestroyNow(p.obj); }
        }

        /// <summary>
        /// A Transform passed alone falls to the last branch and is only marked destroyed while
        /// staying on its GameObject, whereas Unity refuses to destroy a Transform and logs an
        /// error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.Skip(1).ToList()) DestroyNow(c);
                go.transform.SetParent(null);
                go.transform.destroyed = true;
                go.destroyed = true;
                Objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.awoken && c.gameObject.activeInHierarchy)
                {
                    if (b.enabled) Send(c, "OnDisable");
                    Send(c, "OnDestroy");
                }
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static void DestroySceneObjects()
        {
            foreach (var go in Objects.Where(g => g.transform.parent == null && g.owner.name != DontDestroyScene.name && !g.isAsset).ToList())
                DestroyNow(go);
        }

        /// <summary>
        /// Nothing checks that the owner is active, whereas Unity refuses to start a coroutine on
        /// an inactive GameObject and logs an error.
        /// </summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(routine);
            owner.coroutines.Add(co);
            Advance(owner, co);
            return co;
        }

        static void RunCoroutines(MonoBehaviour owner)
        {
            foreach (var co in owner.coroutines.ToList())
                if (!co.stopped && !co.done && co.Ready()) Advance(owner, co);
        }

        static void Advance(MonoBehaviour owner, Coroutine co)
        {
            try
            {
                while (!co.stopped && co.stack.Count > 0)
                {
                    var top = co.stack.Peek();
                    if (!top.MoveNext()) { co.stack.Pop(); continue; }
                    if (top.Current is IEnumerator nested) { co.stack.Push(nested); continue; }
                    co.waitFor = top.Current;
                    co.waitStart = Time.time;
                    co.waitFrame = Frame;
                    break;
                }
            }
            catch (Exception e) { co.stopped = true; Debug.LogException(e); }
            if (co.stack.Count == 0 || co.stopped) { co.done = true; owner.coroutines.Remove(co); }
        }

        internal static IEnumerator Invoker(MonoBehaviour owner, string method, float time, float repeat)
        {
            var m = FindMessage(owner.GetType(), method);
            if (time > 0) yield return new WaitForSeconds(time);
            do
            {
                // A method that is not found is skipped silently, whereas Unity logs an error that
                // it could not be called.
                m?.Invoke(owner, null);
                if (repeat > 0) yield return new WaitForSeconds(repeat);
                else if (repeat == 0) yield return null;
            } while (repeat >= 0);
        }

        sealed class MainLoopContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public void Drain()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped, done;
        internal object waitFor;
        internal float waitStart;
        internal int waitFrame;
        internal Coroutine(IEnumerator routine) { stack.Push(routine); }

        internal bool Ready()
        {
            if (Engine.Frame == waitFrame) return false;
            switch (waitFor)
            {
                case WaitForSeconds w: return Time.time - waitStart >= w.seconds - 1e-5f;
                case Coroutine c: return c.done || c.stopped;
                case AsyncOperation op: return op.isDone;
                // A yielded Task is waited on until it completes, whereas Unity does not recognise
                // Task and resumes the routine on the next frame.
                case System.Threading.Tasks.Task t: return t.IsCompleted;
                default: return true;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool isDone => done;
        /// <summary>
        /// A handler added after Complete is never called here, whereas Unity calls it at once when
        /// the operation is already done.
        /// </summary>
        public event Action<AsyncOperation> completed;
        /// <summary>Marks the operation done and raises completed (the engine's side of the operation).</summary>
        public void Complete()
        {
            done = true;
            completed?.Invoke(this);
        }
    }
}
