// Stand-in for the Unity engine: the player loop (EngineLoop), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        internal int m_resumeFrame;
        internal double m_resumeTime;
        internal bool m_waitEndOfFrame;
        internal Coroutine m_waitingFor;
        internal List<Coroutine> m_waiters;

        internal Coroutine()
        {
        }
    }

    /// <summary>
    /// The host's part of the stand-in: keeps the live GameObjects and behaviours, calls their
    /// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) and runs
    /// coroutines, one frame per Step.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly object sync = new object();
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static int destroyedSinceCompact;
        static bool stepping;
        static bool endOfFramePass;
        static double clock;

        /// <summary>
        /// Runs one frame: advances Time, calls Start (once) then Update and LateUpdate on every
        /// running behaviour, advances coroutines, then carries out the Destroy calls of the frame.
        /// </summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            // Time advances by the deltaTime passed to Step, not by real elapsed time as in Unity,
            // and no time scale is applied. For example, Run(60) at the default step moves
            // Time.time forward by exactly one second, however long the calls take.
            clock += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)clock;
            Time.frameCount = Time.frameCount + 1;
            stepping = true;
            try
            {
                MonoBehaviour[] frame = SnapshotBehaviours();
                foreach (MonoBehaviour mb in frame)
                {
                    if (!mb.m_started && IsRunning(mb))
                    {
                        mb.m_started = true;
                        IEnumerator routine = Call(mb, "Start") as IEnumerator;
                        if (routine != null)
                        {
                            StartCoroutine(mb, routine);
                        }
                    }
                }
                foreach (MonoBehaviour mb in frame)
                {
                    if (mb.m_started && IsRunning(mb))
                    {
                        Call(mb, "Update");
                    }
                }
                foreach (MonoBehaviour mb in frame)
                {
                    if (mb.m_started && IsRunning(mb))
                    {
                        Call(mb, "LateUpdate");
                    }
                }
                // Coroutines resume here, after every LateUpdate of the frame. In Unity,
                // coroutines waiting on null or WaitForSeconds resume after Update and before
                // LateUpdate, so code that depends on that order behaves differently with this
                // stub.
                RunCoroutines(false);
                endOfFramePass = true;
                RunCoroutines(true);
            }
            finally
            {
                endOfFramePass = false;
                stepping = false;
                FlushDestroy();
            }
        }

        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>
        /// Steps until done() holds (checked before each frame and after the last); true if it did.
        /// </summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 100000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done())
                {
                    return true;
                }
                Step(deltaTime);
            }
            return done();
        }

        /// <summary>
        /// Forgets every object (each one then compares equal to null, without OnDestroy) and puts
        /// Time back to 0.
        /// </summary>
        public static void Reset()
        {
            lock (sync)
            {
                foreach (GameObject go in gameObjects)
                {
                    go.m_destroyed = true;
                    foreach (Component c in go.m_components)
                    {
                        c.m_destroyed = true;
                    }
                }
                gameObjects.Clear();
                behaviours.Clear();
                coroutines.Clear();
                pendingDestroy.Clear();
                destroyedSinceCompact = 0;
            }
            stepping = false;
            endOfFramePass = false;
            clock = 0.0;
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.frameCount = 0;
        }

        internal static void Register(GameObject go)
        {
            lock (sync)
            {
                gameObjects.Add(go);
            }
        }

        internal static void Register(MonoBehaviour mb)
        {
            lock (sync)
            {
                behaviours.Add(mb);
            }
        }

        static MonoBehaviour[] SnapshotBehaviours()
        {
            lock (sync)
            {
                Compact();
                return behaviours.ToArray();
            }
        }

        internal static GameObject[] SnapshotGameObjects()
        {
            lock (sync)
            {
                Compact();
                return gameObjects.ToArray();
            }
        }

        static void Compact()
        {
            if (destroyedSinceCompact > 0)
            {
                gameObjects.RemoveAll(go => go.m_destroyed);
                behaviours.RemoveAll(mb => mb.m_destroyed);
                destroyedSinceCompact = 0;
            }
        }

        static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.m_destroyed && mb.m_awoken && mb.m_enabled && mb.m_gameObject != null
                && !mb.m_gameObject.m_destroyed && mb.m_gameObject.activeInHierarchy;
        }

        static MethodInfo FindMessage(Type type, string name)
        {
            lock (messages)
            {
                Dictionary<string, MethodInfo> byName;
                if (!messages.TryGetValue(type, out byName))
                {
                    byName = new Dictionary<string, MethodInfo>();
                    messages[type] = byName;
                }
                MethodInfo found;
                if (byName.TryGetValue(name, out found))
                {
                    return found;
                }
                for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m != null && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
                byName[name] = found;
                return found;
            }
        }

        /// <summary>
        /// Calls the message if the behaviour has it; an exception is logged, not thrown.
        /// </summary>
        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null)
            {
                return null;
            }
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Awake (once), then OnEnable if enabled: for a behaviour whose GameObject is, or has
        /// just become, active in the hierarchy.
        /// </summary>
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_destroyed)
            {
                return;
            }
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_destroyed)
            {
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_awoken && mb.m_enabled)
            {
                Call(mb, "OnDisable");
            }
            StopAllCoroutines(mb);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.m_awoken || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy)
            {
                return;
            }
            Call(mb, mb.m_enabled ? "OnEnable" : "OnDisable");
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
            {
                return;
            }
            // Destroy waits for the end of Step only while a frame is running. Called outside
            // Step, it destroys the object at once, unlike Unity in play mode, which always delays
            // Destroy until after the current Update loop.
            if (!immediate && stepping)
            {
                lock (sync)
                {
                    pendingDestroy.Add(obj);
                }
                return;
            }
            DestroyNow(obj);
        }

        static void FlushDestroy()
        {
            Object[] pending;
            lock (sync)
            {
                pending = pendingDestroy.ToArray();
                pendingDestroy.Clear();
            }
            foreach (Object obj in pending)
            {
                DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                bool wasActive = go.activeInHierarchy;
                Transform parent = go.m_transform.m_parent;
                DestroyTree(go, wasActive);
                if (parent != null)
                {
                    parent.m_children.Remove(go.m_transform);
                }
                go.m_transform.m_parent = null;
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform && component.m_gameObject != null)
                {
                    Debug.LogError("Can't destroy Transform component of '" + component.m_gameObject.name + "'. Destroy the GameObject instead.");
                    return;
                }
                bool wasActive = component.m_gameObject != null && component.m_gameObject.activeInHierarchy;
                if (component.m_gameObject != null)
                {
                    component.m_gameObject.m_components.Remove(component);
                }
                DestroyComponent(component, wasActive);
                return;
            }
            obj.m_destroyed = true;
        }

        static void DestroyTree(GameObject go, bool wasActive)
        {
            if (go.m_destroyed)
            {
                return;
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                GameObject childObject = child.m_gameObject;
                if (childObject != null)
                {
                    DestroyTree(childObject, wasActive && childObject.m_activeSelf);
                }
            }
            for (int i = go.m_components.Count - 1; i >= 0; i--)
            {
                DestroyComponent(go.m_components[i], wasActive);
            }
            go.m_destroyed = true;
            lock (sync)
            {
                destroyedSinceCompact++;
            }
        }

        static void DestroyComponent(Component component, bool wasActive)
        {
            if (component.m_destroyed)
            {
                return;
            }
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null)
            {
                if (wasActive && mb.m_awoken && mb.m_enabled)
                {
                    Call(mb, "OnDisable");
                }
                if (mb.m_awoken)
                {
                    Call(mb, "OnDestroy");
                }
                StopAllCoroutines(mb);
            }
            component.m_destroyed = true;
            lock (sync)
            {
                destroyedSinceCompact++;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine was given a null routine.");
                return null;
            }
            if (owner.m_gameObject == null || !owner.m_gameObject.activeInHierarchy)
            {
                string objectName = owner.m_gameObject != null ? owner.m_gameObject.name : "";
                Debug.LogError("Coroutine couldn't be started because the game object '" + objectName + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine();
            c.m_owner = owner;
            c.m_routine = routine;
            lock (sync)
            {
                coroutines.Add(c);
            }
            Advance(c);
            return c;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            lock (sync)
            {
                foreach (Coroutine c in coroutines)
                {
                    if (c.m_owner == (object)owner)
                    {
                        c.m_done = true;
                    }
                }
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            Coroutine[] snapshot;
            lock (sync)
            {
                coroutines.RemoveAll(c => c.m_done);
                snapshot = coroutines.ToArray();
            }
            foreach (Coroutine c in snapshot)
            {
                if (c.m_done)
                {
                    continue;
                }
                if (c.m_owner.m_destroyed)
                {
                    c.m_done = true;
                    continue;
                }
                bool waiting = c.m_waitingFor != null && !c.m_waitingFor.m_done;
                if (!waiting && c.m_waitEndOfFrame == endOfFrame && Time.frameCount >= c.m_resumeFrame && clock >= c.m_resumeTime)
                {
                    c.m_waitingFor = null;
                    Advance(c);
                }
            }
        }

        /// <summary>
        /// Runs the coroutine up to its next yield and records what it waits for.
        /// </summary>
        static void Advance(Coroutine c)
        {
            while (true)
            {
                c.m_waitEndOfFrame = false;
                c.m_resumeTime = 0.0;
                c.m_waitingFor = null;
                c.m_resumeFrame = Time.frameCount + 1;
                bool moved;
                try
                {
                    moved = c.m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c.m_done)
                {
                    // Stopped from inside its own step.
                    return;
                }
                if (!moved)
                {
                    Finish(c);
                    return;
                }
                object yielded = c.m_routine.Current;
                if (yielded == null)
                {
                    return;
                }
                WaitForSeconds seconds = yielded as WaitForSeconds;
                if (seconds != null)
                {
                    c.m_resumeTime = clock + seconds.m_seconds;
                    return;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    c.m_waitEndOfFrame = true;
                    // Within a frame, before its end-of-frame pass: resume at the end of this one.
                    c.m_resumeFrame = stepping && !endOfFramePass ? Time.frameCount : Time.frameCount + 1;
                    return;
                }
                Coroutine child = yielded as Coroutine;
                if (child == null && yielded is IEnumerator)
                {
                    child = StartCoroutine(c.m_owner, (IEnumerator)yielded);
                }
                if (child != null)
                {
                    if (child.m_done)
                    {
                        continue;
                    }
                    c.m_waitingFor = child;
                    if (child.m_waiters == null)
                    {
                        child.m_waiters = new List<Coroutine>();
                    }
                    child.m_waiters.Add(c);
                    return;
                }
                // Any other value waits one frame, as null does.
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            if (c.m_waiters == null)
            {
                return;
            }
            List<Coroutine> waiters = c.m_waiters;
            c.m_waiters = null;
            foreach (Coroutine w in waiters)
            {
                if (!w.m_done && w.m_waitingFor == c && !w.m_owner.m_destroyed)
                {
                    w.m_waitingFor = null;
                    Advance(w);
                }
            }
        }
    }
}
