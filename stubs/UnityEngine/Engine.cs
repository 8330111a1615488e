// Stand-in for the Unity engine's player loop: messages, coroutines, Invoke, deferred Destroy and scene loads, driven by Player's frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, double at)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly List<(Object target, double at)> destroyQueue = new List<(Object, double)>();
        internal static readonly Queue<string> scenesToLoad = new Queue<string>();
        internal static bool endOfFrame;

        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) MarkDestroyed(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenesToLoad.Clear();
            endOfFrame = false;
        }

        static readonly Dictionary<(Type, string), MethodInfo> messageWithArgumentCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, bool withArgument = false)
        {
            var cache = withArgument ? messageWithArgumentCache : messageCache;
            if (cache.TryGetValue((type, name), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == (withArgument ? 1 : 0));
            cache[(type, name)] = found;
            return found;
        }

        internal static void Send(Component c, string message, object argument = null)
        {
            // With an argument, only a one-parameter method is found. A message method declared
            // with no parameters, such as OnCollisionEnter2D(), is therefore skipped, though Unity
            // calls it.
            MethodInfo m = FindMethod(c.GetType(), message, argument != null);
            if (m == null) return;
            // An exception from a message is rethrown to the caller and stops the rest of the
            // frame; Unity logs it and goes on with the other scripts.
            try
            {
                m.Invoke(c, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        // Awake once, then OnEnable when enabled, for a component whose object is active.
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c.destroyed || !c.go.activeInHierarchy) return;
            if (!(c is Behaviour b) || b.enabled) Send(c, "OnEnable");
        }

        static void Deactivate(Component c)
        {
            if (c.awoken && (!(c is Behaviour b) || b.enabled)) Send(c, "OnDisable");
            foreach (Coroutine co in coroutines.Where(co => ReferenceEquals(co.owner, c))) co.done = true;
        }

        // Runs a change, then sends the messages of every object below root whose active state it changed.
        internal static void ChangeActivation(GameObject root, Action change)
        {
            List<Transform> tree = root.transform.SelfAndDescendants().ToList();
            List<bool> before = tree.Select(t => t.gameObject.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                GameObject go = tree[i].gameObject;
                if (go.activeInHierarchy == before[i]) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (go.activeInHierarchy) Activate(c);
                    else Deactivate(c);
                }
            }
        }

        static IEnumerable<Component> LiveBehaviours() =>
            objects.ToArray().Where(o => o.activeInHierarchy)
                .SelectMany(o => o.components.ToArray())
                .Where(c => !c.destroyed && c.go.activeInHierarchy && (!(c is Behaviour b) || b.enabled));

        internal static void Frame()
        {
            Time.Advance();

            // Start runs before a component's first Update, also for components created by another Start.
            List<Component> toStart;
            while ((toStart = LiveBehaviours().Where(c => !c.started && c is MonoBehaviour).ToList()).Count > 0)
            {
                foreach (Component c in toStart)
                {
                    if (c.started || c.destroyed) continue;
                    c.started = true;
                    Send(c, "Start");
                }
            }

            // Physics steps once per frame by the frame's deltaTime; Unity steps it at the fixed
            // timestep, as many times as the elapsed time needs.
            Physics2D.Simulate(Time.deltaTime);

            foreach (Component c in LiveBehaviours().Where(c => c.started)) Send(c, "Update");

            DG.Tweening.DOTween.Step(Time.deltaTime);

            RunCoroutines(false);
            RunInvokes();

            foreach (Component c in LiveBehaviours().Where(c => c.started)) Send(c, "LateUpdate");

            endOfFrame = true;
            RunCoroutines(true);
            endOfFrame = false;

            ProcessDestroyQueue();
            while (scenesToLoad.Count > 0) LoadScene(scenesToLoad.Dequeue());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        static void RunCoroutines(bool atEndOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.Ready(atEndOfFrame)) co.Step();
            }
            coroutines.RemoveAll(co => co.done);
        }

        static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (Time.time + 1e-4 < call.at) continue;
                invokes.Remove(call);
                if (call.owner == null) continue;
                MethodInfo m = FindMethod(call.owner.GetType(), call.method);
                if (m == null)
                {
                    Debug.LogError("Invoke: " + call.owner.GetType().Name + " has no method named " + call.method + ".");
                    continue;
                }
                try
                {
                    m.Invoke(call.owner, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        static void ProcessDestroyQueue()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (Time.time + 1e-4 < entry.at) continue;
                destroyQueue.Remove(entry);
                if (entry.target == null) continue;
                if (entry.target is GameObject go) DestroyTree(go);
                else if (entry.target is Component c) DestroyComponent(c);
                else entry.target.destroyed = true;
            }
        }

        internal static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            // Only the root's own components get OnDisable, and no component gets OnDestroy; Unity
            // also disables the children's components and calls OnDestroy on destroyed scripts
            // that had been active.
            foreach (Component c in go.components.ToArray()) Deactivate(c);
            go.transform.parentTransform?.children.Remove(go.transform);
            go.transform.parentTransform = null;
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().ToList())
            {
                t.gameObject.destroyed = true;
                foreach (Component c in t.gameObject.components) c.destroyed = true;
                objects.Remove(t.gameObject);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.go.activeInHierarchy) Deactivate(c);
            c.go.components.Remove(c);
            c.destroyed = true;
        }

        static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentTransform == null && !go.keptOnLoad && !go.isAsset) DestroyTree(go);
            SceneManager.SceneLoaded(name);
        }
    }
}
