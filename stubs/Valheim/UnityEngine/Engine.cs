// Stand-in for the Unity engine (UnityEngine), which can't be had here: the frame loop with
// MonoBehaviour's messages, Invoke and coroutines, and Time and Input. Plain own code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Component
    {
        internal bool m_awoken;
        internal bool m_started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine, null);

        public Coroutine StartCoroutine(string methodName) =>
            Engine.StartCoroutine(this, (IEnumerator)Engine.Call(this, methodName), methodName);

        public void StopCoroutine(string methodName) =>
            Engine.s_coroutines.RemoveAll(c => c.m_owner == this && c.m_name == methodName);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0f);

        /// <summary>
        /// In this stub, a repeatRate of 0 gives a single call, and Invoke relies on that. Unity's
        /// InvokeRepeating rejects a repeat rate this small.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.s_invokes.Add(new Engine.Invocation { m_owner = this, m_name = methodName, m_time = Time.time + time, m_repeat = repeatRate });

        public void CancelInvoke(string methodName) =>
            Engine.s_invokes.RemoveAll(i => i.m_owner == this && i.m_name == methodName);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour m_owner;
        internal string m_name;
        internal IEnumerator m_routine;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    /// <summary>
    /// These members take the numbers 0 to 7 in declaration order. Unity's KeyCode numbers them
    /// differently, so only the names match.
    /// </summary>
    public enum KeyCode { Minus, KeypadMinus, Equals, KeypadPlus, LeftShift, RightShift, LeftAlt, RightAlt }

    // The keys are set by the game from its typed commands.
    public static class Input
    {
        private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => s_held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_down.Contains(key);

        internal static void Press(KeyCode key)
        {
            s_held.Add(key);
            s_down.Add(key);
        }

        internal static void Release(KeyCode key) => s_held.Remove(key);

        internal static void EndFrame() => s_down.Clear();
    }

    internal static class Engine
    {
        internal sealed class Invocation
        {
            internal MonoBehaviour m_owner;
            internal string m_name;
            internal float m_time;
            internal float m_repeat;
        }

        internal static readonly List<GameObject> s_objects = new List<GameObject>();
        internal static readonly List<Invocation> s_invokes = new List<Invocation>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        // Calls a message method by name, private ones included, as Unity does.
        internal static object Call(MonoBehaviour behaviour, string methodName)
        {
            Type type = behaviour.GetType();
            if (!s_methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[(type, methodName)] = method;
            }

            try
            {
                return method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError($"{type.Name}.{methodName} failed\n{ex.InnerException}");
                return null;
            }
        }

        /// <summary>
        /// Only Awake is sent here. Unity also sends OnEnable right after Awake, and OnDisable when
        /// the behaviour is deactivated, and this stub never sends either.
        /// </summary>
        internal static void Awake(MonoBehaviour behaviour)
        {
            behaviour.m_awoken = true;
            Call(behaviour, "Awake");
        }

        internal static void AwakeTree(GameObject root)
        {
            if (!root.IsLive || !root.activeInHierarchy)
                return;

            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(false).Where(b => !b.m_awoken).ToList())
                Awake(behaviour);
        }

        internal static bool Runs(MonoBehaviour behaviour) =>
            !behaviour.m_destroyed && behaviour.m_awoken && behaviour.gameObject.IsLive && behaviour.gameObject.activeInHierarchy;

        internal static IEnumerable<T> Live<T>() =>
            s_objects.Where(go => go.IsLive && go.activeInHierarchy).SelectMany(go => go.m_components.OfType<T>()).ToList();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var coroutine = new Coroutine { m_owner = owner, m_name = name, m_routine = routine };
            if (routine != null && routine.MoveNext())
                s_coroutines.Add(coroutine);
            return coroutine;
        }

        // One frame: Start, Update, due invokes, then the coroutines, each waiting one frame a yield.
        internal static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            List<MonoBehaviour> behaviours = Live<MonoBehaviour>().Where(Runs).ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.m_started))
            {
                behaviour.m_started = true;
                Call(behaviour, "Start");
            }

            // Unity also sends FixedUpdate and LateUpdate each frame. This stub never sends them.
            foreach (MonoBehaviour behaviour in behaviours.Where(Runs))
                Call(behaviour, "Update");

            foreach (Invocation invocation in s_invokes.Where(i => i.m_time <= Time.time).ToList())
            {
                if (invocation.m_repeat > 0f && Runs(invocation.m_owner))
                    invocation.m_time += invocation.m_repeat;
                else
                    s_invokes.Remove(invocation);

                if (Runs(invocation.m_owner))
                    Call(invocation.m_owner, invocation.m_name);
            }

            foreach (Coroutine coroutine in s_coroutines.ToList())
            {
                if (!s_coroutines.Contains(coroutine))
                    continue;
                // Whatever the routine yields, even a wait for seconds or for the end of the
                // frame, holds it for exactly one frame here. Unity honours the yield instruction.
                if (!Runs(coroutine.m_owner) || !coroutine.m_routine.MoveNext())
                    s_coroutines.Remove(coroutine);
            }

            Input.EndFrame();
        }
    }
}
