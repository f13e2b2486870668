// Stand-in for the game engine's player loop: scene loading, the component lifecycle (Awake, OnEnable,
// Start, Update, OnDisable, OnDestroy), coroutines, a fixed time step and deferred destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Player
    {
        /// <summary>Engine time that each frame advances by.</summary>
        public const float FrameTime = 1f / 64f;

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly HashSet<Component> awoken = new HashSet<Component>();
        static readonly HashSet<Component> enabledCalled = new HashSet<Component>();
        static readonly HashSet<Component> started = new HashSet<Component>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static bool Loaded { get; private set; }
        public static int Frame { get; private set; }
        public static bool InEndOfFrame { get; private set; }
        /// <summary>Exceptions that the engine caught and logged, as the engine does, in order.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();
        public static event Action BeforeUpdate;
        public static event Action EndOfFrame;
        public static event Action Quit;
        public static event Action AfterReset;

        public static IEnumerable<GameObject> GameObjects => gameObjects.Where(g => !g.destroyed).ToList();
        public static IEnumerable<GameObject> Roots => GameObjects.Where(g => g.transform.parent == null);

        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static int RootIndex(Transform t) => Roots.ToList().IndexOf(t.gameObject);

        /// <summary>Clears every object and all engine state, for a fresh scene.</summary>
        public static void Reset()
        {
            Loaded = false;
            foreach (var go in gameObjects.ToList()) DestroyNow(go);
            gameObjects.Clear(); components.Clear(); awoken.Clear(); enabledCalled.Clear(); started.Clear();
            pendingDestroy.Clear(); coroutines.Clear(); Errors.Clear();
            Frame = 0;
            Time.time = 0;
            Input.Clear();
            AfterReset?.Invoke();
        }

        /// <summary>Loads the scene built so far: Awake and OnEnable on every active component.</summary>
        public static void Load()
        {
            Loaded = true;
            foreach (var root in Roots.ToList()) Activate(root);
        }

        public static void RequestQuit() => Quit?.Invoke();

        public static void Report(Exception e)
        {
            if (e is TargetInvocationException { InnerException: not null } t) e = t.InnerException;
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        static MethodInfo Message(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            return messages[(type, name)] = found;
        }

        static object Send(Component c, string name)
        {
            var method = Message(c.GetType(), name);
            if (method == null) return null;
            try { return method.Invoke(c, null); }
            catch (Exception e) { Report(e); return null; }
        }

        internal static void Adopt(GameObject copy)
        {
            foreach (var c in HierarchyComponents(copy)) components.Add(c);
            if (Loaded && copy.activeInHierarchy) Activate(copy);
        }

        internal static void ComponentAdded(Component c)
        {
            components.Add(c);
            if (Loaded && c.gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            if (awoken.Add(c)) Send(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy && enabledCalled.Add(c)) Send(c, "OnEnable");
        }

        static void Sleep(Component c)
        {
            if (enabledCalled.Remove(c)) Send(c, "OnDisable");
        }

        static IEnumerable<Component> HierarchyComponents(GameObject go)
            => new[] { go.transform }.Concat(go.transform.Descendants()).SelectMany(t => t.gameObject.components).ToList();

        static void Activate(GameObject go)
        {
            foreach (var c in HierarchyComponents(go)) Wake(c);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            if (!Loaded || go.activeInHierarchy == wasActive) return;
            if (go.activeInHierarchy) Activate(go);
            else foreach (var c in HierarchyComponents(go)) Sleep(c);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!Loaded || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(b); else Sleep(b);
        }

        internal static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                gameObjects.Remove(go);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Sleep(c);
            if (awoken.Contains(c)) Send(c, "OnDestroy");
            c.destroyed = true;
            components.Remove(c);
            coroutines.RemoveAll(r => r.owner == c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co != null) co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            InEndOfFrame = endOfFrame;
            foreach (var co in coroutines.ToList())
            {
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (!co.done && co.Ready(endOfFrame)) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
            InEndOfFrame = false;
        }

        /// <summary>One frame: Start, Update, coroutines, tweens, end of frame, destruction.</summary>
        public static void Step()
        {
            Frame++;
            // Engine time moves by a fixed FrameTime each frame, however much clock time passes,
            // while the engine's frame time follows real time.
            Time.time += FrameTime;
            BeforeUpdate?.Invoke();
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour b && !b.destroyed && b.isActiveAndEnabled && started.Add(b))
                {
                    if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
                }
            }
            // Only Start and Update are sent in the loop. The engine also sends FixedUpdate and
            // LateUpdate, which no component receives here.
            foreach (var c in components.ToList())
            {
                if (c is MonoBehaviour b && !b.destroyed && b.isActiveAndEnabled && started.Contains(b)) Send(b, "Update");
            }
            RunCoroutines(false);
            DG.Tweening.DOTween.Step(FrameTime);
            RunCoroutines(true);
            EndOfFrame?.Invoke();
            // Objects destroyed during the frame are removed only here, after end-of-frame
            // coroutines. The engine removes them right after the Update loop and before
            // rendering, so end-of-frame code may still find them here.
            foreach (var obj in pendingDestroy.ToList()) DestroyNow(obj);
            pendingDestroy.Clear();
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }
    }
}
