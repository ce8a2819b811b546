// Stand-in for the game engine's player loop: scenes built by the host, frames that send the
// script messages (Awake, Start, Update, OnGUI, OnDestroy) by reflection, and coroutines.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyed = new List<Object>();
        internal static readonly List<string> guiLabels = new List<string>();
        internal static string level;
        static readonly ConcurrentDictionary<(Type, string), MethodInfo> messages = new ConcurrentDictionary<(Type, string), MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        public static bool Running { get; internal set; } = true;

        /// <summary>Texts that GUI.Label drew in the last frame.</summary>
        public static IReadOnlyList<string> GuiLabels => guiLabels;

        /// <summary>Objects of the scene, in the order they were made.</summary>
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        public static void Register(string scene, Action build) => scenes[scene] = build;

        /// <summary>Runs the action on the frame loop's thread, at the start of the next frame.</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>Drops every object, kept ones too, and what was posted, then builds the scene: a fresh start.</summary>
        public static void Start(string scene)
        {
            posted.Clear();
            level = null;
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            EndOfFrame();
            Running = true;
            scenes[scene]();
        }

        /// <summary>Keeps the object and its children out of the scene, as a prefab.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.isPrefab = true;
            return go;
        }

        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = (float)Math.Min(now - lastFrame, 1);
            lastFrame = now;
            while (posted.TryDequeue(out Action action)) Safely(action);
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started)) {
                b.started = true;
                object result = Send(b, "Start");
                if (result is IEnumerator routine) b.StartCoroutine(routine);
            }
            foreach (MonoBehaviour b in Behaviours()) Send(b, "Update");
            foreach (Coroutine c in coroutines.ToArray()) c.Step();
            coroutines.RemoveAll(c => c.done);
            guiLabels.Clear();
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnGUI");
            Input.escape = false;
            EndOfFrame();
            int rate = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            double rest = 1.0 / rate - (clock.Elapsed.TotalSeconds - now);
            if (rest > 0) Thread.Sleep(TimeSpan.FromSeconds(rest));
        }

        static void EndOfFrame()
        {
            while (destroyed.Count > 0) {
                Object o = destroyed[0];
                destroyed.RemoveAt(0);
                if (o is GameObject go) {
                    go.transform.parent = null;
                    foreach (Component c in go.components.Skip(1).ToArray()) Remove(c);
                    objects.Remove(go);
                } else if (o is Component c) {
                    Remove(c);
                }
            }
            if (level != null) {
                string name = level;
                level = null;
                foreach (GameObject go in objects.ToArray())
                    if (!go.Root.kept) Object.Destroy(go);
                EndOfFrame();
                scenes[name]();
            }
        }

        static void Remove(Component c)
        {
            if (!c.gameObject.components.Remove(c)) return;
            if (c is MonoBehaviour b) Send(b, "OnDestroy");
            c.destroyed = true;
        }

        static MonoBehaviour[] Behaviours() =>
            objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();

        /// <summary>Calls the message if the script has it; an error is reported and the game goes on.</summary>
        internal static object Send(MonoBehaviour b, string message)
        {
            if (b.destroyed) return null;
            MethodInfo m = messages.GetOrAdd((b.GetType(), message), key =>
                key.Item1.GetMethod(key.Item2, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null));
            object result = null;
            if (m != null) Safely(() => result = m.Invoke(b, null));
            return result;
        }

        public static void Safely(Action action)
        {
            try {
                action();
            } catch (Exception e) {
                Debug.LogError(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
        }
    }

    public class Coroutine
    {
        readonly IEnumerator routine;
        readonly MonoBehaviour owner;
        Coroutine waiting;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Runs the routine to its next yield, unless it waits for another coroutine.</summary>
        internal void Step()
        {
            if (done || (waiting != null && !waiting.done)) return;
            if (owner.destroyed) {
                done = true;
                return;
            }
            bool more = false;
            Engine.Safely(() => more = routine.MoveNext());
            done = !more;
            waiting = more ? routine.Current as Coroutine : null;
        }
    }
}
